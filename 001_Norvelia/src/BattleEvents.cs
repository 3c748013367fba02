/*
 * Gathers every battle notification in one static hub. Code that drives the battle calls a raiser,
 * which forwards its arguments unchanged to every subscribed handler, or does nothing when no
 * handler is subscribed. Subscriptions are static and outlive any one object, so each subscriber
 * has to unsubscribe when it goes away, as the ability effects do in Remove. For the events that
 * take a ref value, all handlers share the caller's variable and run in subscription order. Each
 * handler sees what earlier ones wrote, and the caller reads the final value after the raiser
 * returns.
 */
using System;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;

/// <summary>
/// The battle's static events. Each raiser calls its On event when anyone listens. The handlers
/// that take a ref value can change it: a cancel flag, a cost, a chance or an amount.
/// </summary>
public static class BattleEvents
{
    public delegate void AbilityActivatedDelegate(BattleAbility ability, CharacterManager target, ref bool ignoreEffects);
    public delegate void AbilityCostDelegate(BattleAbility ability, ref int value);
    /// <summary>
    /// Shared by the activation check and the targeting request, so the same ref bool means cancel
    /// in one and allowed in the other, depending on which raiser passes it.
    /// </summary>
    public delegate void AbilityEffectTargetingRequest(BattleAbilityEffect effect, CharacterManager target, ref bool value);
    public delegate void AbilityEffectChanceRequest(BattleAbilityEffect effect, CharacterManager target, ref float chance);
    public delegate void AbilityEffectAllocationDelegate(BattleAbilityEffect effect, CharacterManager target, string type, ref float value);
    /// <summary>
    /// Describes the source by a name and a text id rather than by a BattleAbilityEffect, so
    /// handlers get no ability or character for it.
    /// </summary>
    public delegate void RemoteAllocationDelegate(string source, int sourceLanguageId, CharacterManager target, ref float amount);
    public delegate void StatusEffectApplicationRequest(BattleStatusEffectModel model, ref bool cancelApplication);
    /// <summary>
    /// Reused for taps, encumbrance checks and revive requests; each raiser's parameter name
    /// (ignore, canCast or cancelApplication) gives the bool its meaning.
    /// </summary>
    public delegate void CharacterRequest(CharacterManager character, ref bool value);

    #region Battle

    public static event Action OnAllAssetsLoaded;
    public static void AllAssetsLoaded()
    {
        // Every raiser checks for null first because invoking an event with no subscribers would
        // throw a NullReferenceException.
        if (OnAllAssetsLoaded != null)
        {
            OnAllAssetsLoaded();
        }
    }

    public static event Action OnBattleLoaded;
    public static void BattleLoaded()
    {
        if (OnBattleLoaded != null)
        {
            OnBattleLoaded();
        }
    }

    public static event Action OnBattleStartIn;
    public static event Action OnBattleStartOut;
    /// <summary>
    /// Nothing else raises the start-out phase, so it follows the start-in handlers at once.
    /// </summary>
    public static void BattleStartIn()
    {
        if (OnBattleStartIn != null)
        {
            OnBattleStartIn();
        }

        if (OnBattleStartOut != null)
        {
            OnBattleStartOut();
        }
    }

    public static event Action OnBattleEndIn;
    public static void BattleEndIn()
    {
        if (OnBattleEndIn != null)
        {
            OnBattleEndIn();
        }
    }

    public static event Action OnBattleEndOut;
    public static void BattleEndOut()
    {
        if (OnBattleEndOut != null)
        {
            OnBattleEndOut();
        }
    }

    public static event Action OnBattleUnloaded;
    public static void BattleUnloaded()
    {
        if (OnBattleUnloaded != null)
        {
            OnBattleUnloaded();
        }
    }

    public static event Action OnBattleResultsReceived;
    public static void BattleResultsReceived()
    {
        if (OnBattleResultsReceived != null)
        {
            OnBattleResultsReceived();
        }
    }

    public static event Action OnForfeit;
    public static void Forfeit()
    {
        if (OnForfeit != null)
        {
            OnForfeit();
        }
    }

    /// <summary>
    /// The int is forwarded as given; this class neither stores nor sums an AP value.
    /// </summary>
    public static event Action<int> OnAPModified;
    public static void APModified(int value)
    {
        if (OnAPModified != null)
        {
            OnAPModified(value);
        }
    }

    public static event Action OnCharactersRepositioned;
    public static void CharactersRepositioned()
    {
        if (OnCharactersRepositioned != null)
        {
            OnCharactersRepositioned();
        }
    }

    #endregion

    #region Rounds and Turns

    /// <summary>
    /// The round events carry an account id, except RoundEndIn, whose int is named as the active
    /// team id, so its handlers must read it as such.
    /// </summary>
    public static event Action<int> OnRoundStartIn;
    public static void RoundStartIn(int accountId)
    {
        if (OnRoundStartIn != null)
        {
            OnRoundStartIn(accountId);
        }
    }

    public static event Action<int> OnRoundStartOut;
    public static void RoundStartOut(int accountId)
    {
        if (OnRoundStartOut != null)
        {
            OnRoundStartOut(accountId);
        }
    }

    public static event Action<int> OnRoundEndIn;
    public static void RoundEndIn(int activeTeamId)
    {
        if (OnRoundEndIn != null)
        {
            OnRoundEndIn(activeTeamId);
        }
    }

    public static event Action<int> OnRoundEndOut;
    public static void RoundEndOut(int accountId)
    {
        if (OnRoundEndOut != null)
        {
            OnRoundEndOut(accountId);
        }
    }

    /// <summary>
    /// Unlike the round events, the turn events pass no id at all.
    /// </summary>
    public static event Action OnTurnStartIn;
    public static void TurnStartIn()
    {
        if (OnTurnStartIn != null)
        {
            OnTurnStartIn();
        }
    }

    public static event Action OnTurnStartOut;
    public static void TurnStartOut()
    {
        if (OnTurnStartOut != null)
        {
            OnTurnStartOut();
        }
    }

    public static event Action OnTurnEndIn;
    public static void TurnEndIn()
    {
        if (OnTurnEndIn != null)
        {
            OnTurnEndIn();
        }
    }

    public static event Action OnTurnEndOut;
    public static void TurnEndOut()
    {
        if (OnTurnEndOut != null)
        {
            OnTurnEndOut();
        }
    }

    #endregion

    #region Selection

    public static event Action<BattleAbility> OnAbilitySelected;
    public static void AbilitySelected(BattleAbility ability)
    {
        if (OnAbilitySelected != null)
        {
            OnAbilitySelected(ability);
        }
    }

    public static event Action<CharacterManager> OnCasterSelected;
    public static void CasterSelected(CharacterManager caster)
    {
        if (OnCasterSelected != null)
        {
            OnCasterSelected(caster);
        }
    }

    public static event Action<CharacterManager> OnTargetSelected;
    public static void TargetSelected(CharacterManager target)
    {
        if (OnTargetSelected != null)
        {
            OnTargetSelected(target);
        }
    }

    /// <summary>
    /// Selection events only announce a choice; none of them takes a ref value, so handlers cannot
    /// refuse it here.
    /// </summary>
    public static event Action<BattleAbility> OnAbilityConfirmed;
    public static void AbilityConfirmed(BattleAbility ability)
    {
        if (OnAbilityConfirmed != null)
        {
            OnAbilityConfirmed(ability);
        }
    }

    public static event CharacterRequest OnCharacterTapped;
    /// <summary>
    /// A handler may set ignore to true; the caller that passed the variable reads the final value
    /// once all handlers return.
    /// </summary>
    public static void CharacterTapped(CharacterManager character, ref bool ignore)
    {
        if (OnCharacterTapped != null)
        {
            OnCharacterTapped(character, ref ignore);
        }
    }

    public static event Action<CharacterManager> OnCharacterSelected;
    public static void CharacterSelected(CharacterManager character)
    {
        if (OnCharacterSelected != null)
        {
            OnCharacterSelected(character);
        }
    }

    #endregion

    #region Abilities

    public static event AbilityCostDelegate OnAbilityCostCheck_Set;
    public static event AbilityCostDelegate OnAbilityCostCheck_Modify;
    /// <summary>
    /// Handlers that set the cost run first; those that modify it then work on the set value.
    /// </summary>
    public static void AbilityCostCheck(BattleAbility ability, ref int value)
    {
        if (OnAbilityCostCheck_Set != null)
        {
            OnAbilityCostCheck_Set(ability, ref value);
        }

        // For example, a Set handler writing 4 followed by a Modify handler subtracting 1 leaves
        // the caller's value at 3; with no Set handler, Modify works on whatever the caller passed
        // in.
        if (OnAbilityCostCheck_Modify != null)
        {
            OnAbilityCostCheck_Modify(ability, ref value);
        }
    }

    public static event AbilityActivatedDelegate OnAbilityActivated;
    /// <summary>
    /// Unlike the cost check, a single event carries every handler here, so their order is plain
    /// subscription order.
    /// </summary>
    public static void AbilityActivated(BattleAbility ability, CharacterManager target, ref bool ignoreEffects)
    {
        if (OnAbilityActivated != null)
        {
            OnAbilityActivated(ability, target, ref ignoreEffects);
        }
    }

    public static event Action<BattleAbility, CharacterManager, bool> OnAbilityComplete;
    /// <summary>
    /// The success flag is passed by value, so handlers learn the outcome but cannot change it.
    /// </summary>
    public static void AbilityComplete(BattleAbility ability, CharacterManager target, bool success)
    {
        if (OnAbilityComplete != null)
        {
            OnAbilityComplete(ability, target, success);
        }
    }

    public static event Action<BattleAbility> OnCinematicAbilityActivate;
    public static void CinematicAbilityActivate(BattleAbility ability)
    {
        if (OnCinematicAbilityActivate != null)
        {
            OnCinematicAbilityActivate(ability);
        }
    }

    /// <summary>
    /// BattleAbilityEffect_WeakenDmg listens here to apply Weaken to the targets it has gathered.
    /// </summary>
    public static event Action<BattleAbility> OnAbilityAnimationComplete;
    public static void AbilityAnimationComplete(BattleAbility ability)
    {
        if (OnAbilityAnimationComplete != null)
        {
            OnAbilityAnimationComplete(ability);
        }
    }

    public static event Action<BattleAbility> OnCharacterArriveBack;
    public static void CharacterArriveBack(BattleAbility ability)
    {
        if (OnCharacterArriveBack != null)
        {
            OnCharacterArriveBack(ability);
        }
    }

    public static event Action<BattleAbility, CharacterManager> OnAbilityEvaded;
    public static void AbilityEvaded(BattleAbility ability, CharacterManager target)
    {
        if (OnAbilityEvaded != null)
        {
            OnAbilityEvaded(ability, target);
        }
    }

    public static event Action<BattleAbility, CharacterManager> OnVisualImpact;
    /// <summary>
    /// Raised with the ability and one target; BattleAbilityEffect_VoidTether compares the ability
    /// with its own source before tethering.
    /// </summary>
    public static void VisualImpact(BattleAbility ability, CharacterManager target)
    {
        if (OnVisualImpact != null)
        {
            OnVisualImpact(ability, target);
        }
    }

    public static event Action<CharacterManager, CharacterManager> OnTargetImpact;
    /// <summary>
    /// Passes only the two characters and no ability, for handlers that react to any hit between
    /// them.
    /// </summary>
    public static void TargetImpact(CharacterManager source, CharacterManager target)
    {
        if (OnTargetImpact != null)
        {
            OnTargetImpact(source, target);
        }
    }

    public static event AbilityEffectTargetingRequest OnAbilityEffectActivated;
    /// <summary>
    /// Whatever a handler leaves in cancelExecution is what the caller reads once every handler has
    /// run.
    /// </summary>
    public static void AbilityEffectActivated(BattleAbilityEffect effect, CharacterManager target, ref bool cancelExecution)
    {
        if (OnAbilityEffectActivated != null)
        {
            OnAbilityEffectActivated(effect, target, ref cancelExecution);
        }
    }

    public static event AbilityEffectTargetingRequest OnAbilityEffectRequestsTarget;
    /// <summary>
    /// canTarget arrives holding the caller's starting value; any handler may set or clear it, and
    /// the last write wins.
    /// </summary>
    public static void AbilityEffectRequestsTarget(BattleAbilityEffect effect, CharacterManager target, ref bool canTarget)
    {
        if (OnAbilityEffectRequestsTarget != null)
        {
            OnAbilityEffectRequestsTarget(effect, target, ref canTarget);
        }
    }

    public static event AbilityEffectChanceRequest OnAbilityEffectExecutionChanceRequest;
    /// <summary>
    /// Handlers adjust chance in turn, and the value the last one leaves is the one the caller
    /// uses.
    /// </summary>
    public static void AbilityEffectExecutionChanceRequest(BattleAbilityEffect effect, CharacterManager target, ref float chance)
    {
        if (OnAbilityEffectExecutionChanceRequest != null)
        {
            OnAbilityEffectExecutionChanceRequest(effect, target, ref chance);
        }
    }

    public static event Action<BattleAbilityEffect, CharacterManager> OnAbilityEffectLogicExecuted;
    public static void AbilityEffectLogicExecuted(BattleAbilityEffect effect, CharacterManager target)
    {
        if (OnAbilityEffectLogicExecuted != null)
        {
            OnAbilityEffectLogicExecuted(effect, target);
        }
    }

    public static event Action<BattleAbilityEffect, CharacterManager> OnAbilityEffectLogicFailed;
    /// <summary>
    /// Takes the same arguments as OnAbilityEffectLogicExecuted, so one handler method can serve
    /// both outcomes.
    /// </summary>
    public static void AbilityEffectLogicFailed(BattleAbilityEffect effect, CharacterManager target)
    {
        if (OnAbilityEffectLogicFailed != null)
        {
            OnAbilityEffectLogicFailed(effect, target);
        }
    }

    public static event Action<BattleAbilityEffect, CharacterManager, bool> OnAbilityEffectComplete;
    /// <summary>
    /// Only the primary target is passed, not every target the effect touched.
    /// </summary>
    public static void AbilityEffectComplete(BattleAbilityEffect effect, CharacterManager primaryTarget, bool success)
    {
        if (OnAbilityEffectComplete != null)
        {
            OnAbilityEffectComplete(effect, primaryTarget, success);
        }
    }

    #endregion

    #region Health and Damage

    public static event AbilityEffectAllocationDelegate OnDamageAllocation;
    /// <summary>
    /// Allocation passes the value by ref so handlers can change it, while DamageApplied passes the
    /// amount by value, so it can only be observed.
    /// </summary>
    public static void DamageAllocation(BattleAbilityEffect effect, CharacterManager target, string damageType, ref float value)
    {
        if (OnDamageAllocation != null)
        {
            OnDamageAllocation(effect, target, damageType, ref value);
        }
    }

    public static event Action<BattleAbilityEffect, CharacterManager, string, float> OnDamageApplied;
    /// <summary>
    /// BattleAbilityEffect_WeakenDmg listens here and returns at once on a null effect, so raisers
    /// must pass the effect for it to act.
    /// </summary>
    public static void DamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float amount)
    {
        if (OnDamageApplied != null)
        {
            OnDamageApplied(effect, target, damageType, amount);
        }
    }

    public static event AbilityEffectAllocationDelegate OnHealAllocation;
    /// <summary>
    /// Healing mirrors the damage pair: this allocation step can change the value, and HealApplied
    /// only reports it.
    /// </summary>
    public static void HealAllocation(BattleAbilityEffect effect, CharacterManager target, string healType, ref float value)
    {
        if (OnHealAllocation != null)
        {
            OnHealAllocation(effect, target, healType, ref value);
        }
    }

    public static event Action<BattleAbilityEffect, CharacterManager, string, float> OnHealApplied;
    public static void HealApplied(BattleAbilityEffect effect, CharacterManager target, string healType, float amount)
    {
        if (OnHealApplied != null)
        {
            OnHealApplied(effect, target, healType, amount);
        }
    }

    public static event RemoteAllocationDelegate OnRemoteDamageAllocation;
    /// <summary>
    /// Remote damage has both an allocation step and an applied event, but remote healing has only
    /// the applied event, so handlers cannot change a remote heal here.
    /// </summary>
    public static void RemoteDamageAllocation(string source, int sourceLanguageId, CharacterManager target, ref float amount)
    {
        if (OnRemoteDamageAllocation != null)
        {
            OnRemoteDamageAllocation(source, sourceLanguageId, target, ref amount);
        }
    }

    public static event Action<string, int, CharacterManager, float> OnRemoteDamageApplied;
    public static void RemoteDamageApplied(string source, int sourceLanguageId, CharacterManager target, float amount)
    {
        if (OnRemoteDamageApplied != null)
        {
            OnRemoteDamageApplied(source, sourceLanguageId, target, amount);
        }
    }

    public static event Action<string, int, CharacterManager, float> OnRemoteHealApplied;
    public static void RemoteHealApplied(string source, int sourceLanguageId, CharacterManager target, float amount)
    {
        if (OnRemoteHealApplied != null)
        {
            OnRemoteHealApplied(source, sourceLanguageId, target, amount);
        }
    }

    public static event Action<CharacterManager> OnCharacterHealthModified;
    public static void CharacterHealthModified(CharacterManager character)
    {
        if (OnCharacterHealthModified != null)
        {
            OnCharacterHealthModified(character);
        }
    }

    public static event Action<CharacterManager> OnVisualHealthModified;
    /// <summary>
    /// Kept apart from OnCharacterHealthModified so that raisers can signal a change to the health
    /// value and a change to its display separately.
    /// </summary>
    public static void VisualHealthModified(CharacterManager character)
    {
        if (OnVisualHealthModified != null)
        {
            OnVisualHealthModified(character);
        }
    }

    public static event Action<CharacterManager> OnCharacterChargeModified;
    public static void CharacterChargeModified(CharacterManager character)
    {
        if (OnCharacterChargeModified != null)
        {
            OnCharacterChargeModified(character);
        }
    }

    public static event Action<CharacterManager> OnCharacterChargeCompleted;
    public static void CharacterChargeCompleted(CharacterManager character)
    {
        if (OnCharacterChargeCompleted != null)
        {
            OnCharacterChargeCompleted(character);
        }
    }

    public static event CharacterRequest OnCharacterEncumberanceCheck;
    /// <summary>
    /// Each handler sees canCast as the one before it left it.
    /// </summary>
    public static void CharacterEncumberanceCheck(CharacterManager character, ref bool canCast)
    {
        if (OnCharacterEncumberanceCheck != null)
        {
            OnCharacterEncumberanceCheck(character, ref canCast);
        }
    }

    #endregion

    #region Characters

    public static event Action<CharacterManager> OnCharacterLoaded;
    public static void CharacterLoaded(CharacterManager character)
    {
        if (OnCharacterLoaded != null)
        {
            OnCharacterLoaded(character);
        }
    }

    public static event Action<CharacterManager> OnHordeCharacterLoaded;
    /// <summary>
    /// Raised apart from OnCharacterLoaded, so a handler subscribed to only one of them does not
    /// hear about the other's characters.
    /// </summary>
    public static void HordeCharacterLoaded(CharacterManager character)
    {
        if (OnHordeCharacterLoaded != null)
        {
            OnHordeCharacterLoaded(character);
        }
    }

    public static event Action<CharacterManager> OnCharacterAddedToTeam;
    public static void CharacterAddedToTeam(CharacterManager character)
    {
        if (OnCharacterAddedToTeam != null)
        {
            OnCharacterAddedToTeam(character);
        }
    }

    public static event Action<CharacterManager> OnCharacterUnloaded;
    public static void CharacterUnloaded(CharacterManager character)
    {
        if (OnCharacterUnloaded != null)
        {
            OnCharacterUnloaded(character);
        }
    }

    public static event Action<CharacterManager, BattleAbilityEffect> OnCharacterDefeated;
    /// <summary>
    /// Passes the effect behind the defeat along with the character, unlike the client and remote
    /// defeat events.
    /// </summary>
    public static void CharacterDefeated(CharacterManager character, BattleAbilityEffect source)
    {
        if (OnCharacterDefeated != null)
        {
            OnCharacterDefeated(character, source);
        }
    }

    public static event Action<CharacterManager> OnClientCharacterDefeated;
    public static void ClientCharacterDefeated(CharacterManager character)
    {
        if (OnClientCharacterDefeated != null)
        {
            OnClientCharacterDefeated(character);
        }
    }

    public static event Action<HordeCharacterDefeatedModel> OnRemoteHordeCharacterDefeated;
    /// <summary>
    /// Carries a HordeCharacterDefeatedModel rather than a CharacterManager.
    /// </summary>
    public static void RemoteHordeCharacterDefeated(HordeCharacterDefeatedModel character)
    {
        if (OnRemoteHordeCharacterDefeated != null)
        {
            OnRemoteHordeCharacterDefeated(character);
        }
    }

    public static event CharacterRequest OnCharacterReviveRequested;
    /// <summary>
    /// A handler that sets cancelApplication leaves true for the caller to read after the raise;
    /// OnCharacterRevived is a separate event.
    /// </summary>
    public static void CharacterReviveRequested(CharacterManager character, ref bool cancelApplication)
    {
        if (OnCharacterReviveRequested != null)
        {
            OnCharacterReviveRequested(character, ref cancelApplication);
        }
    }

    public static event Action<CharacterManager> OnCharacterRevived;
    public static void CharacterRevived(CharacterManager character)
    {
        if (OnCharacterRevived != null)
        {
            OnCharacterRevived(character);
        }
    }

    public static event Action<string, CharacterManager, AnimatorStateInfo> OnAnimationPlayed;
    /// <summary>
    /// AnimatorStateInfo is a struct, so every handler gets its own copy of the state as it was
    /// when the event was raised.
    /// </summary>
    public static void AnimationPlayed(string animName, CharacterManager character, AnimatorStateInfo stateInfo)
    {
        if (OnAnimationPlayed != null)
        {
            OnAnimationPlayed(animName, character, stateInfo);
        }
    }

    #endregion

    #region Status Effects

    public static event StatusEffectApplicationRequest OnStatusEffectAdded;
    /// <summary>
    /// Takes the model with a cancel flag, whereas the Applied, Updated and Removed events take a
    /// StatusEffect and cannot cancel.
    /// </summary>
    public static void StatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
    {
        if (OnStatusEffectAdded != null)
        {
            OnStatusEffectAdded(model, ref cancelApplication);
        }
    }

    public static event Action<StatusEffect> OnStatusEffectApplied;
    public static void StatusEffectApplied(StatusEffect effect)
    {
        if (OnStatusEffectApplied != null)
        {
            OnStatusEffectApplied(effect);
        }
    }

    public static event Action<StatusEffect> OnStatusEffectUpdated;
    public static void StatusEffectUpdated(StatusEffect effect)
    {
        if (OnStatusEffectUpdated != null)
        {
            OnStatusEffectUpdated(effect);
        }
    }

    public static event Action<StatusEffect> OnStatusEffectRemoved;
    public static void StatusEffectRemoved(StatusEffect effect)
    {
        if (OnStatusEffectRemoved != null)
        {
            OnStatusEffectRemoved(effect);
        }
    }

    #endregion

    #region Players

    public static event Action<RemoteAccountStatusModel> OnRemotePlayerEnteredBattle;
    /// <summary>
    /// Entering, leaving and data updates all share RemoteAccountStatusModel, so one handler
    /// signature fits all three.
    /// </summary>
    public static void RemotePlayerEnteredBattle(RemoteAccountStatusModel data)
    {
        if (OnRemotePlayerEnteredBattle != null)
        {
            OnRemotePlayerEnteredBattle(data);
        }
    }

    public static event Action<RemoteAccountStatusModel> OnRemotePlayerLeftBattle;
    public static void RemotePlayerLeftBattle(RemoteAccountStatusModel data)
    {
        if (OnRemotePlayerLeftBattle != null)
        {
            OnRemotePlayerLeftBattle(data);
        }
    }

    public static event Action<RemoteAccountStatusModel> OnRemotePlayerDataUpdated;
    public static void RemotePlayerDataUpdated(RemoteAccountStatusModel data)
    {
        if (OnRemotePlayerDataUpdated != null)
        {
            OnRemotePlayerDataUpdated(data);
        }
    }

    public static event Action<int> OnPlayerDisconnected;
    /// <summary>
    /// Disconnect and reconnect pass only the account id.
    /// </summary>
    public static void PlayerDisconnected(int accountId)
    {
        if (OnPlayerDisconnected != null)
        {
            OnPlayerDisconnected(accountId);
        }
    }

    public static event Action<int> OnPlayerReconnected;
    public static void PlayerReconnected(int accountId)
    {
        if (OnPlayerReconnected != null)
        {
            OnPlayerReconnected(accountId);
        }
    }

    public static event Action<int, int, int> OnDisplayEmote;
    /// <summary>
    /// The three ints are forwarded in the order source id, package id, emote id; Action&lt;int,
    /// int, int&gt; carries no names, so handlers must rely on that position.
    /// </summary>
    public static void DisplayEmote(int sourceId, int packageId, int emoteId)
    {
        if (OnDisplayEmote != null)
        {
            OnDisplayEmote(sourceId, packageId, emoteId);
        }
    }

    #endregion
}
