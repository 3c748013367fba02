/*
 * Wraps one ability of a battle character, or the team's battle boost, as a Unity component. It
 * turns the ability data's effect list into effect components, works out potency, AP cost and
 * legal targets, and runs the effects when activated. Init must run after TeamId, AbilityData and
 * SourceCharacter are set. Init also subscribes to round-start and character-loaded events that
 * reset the per-round activation counters, and OnDestroy removes those subscriptions. Activate
 * lets every effect pick targets, raises AbilityActivated so listeners may set an override flag,
 * runs each effect, spends AP, handles boost consumption, raises AbilityComplete and then advances
 * the cinematic queue. Account and character models are looked up lazily from the current battle
 * and cached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;

/// <summary>
/// One instance exists per ability and lives on a GameObject, which also holds the effect
/// components that Init adds. Other battle code reaches it through Activate, GetTargets and
/// MeetsTargetingRequirements.
/// </summary>
public class BattleAbility : MonoBehaviour
{
    //team index of the player who owns this ability
    private int _teamId;

    /// <summary>
    /// Filled on the first read of CachedAccount that finds the team, and cleared by the TeamId
    /// setter when the team changes. Null means it has not been found yet, so a failed lookup is
    /// retried on the next read.
    /// </summary>
    private BattleAccountModel _cachedAccount;

    /// <summary>
    /// Set by CachedCharacter once a model with the source's guid is found. Nothing in this class
    /// resets it afterwards, so the first match stays for the life of the component.
    /// </summary>
    private BattleCharacterModel _cachedCharacter;


    //character that LEARNED this ability
    public CharacterManager SourceCharacter;

    //ability data, see ability class in client
    public Ability AbilityData;



    //item GUID for items (if null, normal ability)
    public Guid ItemGuid = Guid.Empty;



    //ability that plays a short cinematic prior to targeted abilities
    public CinematicAbility CinematicAbilityRef;

    //number of times this ability has been activated for the current round
    public int ActivationsThisRound;

    //maximum number of times this ability can be activated per round
    public int MaximumActivationsThisRound;

    //property of the Ability (if it can repeat on activation)
    public bool IsBattleBoost;

    //list of effects, will be executed in order

    public List<BattleAbilityEffect> BattleAbilityEffects = new List<BattleAbilityEffect>();

    /// <summary>
    /// Holds the IDs caused by this ability's effects
    /// </summary>
    public List<Guid> healthChangeIds = new List<Guid>();

    /// <summary>
    /// Assigning the same value keeps the cached account. A different value clears it, so the next
    /// CachedAccount read looks up the new team's player.
    /// </summary>
    public int TeamId
    {
        get { return _teamId; }
        set
        {
            if (_teamId != value)
            {
                _cachedAccount = null;
                _teamId = value;
            }
        }
    }

    /// <summary>
    /// Resolves the player model for TeamId from the current battle's Players dictionary. It
    /// returns null without caching when there is no battle, no battle data or no entry for the
    /// team, and it caches a hit until TeamId changes. Example: with TeamId 2 and Players keyed 1
    /// and 2, the first read stores Players[2], and later reads return it without touching
    /// BattleSystem.
    /// </summary>
    public BattleAccountModel CachedAccount
    {
        get
        {
            if (_cachedAccount != null)
            {
                return _cachedAccount;
            }

            // These checks run from the outermost object inwards, so a read before a battle
            // exists, or after it ends, yields null instead of throwing.
            if (BattleSystem.CurrentBattle == null)
            {
                return null;
            }

            if (BattleSystem.CurrentBattle.BattleData == null)
            {
                return null;
            }

            // Without this guard the indexer below would throw KeyNotFoundException when the team
            // is not part of the battle.
            if (!BattleSystem.CurrentBattle.BattleData.Players.ContainsKey(TeamId))
            {
                return null;
            }
            
            _cachedAccount = BattleSystem.CurrentBattle.BattleData.Players[TeamId];
            
            return _cachedAccount;
        }
    }

    /// <summary>
    /// Finds the battle character model whose BattleCharacterGuid matches SourceCharacter's by
    /// scanning the owning account's team. It returns null when any link from SourceCharacter
    /// through account and team to the character list is missing, or when nothing matches. A miss
    /// is not cached, so the scan repeats on every read until a match appears.
    /// </summary>
    public BattleCharacterModel CachedCharacter
    {
        get
        {
            if (_cachedCharacter != null)
            {
                return _cachedCharacter;
            }

            if (SourceCharacter == null)
            {
                return null;
            }

            if (CachedAccount == null)
            {
                return null;
            }

            if (CachedAccount.Team == null)
            {
                return null;
            }

            // A null or empty character list ends the search early. The scan below would find
            // nothing anyway.
            if (CachedAccount.Team.Characters == null || CachedAccount.Team.Characters.Count == 0)
            {
                return null;
            }

            // This is a linear scan. The first model with a matching guid is cached and ends the
            // loop.
            foreach (BattleCharacterModel battleCharacterModel in CachedAccount.Team.Characters)
            {
                if (battleCharacterModel.BattleCharacterGuid == SourceCharacter.BattleCharacterGuid)
                {
                    _cachedCharacter = battleCharacterModel;
                    break;
                }
            }
            
            return _cachedCharacter;
        }
    }

    //used for calculating damage and heal values
    public float Potency
    {
        // For a battle boost, potency is the whole team's power rating. Otherwise it is the source
        // character's CurrentPower scaled by the sudden-death multiplier for the current round and
        // battle type. A dead or unresolved character gives 0. Example: CurrentPower 120 with a
        // multiplier of 1.5 gives 180.
        get
        {
            // A boost ability whose account or team cannot be resolved does not return here. It
            // falls through to the character branch, so it may still get a character's power.
            if (IsBattleBoost && CachedAccount != null && CachedAccount.Team != null)
            {
                return CachedAccount.Team.TeamPowerRating;
            }
            else if (CachedCharacter != null)
            {
                // A dead source yields 0 whatever its stored power, so values scaled by Potency
                // get no contribution from it.
                if (CachedCharacter.IsDead)
                {
                    return 0;
                }
                else
                {
                    // The round number and battle type are read from the live battle on every
                    // call, so the value can change from round to round even though the character
                    // model is cached.
                    return CachedCharacter.CurrentPower * BattleManager.GetSuddenDeathMultiplier(BattleSystem.CurrentBattle.BattleData.CurrentRoundNumber, BattleSystem.CurrentBattle.BattleData.BattleType);
                }
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// Uses the same branches as Potency, including the boost and dead-character rules and the
    /// sudden-death multiplier. The only difference is that the character case reads Power instead
    /// of CurrentPower.
    /// </summary>
    public float BasePotency
    {
        get
        {
            if (IsBattleBoost && CachedAccount != null && CachedAccount.Team != null)
            {
                return CachedAccount.Team.TeamPowerRating;
            }
            else if (CachedCharacter != null)
            {
                if (CachedCharacter.IsDead)
                {
                    return 0;
                }
                else
                {
                    return CachedCharacter.Power * BattleManager.GetSuddenDeathMultiplier(BattleSystem.CurrentBattle.BattleData.CurrentRoundNumber, BattleSystem.CurrentBattle.BattleData.BattleType);
                }
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// Falls back to Escort when AbilityData is missing.
    /// </summary>
    public AbilityTypes Type
    {
        get
        {
            if (AbilityData == null)
            {
                return AbilityTypes.Escort;
            }
            return AbilityData.AbilityType;
        }
    }

    //AP cost to perform this ability
    public int APCost
    {
		// A boost takes its cost from the BattleBoost metadata for the account's boost id. It
		// returns -1 as an error value when the id is below 1 or the metadata entry is null. A
		// regular ability starts from AbilityData.APCost, lets AbilityCostCheck listeners adjust
		// it through the ref argument, and clamps the result at 0. Example: a base cost of 3 that
		// a listener lowers to -1 yields 0.
		get
		{
            if (IsBattleBoost)
            {
                // A boost id below 1 counts as no boost. Activate sets the id to 0 once the player
                // no longer owns the boost, so a spent boost lands here.
                if (CachedAccount == null || CachedAccount.BattleBoostID < 1)
                {
                    Debug.LogWarning("BattleAbility.APCost Error: Invalid BattleBoostId");
                    return -1;
                }
                // The id is read from the account model that GetAccountModel(TeamId) returns from
                // the battle data, then used as the key into the metadata table.
                BattleBoost boost = GameMetadata.BattleBoosts[BattleSystem.CurrentBattle.BattleData.GetAccountModel(TeamId).BattleBoostID];

                if (boost == null)
                {
                    Debug.LogWarning("BattleAbility.APCost Error: Boost is null");
                    return -1;
                }
                return boost.APCost;
            }

            int apCostTemp = AbilityData.APCost;
            // Listeners get this ability and can raise or lower the cost in place. The clamp on
            // the next line keeps a large reduction from becoming an AP gain when Activate
            // subtracts the cost.
            BattleEvents.AbilityCostCheck(this, ref apCostTemp);
            return Math.Max(0, apCostTemp);
		}
    }

    /// <summary>
    /// Handles boosts the same way as APCost, with the same -1 error values. For a regular ability
    /// it skips the AbilityCostCheck event, giving the unmodified cost clamped at 0.
    /// </summary>
    public int BaseAPCost
    {
        get
        {
            if (IsBattleBoost)
            {
                if (CachedAccount == null || CachedAccount.BattleBoostID < 1)
                {
                    Debug.LogWarning("BattleAbility.APCost Error: Invalid BattleBoostId");
                    return -1;
                }
                BattleBoost boost = GameMetadata.BattleBoosts[BattleSystem.CurrentBattle.BattleData.GetAccountModel(TeamId).BattleBoostID];

                if (boost == null)
                {
                    Debug.LogWarning("BattleAbility.APCost Error: Boost is null");
                    return -1;
                }
                return boost.APCost;
            }

            return Math.Max(0, AbilityData.APCost);
        }
    }

    //whether this ability can only target one ability
    public bool IsSingleTarget
    {
        // True only when there is at least one effect and every effect reports IsSingleTarget. A
        // null or empty effect list counts as not single-target. Example: effects [single, area]
        // give false when the loop reaches the second one.
        get
        {
            if (BattleAbilityEffects == null || BattleAbilityEffects.Count == 0)
            {
                return false;
            }

            // Starts true and is cleared by the first effect that is not single-target. The loop
            // stops there because one such effect settles the answer.
            bool result = true;

            foreach (BattleAbilityEffect battleAbilityEffect in BattleAbilityEffects)
            {
                if (!battleAbilityEffect.IsSingleTarget)
                {
                    result = false;
                    break;
                }
            }

            return result;
        }
    }

    /// <summary>
    /// Only the first effect decides, and later effects are ignored. MeetsTargetingRequirements
    /// also judges UI targets by effect 0, so the two agree.
    /// </summary>
    public bool TargetsAllies
    {
        get
        {
            if (BattleAbilityEffects == null || BattleAbilityEffects.Count == 0)
            {
                return false;
            }

            return BattleAbilityEffects[0].TargetsAllies;
        }
    }

    /// <summary>
    /// Creates one effect component per entry in AbilityData.EffectList, in list order, and
    /// initialises each with this ability and its data. The order of BattleAbilityEffects is the
    /// order Activate runs them. Each call adds another pair of event subscriptions and another set
    /// of effect components.
    /// </summary>
    public void Init()
    {
        // Zero is treated as an unset team, but this only logs a warning. Initialisation continues
        // with TeamId 0.
        if (TeamId == 0)
        {
            Debug.LogWarning("BattleAbility.Init Warning: No TeamId is set.");
        }

        if (AbilityData == null)
        {
            Debug.LogWarning("BattleAbility.Init Warning: No AbilityRef is set.");
        }

        // Both handlers reset ActivationsThisRound and MaximumActivationsThisRound. OnDestroy
        // removes both subscriptions, so the events stop calling into a destroyed component.
        BattleEvents.OnRoundStartIn += OnRoundStartIn;

        BattleEvents.OnCharacterLoaded += OnCharacterLoaded;

        // Entries are processed in data order. The effect components end up on this same
        // GameObject, because AddAbilityEffectComponent adds them to gameObject.
        foreach (AbilityEffect effect in AbilityData.EffectList)
        {
            // AddAbilityEffectComponent can return null. Such effects get no component and are
            // skipped.
            BattleAbilityEffect battleAbilityEffect = AddAbilityEffectComponent(effect.EffectType);
            if (battleAbilityEffect == null)
            {
                continue;
            }
            // Each effect is initialised before it joins the list, so Activate and the targeting
            // code only ever see effects that already hold their data.
            battleAbilityEffect.Init(this, effect);

            BattleAbilityEffects.Add(battleAbilityEffect);
        }
    }

    //when "Activate" is called from the ability cinematic
    public void Activate(CharacterManager primaryTarget = null)
    {
        // An ability without effect components does nothing here. No activation is counted, no AP
        // is spent, no events fire and no cinematic is started.
        if (BattleAbilityEffects == null || BattleAbilityEffects.Count == 0)
        {
            return;
        }

        // Counted before any event or effect runs, so AbilityActivated listeners and the effects
        // already see this activation included.
        ActivationsThisRound++;

        // Becomes true if any effect uses one of the four "other" area methods. GetTargets then
        // narrows those methods to the primary target when it qualifies, and every effect's
        // Activate gets false as its second argument.
        bool forcePrimaryTarget = false;

        //check if the effect is regionTargeted
        foreach (BattleAbilityEffect effectTemp in BattleAbilityEffects)
        {
            if (effectTemp.TargetingMethod == TargetingMethods.AllOtherCharacters || effectTemp.TargetingMethod == TargetingMethods.AllOtherCharactersNotSelf || effectTemp.TargetingMethod == TargetingMethods.AllEnemiesOther || effectTemp.TargetingMethod == TargetingMethods.AllAlliesOther)
            {
                forcePrimaryTarget = true;
            }
        }

        // AbilityActivated listeners may set this through the ref argument. It reaches every
        // effect's Activate unchanged and AbilityComplete negated.
        bool abilityOverride = false;
        // Every effect picks its targets before the activated event is raised and before any
        // effect applies. Target choice therefore reflects the state from before this activation
        // acted.
        foreach (BattleAbilityEffect effect in BattleAbilityEffects)
        {
            effect.SetTargets(primaryTarget, forcePrimaryTarget);
        }
        BattleEvents.AbilityActivated(this, primaryTarget, ref abilityOverride);
        // Effects run in list order, so an earlier effect's changes are in place when a later one
        // applies.
        foreach (BattleAbilityEffect effect in BattleAbilityEffects)
        {
            effect.Activate(primaryTarget, !forcePrimaryTarget, abilityOverride);
        }

        // Escort abilities spend no AP and skip boost handling. Every other type subtracts the
        // current APCost, including any AbilityCostCheck adjustments, from the battle manager's
        // pool.
        if (AbilityData.AbilityType != AbilityTypes.Escort)
        {
            BattleManager.Instance.AP -= APCost;

            // Boost bookkeeping only runs when the ability's account is the locally signed-in
            // account. The boost is marked consumed on the battle model and its id is recorded on
            // both the account model and BattleSystem.
            if (IsBattleBoost && CachedAccount.ID == Account.AccountID)
            {
                CachedAccount.BattleBoostConsumed = true;
                CachedAccount.BattleBoostsConsumed.Add(CachedAccount.BattleBoostID);

                BattleSystem.BoostsConsumedLocally.Add(CachedAccount.BattleBoostID);

                // Spar and RaidBoss battles leave the player's boosts untouched. Elite battles
                // remove the id from the drafted list. Other battle types consume the boost from
                // the account when it is owned.
                if (BattleSystem.CurrentBattle.BattleData.BattleType != BattleTypes.Spar && BattleSystem.CurrentBattle.BattleData.BattleType != BattleTypes.RaidBoss)
                {
                    Debug.LogFormat("Consuming used boost [{0}]", CachedAccount.BattleBoostID);
                    if (BattleSystem.CurrentBattle.BattleData.BattleType == BattleTypes.Elite)
                    {
                        // The Contains check means a boost that is not in the drafted list is
                        // simply left alone.
                        if (Account.account.EliteTournamentData.DraftedBattleBoosts.Contains(CachedAccount.BattleBoostID))
                        {
                            Account.account.EliteTournamentData.DraftedBattleBoosts.Remove(CachedAccount.BattleBoostID);
                        }
                    }
                    else if (Account.HasBattleBoost(CachedAccount.BattleBoostID))
                    {
                        Account.ConsumeBattleBoost(CachedAccount.BattleBoostID);
                    }
                }
                // If the account still owns this boost after the consumption above, the id is kept
                // and one more activation is allowed this round. Otherwise the battle account's id
                // is set to 0, which APCost and BaseAPCost then treat as invalid.
                if (!Account.HasBattleBoost(CachedAccount.BattleBoostID))
                {
                    CachedAccount.BattleBoostID = 0;
                }
                else
                {
                    MaximumActivationsThisRound++;
                }  
            }
        }

        // The flag passed here is true only when no AbilityActivated listener set the override.
        BattleEvents.AbilityComplete(this, primaryTarget, !abilityOverride);

        // Any linked cinematic is queued after the effects have run. The next queued cinematic
        // then starts whether or not this ability queued one.
        if (CinematicAbilityRef != null)
        {
            BattleManager.Instance.QueuedAbilities.Enqueue(CinematicAbilityRef);
        }

        BattleManager.BeginNextAbilityCinematic();
    }

    /// <summary>
    /// Unity calls this when the component or its GameObject is destroyed. OnDeactivate runs first,
    /// then both event handlers are removed.
    /// </summary>
    private void OnDestroy()
    {
        OnDeactivate();

        BattleEvents.OnRoundStartIn -= OnRoundStartIn;

        BattleEvents.OnCharacterLoaded -= OnCharacterLoaded;
    }

    /// <summary>
    /// Any round start resets the counters, whatever account id is passed, because the parameter is
    /// not used. Every subscribed ability resets together, to allow one activation for the new
    /// round.
    /// </summary>
    private void OnRoundStartIn(int AccountId)
    {
        ActivationsThisRound = 0;
        MaximumActivationsThisRound = 1;
    }

    /// <summary>
    /// Resets the counters only for the ability whose SourceCharacter is the loaded character.
    /// Abilities with no source, or a different source, ignore the event.
    /// </summary>
    private void OnCharacterLoaded(CharacterManager source)
    {
        if (SourceCharacter == null)
        {
            return;
        }
        // Compares by reference, so a different CharacterManager with the same battle guid does
        // not count as a match.
        if (SourceCharacter != source)
        {
            return;
        }

        ActivationsThisRound = 0;
        MaximumActivationsThisRound = 1;
    }

    /// <summary>
    /// This is an empty hook called from OnDestroy before the event handlers are removed.
    /// Subclasses can override it to run their own teardown.
    /// </summary>
    public virtual void OnDeactivate()
    {
    }

    /// <summary>
    /// Reads the data effect list, not the built components, so types that map to no component
    /// still count. Null entries are skipped, and a missing or empty list gives false.
    /// </summary>
    public bool HasEffectType(EffectTypes effectType)
    {
        if (AbilityData == null || AbilityData.EffectList == null || AbilityData.EffectList.Count == 0)
        {
            return false;
        }

        foreach (AbilityEffect effect in AbilityData.EffectList)
        {
            if (effect == null)
            {
                continue;
            }
            if (effect.EffectType == effectType)
            {
                return true;
            }
        }

        return false;
    }

    //get the highest number of targets possible for an ability
    //used in tutorial battles so that they can make sure that they have the right amount of opponents for "Seek" type abilities
    public int GetMaxTargets()
    {
        // Returns the largest NumTargets among the data effects, or 0 when the list is empty.
        // Example: effects with 1, 3 and 2 targets give 3.
        int result = 0;

        foreach (AbilityEffect effect in AbilityData.EffectList)
        {
            // NumTargets is called again on the line below for the winning effect, so it should
            // give the same value on repeated calls.
            if (effect.NumTargets() > result)
            {
                result = effect.NumTargets();
            }
        }

        return result;
    }

    //used by all BattleAbilityEffects to figure out who they're supposed to affect
    public List<CharacterManager> GetTargets(BattleAbilityEffect effect, CharacterManager primaryTarget, bool forcePrimaryTarget = false)
    {
        // Each case builds a new list, which is empty when the target is rejected, and unknown
        // methods also get an empty list. Every candidate passes through
        // MeetsTargetingRestriction, which lets event listeners veto it. Area cases follow the
        // order of CharacterManagers.
        switch (effect.TargetingMethod)
        {
            case TargetingMethods.Self:
                // Self ignores primaryTarget and only checks the source against the restriction.
                if (!MeetsTargetingRestriction(effect, SourceCharacter))
                {
                    return new List<CharacterManager>();

                }
                return new List<CharacterManager> { SourceCharacter };

            case TargetingMethods.Ally:
                // The restriction check runs first and rejects a null primary target, so its
                // TeamId is never read in that case.
                if (!MeetsTargetingRestriction(effect, primaryTarget) || primaryTarget.TeamId != TeamId)
                {
                    return new List<CharacterManager>();

                }
                return new List<CharacterManager> { primaryTarget };
            case TargetingMethods.AllyOtherCharacter:
                // Accepts an ally only if it is not the source character, which keeps the ability
                // from targeting its own user.
                if (primaryTarget.TeamId != TeamId || primaryTarget == SourceCharacter || !MeetsTargetingRestriction(effect, primaryTarget))
                {
                    return new List<CharacterManager>();

                }
                return new List<CharacterManager> { primaryTarget };
            case TargetingMethods.Enemy:
                // Accepts only a primary target on a different team from this ability.
                if (!MeetsTargetingRestriction(effect, primaryTarget) || primaryTarget.TeamId == TeamId)
                {
                    return new List<CharacterManager>();

                }
                return new List<CharacterManager> { primaryTarget };

            case TargetingMethods.AllCharacters:
                // Covers both teams, the source included. The Contains check drops a character
                // that appears in CharacterManagers more than once.
                List<CharacterManager> result2 = new List<CharacterManager>();
                foreach (CharacterManager cm in BattleManager.Instance.CharacterManagers)
                {
                    if (MeetsTargetingRestriction(effect, cm))
                    {
                        if (!result2.Contains(cm))
                        {
                            result2.Add(cm);
                        }
                    }
                }
                return result2;

            case TargetingMethods.AllEnemies:
                // Includes every character not on this team that passes the restriction.
                List<CharacterManager> result3 = new List<CharacterManager>();
                foreach (CharacterManager cm in BattleManager.Instance.CharacterManagers)
                {
                    if (cm.TeamId != TeamId)
                    {
                        if (MeetsTargetingRestriction(effect, cm))
                        {
                            result3.Add(cm);
                        }
                    }
                }
                return result3;

            case TargetingMethods.AllAllies:
                // Includes every character on this team, the source included, with duplicates
                // dropped as in the AllCharacters case.
                List<CharacterManager> result = new List<CharacterManager>();
                foreach (CharacterManager cm in BattleManager.Instance.CharacterManagers)
                {
                    if (cm.TeamId == TeamId)
                    {
                        if (MeetsTargetingRestriction(effect, cm))
                        {
                            if (!result.Contains(cm))
                            {
                                result.Add(cm);
                            }
                        }
                    }
                }
                return result;
            // Takes the primary target from either team, as long as it passes the restriction.
            case TargetingMethods.SelfDefend:
                if (!MeetsTargetingRestriction(effect, primaryTarget))
                {
                    return new List<CharacterManager>();
                }
                return new List<CharacterManager> { primaryTarget };

            // Works like SelfDefend but rejects the source character, compared by reference.
            case TargetingMethods.SelfDefendOtherCharacter:
                if (primaryTarget == SourceCharacter || !MeetsTargetingRestriction(effect, primaryTarget))
                {
                    return new List<CharacterManager>();
                }
                return new List<CharacterManager>() { primaryTarget };

            // When Activate forced the primary target and it passes, only that target is returned.
            // Otherwise the result is every character passing the restriction, the source
            // included. Example: a valid forced target A among A, B and C gives [A]. A null
            // primary target fails the restriction and falls through to the full list.
            case TargetingMethods.AllOtherCharacters:
                if (forcePrimaryTarget && MeetsTargetingRestriction(effect, primaryTarget))
                {
                    return new List<CharacterManager>() { primaryTarget };
                }
                List<CharacterManager> result5 = new List<CharacterManager>();

                foreach (CharacterManager cm in BattleManager.Instance.CharacterManagers)
                {
                    if (MeetsTargetingRestriction(effect, cm))
                    {
                        result5.Add(cm);
                    }
                }
                return result5;

            // Works like AllOtherCharacters, but the source is excluded from both the shortcut and
            // the full list. A forced primary target that is the source falls through to the full
            // list without it.
            case TargetingMethods.AllOtherCharactersNotSelf:
                if (forcePrimaryTarget && primaryTarget != SourceCharacter && MeetsTargetingRestriction(effect, primaryTarget))
                {
                    return new List<CharacterManager>() { primaryTarget };
                }
                List<CharacterManager> result6 = new List<CharacterManager>();

                foreach (CharacterManager cm in BattleManager.Instance.CharacterManagers)
                {
                    if (cm != SourceCharacter && MeetsTargetingRestriction(effect, cm))
                    {
                        result6.Add(cm);
                    }
                }
                return result6;

            case TargetingMethods.AllAlliesOther:
                // The shortcut needs a forced primary target on this team that passes the
                // restriction. Otherwise the result is all allies that pass, the source included.
                if (forcePrimaryTarget && primaryTarget.TeamId == TeamId && MeetsTargetingRestriction(effect, primaryTarget))
                {
                    return new List<CharacterManager>() { primaryTarget };
                }
                List<CharacterManager> result7 = new List<CharacterManager>();

                foreach (CharacterManager cm in BattleManager.Instance.CharacterManagers)
                {
                    if (cm.TeamId == TeamId)
                    {
                        if (MeetsTargetingRestriction(effect, cm))
                        {
                            result7.Add(cm);
                        }
                    }
                }
                return result7;

            case TargetingMethods.AllEnemiesOther:
                // The shortcut needs a forced primary target on the other team that passes the
                // restriction. Otherwise the result is all enemies that pass.
                if (forcePrimaryTarget && primaryTarget.TeamId != TeamId && MeetsTargetingRestriction(effect, primaryTarget))
                {
                    return new List<CharacterManager>() { primaryTarget };
                }
                List<CharacterManager> result8 = new List<CharacterManager>();

                foreach (CharacterManager cm in BattleManager.Instance.CharacterManagers)
                {
                    if (cm.TeamId != TeamId)
                    {
                        if (MeetsTargetingRestriction(effect, cm))
                        {
                            result8.Add(cm);
                        }
                    }
                }
                return result8;
        }

        // Reached only for targeting methods that no case above handles. Such effects get no
        // targets.
        return new List<CharacterManager>();
    }

    //used to figure out whether a target can be selected in the UI
    public bool MeetsTargetingRequirements(CharacterManager target)
    {
        // Only the first effect's targeting method decides what the UI may select. A null target,
        // no effects, or missing data on effect 0 rejects everything.
        if (target == null || BattleAbilityEffects == null || BattleAbilityEffects.Count < 1 || BattleAbilityEffects[0].EffectData == null)
        {
            return false;
        }

        BattleAbilityEffect effect = BattleAbilityEffects[0];

        switch (effect.TargetingMethod)
        {
            case TargetingMethods.Self:
                // Compares by BattleCharacterGuid rather than by reference, then applies the
                // restriction to SourceCharacter.
                if (SourceCharacter == null || SourceCharacter.BattleCharacterGuid != target.BattleCharacterGuid)
                {
                    return false;
                }
                return MeetsTargetingRestriction(effect, SourceCharacter);

            case TargetingMethods.Ally:
            // These three methods accept any character on this team, the source included, provided
            // the restriction passes.
            case TargetingMethods.AllAllies:
            case TargetingMethods.AllAlliesOther:
                if (TeamId != target.TeamId)
                {
                    return false;
                }

                return MeetsTargetingRestriction(effect, target);

            // Requires the same team and excludes the source by guid. When SourceCharacter is
            // null, the exclusion check is skipped.
            case TargetingMethods.AllyOtherCharacter:
                if (TeamId != target.TeamId)
                {
                    return false;
                }
                if (SourceCharacter != null && SourceCharacter.BattleCharacterGuid == target.BattleCharacterGuid)
                {
                    return false;
                }

                return MeetsTargetingRestriction(effect, target);

            case TargetingMethods.Enemy:
            case TargetingMethods.AllEnemies:
            case TargetingMethods.AllEnemiesOther:
                // These three methods accept any character on the other team that passes the
                // restriction.
                if (TeamId == target.TeamId)
                {
                    return false;
                }

                return MeetsTargetingRestriction(effect, target);
            // These methods apply no team check here, only the restriction.
            case TargetingMethods.AllCharacters:
            case TargetingMethods.AllOtherCharacters:
            case TargetingMethods.SelfDefend:
                return MeetsTargetingRestriction(effect, target);
            // Any team is allowed except the source, compared by guid.
            case TargetingMethods.AllOtherCharactersNotSelf:
            case TargetingMethods.SelfDefendOtherCharacter:
                if (SourceCharacter != null && SourceCharacter.BattleCharacterGuid == target.BattleCharacterGuid)
                {
                    return false;
                }
                return MeetsTargetingRestriction(effect, target);
            // Any other method logs a warning and the target cannot be selected.
            default:
                Debug.LogWarning("BattleAbility.MeetsTargetingRequirements Error: Invalid Targeting Method");
                return false;
        }
    }

    /// <summary>
    /// Null targets are rejected outright. Otherwise the result starts true, and
    /// AbilityEffectRequestsTarget listeners may change it through the ref argument, so with no
    /// listeners every non-null target passes.
    /// </summary>
    private bool MeetsTargetingRestriction(BattleAbilityEffect effect, CharacterManager target)
    {
        if (target == null)
        {
            return false;
        }
        bool result = true;

        BattleEvents.AbilityEffectRequestsTarget(effect, target, ref result);

        return result;
    }

    //not generated automatically, need to manually add when implementing new effect types
    private BattleAbilityEffect AddAbilityEffectComponent(EffectTypes type)
    {
        // Maps each effect type to its component class and adds that component to this ability's
        // GameObject. Types with an explicit null case, and any unlisted type, get no component,
        // and Init skips them.
        switch (type)
        {
            case EffectTypes.Adrenaline:
                return gameObject.AddComponent<BattleAbilityEffect_Adrenaline>();
            case EffectTypes.Ambush:
                return gameObject.AddComponent<BattleAbilityEffect_Ambush>();
            case EffectTypes.Amp:
                return gameObject.AddComponent<BattleAbilityEffect_Amp>();
            case EffectTypes.AmpChance:
                return gameObject.AddComponent<BattleAbilityEffect_AmpChance>();
            case EffectTypes.APBoost:
                return gameObject.AddComponent<BattleAbilityEffect_APBoost>();
            case EffectTypes.ApplyRandomSENeg:
                return gameObject.AddComponent<BattleAbilityEffect_ApplyRandomSENeg>();
            case EffectTypes.ApplyRandomSENegMin2:
                return gameObject.AddComponent<BattleAbilityEffect_ApplyRandomSENegMin2>();
            case EffectTypes.ApplyRandomSEPos:
                return gameObject.AddComponent<BattleAbilityEffect_ApplyRandomSEPos>();
            case EffectTypes.Arsenal:
                // An explicit null case like this one produces no component and logs nothing,
                // unlike the default branch.
                return null;
            case EffectTypes.Backlash:
                return gameObject.AddComponent<BattleAbilityEffect_Backlash>();
            case EffectTypes.Battery:
                return gameObject.AddComponent<BattleAbilityEffect_Battery>();
            case EffectTypes.BatteryInstant:
                return gameObject.AddComponent<BattleAbilityEffect_BatteryInstant>();
            case EffectTypes.Berserker:
                return gameObject.AddComponent<BattleAbilityEffect_Berserker>();
            case EffectTypes.Bitten:
                return gameObject.AddComponent<BattleAbilityEffect_Bitten>();
            case EffectTypes.Blessed:
                return gameObject.AddComponent<BattleAbilityEffect_Blessed>();
            case EffectTypes.Bloodbath:
                return gameObject.AddComponent<BattleAbilityEffect_Bloodbath>();
            case EffectTypes.Bloodlust:
                return gameObject.AddComponent<BattleAbilityEffect_Bloodlust>();
            case EffectTypes.Boss:
                return gameObject.AddComponent<BattleAbilityEffect_Boss>();
            case EffectTypes.Buff:
                return gameObject.AddComponent<BattleAbilityEffect_Buff>();
            case EffectTypes.Burst:
                return gameObject.AddComponent<BattleAbilityEffect_Burst>();
            case EffectTypes.Charge:
                return gameObject.AddComponent<BattleAbilityEffect_Charge>();
            case EffectTypes.ChargeDamage:
                return gameObject.AddComponent<BattleAbilityEffect_ChargeDamage>();
            case EffectTypes.ChargeKill:
                return gameObject.AddComponent<BattleAbilityEffect_ChargeKill>();
            case EffectTypes.Cleanse:
                return gameObject.AddComponent<BattleAbilityEffect_Cleanse>();
            case EffectTypes.ClearLightside:
                return null;
            case EffectTypes.Combo:
                return gameObject.AddComponent<BattleAbilityEffect_Combo>();
            case EffectTypes.ComboAPBoost:
                return gameObject.AddComponent<BattleAbilityEffect_ComboAPBoost>();
            case EffectTypes.ComboDamage:
                return gameObject.AddComponent<BattleAbilityEffect_ComboDamage>();
            case EffectTypes.ComboPoison:
                return gameObject.AddComponent<BattleAbilityEffect_ComboPoison>();
            case EffectTypes.Concentrate:
                return gameObject.AddComponent<BattleAbilityEffect_Concentrate>();
            case EffectTypes.Convert:
                return gameObject.AddComponent<BattleAbilityEffect_Convert>();
            case EffectTypes.Corruption:
                return gameObject.AddComponent<BattleAbilityEffect_Corruption>();
            case EffectTypes.Counter:
                return gameObject.AddComponent<BattleAbilityEffect_Counter>();
            case EffectTypes.CounterCleanseInjury:
                return gameObject.AddComponent<BattleAbilityEffect_CounterCleanseInjury>();
            case EffectTypes.CounterCleansePoison:
                return gameObject.AddComponent<BattleAbilityEffect_CounterCleansePoison>();
            case EffectTypes.CounterCleanseStun:
                return gameObject.AddComponent<BattleAbilityEffect_CounterCleanseStun>();
            case EffectTypes.CounterHeal:
                return gameObject.AddComponent<BattleAbilityEffect_CounterHeal>();
            case EffectTypes.CounterHealChance:
                return null;
            case EffectTypes.CounterSeek:
                return null;
            case EffectTypes.Unfrozen:
                return null;
            case EffectTypes.CounterSlow:
                return gameObject.AddComponent<BattleAbilityEffect_CounterSlow>();
            case EffectTypes.Cripple:
                return gameObject.AddComponent<BattleAbilityEffect_Cripple>();
            case EffectTypes.Cursed:
                return gameObject.AddComponent<BattleAbilityEffect_Cursed>();
            case EffectTypes.Damage:
                return gameObject.AddComponent<BattleAbilityEffect_Damage>();
            case EffectTypes.DamageChance:
                return gameObject.AddComponent<BattleAbilityEffect_DamageChance>();
            case EffectTypes.Damnation:
                return gameObject.AddComponent<BattleAbilityEffect_Damnation>();
            case EffectTypes.Deadeye:
                return gameObject.AddComponent<BattleAbilityEffect_Deadeye>();
            case EffectTypes.DebuffNutritionPerk:
                return null;
            case EffectTypes.DefBoost:
                return gameObject.AddComponent<BattleAbilityEffect_DefBoost>();
            case EffectTypes.DefyDeath:
                return gameObject.AddComponent<BattleAbilityEffect_DefyDeath>();
            case EffectTypes.Desecrate:
                return gameObject.AddComponent<BattleAbilityEffect_Desecrate>();
            case EffectTypes.Discharge:
                return gameObject.AddComponent<BattleAbilityEffect_Discharge>();
            case EffectTypes.DischargePoison:
                return gameObject.AddComponent<BattleAbilityEffect_DischargePoison>();
            case EffectTypes.DischargeSlow:
                return gameObject.AddComponent<BattleAbilityEffect_DischargeSlow>();
            case EffectTypes.DischargeStun:
                return gameObject.AddComponent<BattleAbilityEffect_DischargeStun>();
            case EffectTypes.Dispel:
                return gameObject.AddComponent<BattleAbilityEffect_Dispel>();
            case EffectTypes.Disrupt:
                return gameObject.AddComponent<BattleAbilityEffect_Disrupt>();
            case EffectTypes.Dominion:
                return gameObject.AddComponent<BattleAbilityEffect_Dominion>();
            case EffectTypes.Doom:
                return gameObject.AddComponent<BattleAbilityEffect_Doom>();
            case EffectTypes.DraculasBlood:
                return gameObject.AddComponent<BattleAbilityEffect_DraculasBlood>();
            case EffectTypes.DragonsBane:
                return gameObject.AddComponent<BattleAbilityEffect_DragonsBane>();
            case EffectTypes.EMP:
                return gameObject.AddComponent<BattleAbilityEffect_EMP>();
            case EffectTypes.Enrage:
                return gameObject.AddComponent<BattleAbilityEffect_Enrage>();
            case EffectTypes.Enrage_AnyDamage:
                return gameObject.AddComponent<BattleAbilityEffect_Enrage_AnyDamage>();
            case EffectTypes.Enrager:
                return gameObject.AddComponent<BattleAbilityEffect_Enrager>();
            case EffectTypes.Evade:
                return gameObject.AddComponent<BattleAbilityEffect_Evade>();
            case EffectTypes.EvadeCounter_AllyBased:
                return gameObject.AddComponent<BattleAbilityEffect_EvadeCounter_AllyBased>();
            case EffectTypes.Execute:
                return gameObject.AddComponent<BattleAbilityEffect_Execute>();
            case EffectTypes.Execute_LowestHP:
                return gameObject.AddComponent<BattleAbilityEffect_Execute_LowestHP>();
            case EffectTypes.Exposed:
                return gameObject.AddComponent<BattleAbilityEffect_Exposed>();
            case EffectTypes.ExposedDmg:
                return gameObject.AddComponent<BattleAbilityEffect_ExposedDmg>();
            case EffectTypes.Fease:
                return null;
            case EffectTypes.Fester:
                return gameObject.AddComponent<BattleAbilityEffect_Fester>();
            case EffectTypes.FirstStrike:
                return gameObject.AddComponent<BattleAbilityEffect_FirstStrike>();
            case EffectTypes.Freeze:
                return gameObject.AddComponent<BattleAbilityEffect_Freeze>();
            case EffectTypes.Glare:
                return gameObject.AddComponent<BattleAbilityEffect_Glare>();
            case EffectTypes.Guardian:
                return gameObject.AddComponent<BattleAbilityEffect_Guardian>();
            case EffectTypes.GuardianShield:
                return gameObject.AddComponent<BattleAbilityEffect_GuardianShield>();
            case EffectTypes.GuardianTarget:
                return gameObject.AddComponent<BattleAbilityEffect_GuardianTarget>();
            case EffectTypes.HammerSpin:
                return null;
            case EffectTypes.Heal:
                return gameObject.AddComponent<BattleAbilityEffect_Heal>();
            case EffectTypes.HealChance:
                return gameObject.AddComponent<BattleAbilityEffect_HealChance>();
            case EffectTypes.HealCleanse:
                return null;
            case EffectTypes.HealOverTime:
                return gameObject.AddComponent<BattleAbilityEffect_HealOverTime>();
            case EffectTypes.Hoard:
                return gameObject.AddComponent<BattleAbilityEffect_Hoard>();
            case EffectTypes.Hologram:
                return gameObject.AddComponent<BattleAbilityEffect_Hologram>();
            case EffectTypes.Immortality:
                return gameObject.AddComponent<BattleAbilityEffect_Immortality>();
            case EffectTypes.Immunity:
                return gameObject.AddComponent<BattleAbilityEffect_Immunity>();
            case EffectTypes.Immunized:
                return gameObject.AddComponent<BattleAbilityEffect_Immunized>();
            case EffectTypes.Infect:
                return gameObject.AddComponent<BattleAbilityEffect_Infect>();
            case EffectTypes.InjuryDmg:
                return gameObject.AddComponent<BattleAbilityEffect_InjuryDmg>();
            case EffectTypes.InjuryTransform:
                return null;
            case EffectTypes.Invigorate:
                return gameObject.AddComponent<BattleAbilityEffect_Invigorate>();
            case EffectTypes.Invincibility:
                return gameObject.AddComponent<BattleAbilityEffect_Invincibility>();
            case EffectTypes.Ionize:
                return gameObject.AddComponent<BattleAbilityEffect_Ionize>();
            case EffectTypes.Item_ApplyRandomSENeg:
                return gameObject.AddComponent<BattleAbilityEffect_Item_ApplyRandomSENeg>();
            case EffectTypes.Item_Bloodlust:
                return gameObject.AddComponent<BattleAbilityEffect_Item_Bloodlust>();
            case EffectTypes.Item_BuffPoisoned:
                return gameObject.AddComponent<BattleAbilityEffect_Item_BuffPoisoned>();
            case EffectTypes.Item_Cleanse:
                return gameObject.AddComponent<BattleAbilityEffect_Item_Cleanse>();
            case EffectTypes.Item_DamagePoisoned:
                return gameObject.AddComponent<BattleAbilityEffect_Item_DamagePoisoned>();
            case EffectTypes.Item_DamageStunned:
                return gameObject.AddComponent<BattleAbilityEffect_Item_DamageStunned>();
            case EffectTypes.Item_Dispel:
                return gameObject.AddComponent<BattleAbilityEffect_Item_Dispel>();
            case EffectTypes.Item_Execute:
                return gameObject.AddComponent<BattleAbilityEffect_Item_Execute>();
            case EffectTypes.Item_Hologram:
                return gameObject.AddComponent<BattleAbilityEffect_Item_Hologram>();
            case EffectTypes.Item_ImpDamage:
                return gameObject.AddComponent<BattleAbilityEffect_Item_ImpDamage>();
            case EffectTypes.Item_RandomPos:
                return gameObject.AddComponent<BattleAbilityEffect_Item_RandomPos>();
            case EffectTypes.Item_Regenerate:
                return gameObject.AddComponent<BattleAbilityEffect_Item_Regenerate>();
            case EffectTypes.Item_RobotDamage:
                return gameObject.AddComponent<BattleAbilityEffect_Item_RobotDamage>();
            case EffectTypes.Item_SpeedBoost:
                return gameObject.AddComponent<BattleAbilityEffect_Item_SpeedBoost>();
            case EffectTypes.Item_Turtle:
                return gameObject.AddComponent<BattleAbilityEffect_Item_Turtle>();
            case EffectTypes.KillAlliesOnDeath:
                return gameObject.AddComponent<BattleAbilityEffect_KillAlliesOnDeath>();
            case EffectTypes.LifeDrain:
                return gameObject.AddComponent<BattleAbilityEffect_LifeDrain>();
            case EffectTypes.LifeLeech:
                return gameObject.AddComponent<BattleAbilityEffect_LifeLeech>();
            case EffectTypes.LifeTap:
                return gameObject.AddComponent<BattleAbilityEffect_LifeTap>();
            case EffectTypes.Magnetism:
                return gameObject.AddComponent<BattleAbilityEffect_Magnetism>();
            case EffectTypes.MarkedForDeath:
                return gameObject.AddComponent<BattleAbilityEffect_MarkedForDeath>();
            case EffectTypes.MarkOfLight:
                return gameObject.AddComponent<BattleAbilityEffect_MarkOfLight>();
            case EffectTypes.Meditate:
                return gameObject.AddComponent<BattleAbilityEffect_Meditate>();
            case EffectTypes.Miniboss:
                return gameObject.AddComponent<BattleAbilityEffect_Miniboss>();
            case EffectTypes.ModChanceBasedOnTargetsHP:
                return gameObject.AddComponent<BattleAbilityEffect_ModChanceBasedOnTargetsHP>();
            case EffectTypes.ModChanceBasedOnTargetsNegativeSE:
                return gameObject.AddComponent<BattleAbilityEffect_ModChanceBasedOnTargetsNegativeSE>();
            case EffectTypes.ModChanceIfHPAtThreshold:
                return gameObject.AddComponent<BattleAbilityEffect_ModChanceIfHPAtThreshold>();
            case EffectTypes.ModChanceIfInjured:
                return gameObject.AddComponent<BattleAbilityEffect_ModChanceIfInjured>();
            case EffectTypes.ModChanceIfSlowed:
                return gameObject.AddComponent<BattleAbilityEffect_ModChanceIfSlowed>();
            case EffectTypes.ModChanceIfStunned:
                return gameObject.AddComponent<BattleAbilityEffect_ModChanceIfStunned>();
            case EffectTypes.Momentum:
                return gameObject.AddComponent<BattleAbilityEffect_Momentum>();
            case EffectTypes.Necromancy:
                return gameObject.AddComponent<BattleAbilityEffect_Necromancy>();
            case EffectTypes.NegStatusDamageMultiplier:
                return gameObject.AddComponent<BattleAbilityEffect_NegStatusDamageMultiplier>();
            case EffectTypes.Nightmare:
                return gameObject.AddComponent<BattleAbilityEffect_Nightmare>();
            case EffectTypes.OffBoost:
                return gameObject.AddComponent<BattleAbilityEffect_OffBoost>();
            case EffectTypes.Parry:
                return gameObject.AddComponent<BattleAbilityEffect_Parry>();
            case EffectTypes.PirateCurse:
                return gameObject.AddComponent<BattleAbilityEffect_PirateCurse>();
            case EffectTypes.Poison:
                return gameObject.AddComponent<BattleAbilityEffect_Poison>();
            case EffectTypes.PoisonDmg:
                return gameObject.AddComponent<BattleAbilityEffect_PoisonDmg>();
            case EffectTypes.Polarize:
                return gameObject.AddComponent<BattleAbilityEffect_Polarize>();
            case EffectTypes.Prime:
                return gameObject.AddComponent<BattleAbilityEffect_Prime>();
            case EffectTypes.Protect:
                return gameObject.AddComponent<BattleAbilityEffect_Protect>();
            case EffectTypes.Protect_StoneBased:
                return gameObject.AddComponent<BattleAbilityEffect_Protect_StoneBased>();
            case EffectTypes.Provoke:
                return gameObject.AddComponent<BattleAbilityEffect_Provoke>();
            case EffectTypes.RaceShield:
                return gameObject.AddComponent<BattleAbilityEffect_RaceShield>();
            case EffectTypes.Rally:
                return gameObject.AddComponent<BattleAbilityEffect_Rally>();
            case EffectTypes.Rampage:
                return gameObject.AddComponent<BattleAbilityEffect_Rampage>();
            case EffectTypes.RandomDamage:
                return gameObject.AddComponent<BattleAbilityEffect_RandomDamage>();
            case EffectTypes.RandomHeal:
                return gameObject.AddComponent<BattleAbilityEffect_RandomHeal>();
            case EffectTypes.Reactivate:
                return null;
            case EffectTypes.Reanimate:
                return gameObject.AddComponent<BattleAbilityEffect_Reanimate>();
            case EffectTypes.Regeneration:
                return gameObject.AddComponent<BattleAbilityEffect_Regeneration>();
            case EffectTypes.RegrowHead:
                return gameObject.AddComponent<BattleAbilityEffect_RegrowHead>();
            case EffectTypes.Reincarnate:
                return gameObject.AddComponent<BattleAbilityEffect_Reincarnate>();
            case EffectTypes.Repulse:
                return gameObject.AddComponent<BattleAbilityEffect_Repulse>();
            case EffectTypes.Revive:
                return gameObject.AddComponent<BattleAbilityEffect_Revive>();
            case EffectTypes.RingDropped:
                return null;
            case EffectTypes.RingEquipped:
                return null;
            case EffectTypes.RingStolen:
                return null;
            case EffectTypes.Sacrifice:
                return gameObject.AddComponent<BattleAbilityEffect_Sacrifice>();
            case EffectTypes.Scavenge:
                return gameObject.AddComponent<BattleAbilityEffect_Scavenge>();
            case EffectTypes.Scorch:
                return null;
            case EffectTypes.Shatter:
                return gameObject.AddComponent<BattleAbilityEffect_Shatter>();
            case EffectTypes.Shield:
                return gameObject.AddComponent<BattleAbilityEffect_Shield>();
            case EffectTypes.ShootKill:
                return gameObject.AddComponent<BattleAbilityEffect_ShootKill>();
            case EffectTypes.Shrink:
                return gameObject.AddComponent<BattleAbilityEffect_Shrink>();
            case EffectTypes.Shroud:
                return gameObject.AddComponent<BattleAbilityEffect_Shroud>();
            case EffectTypes.Shunt:
                return gameObject.AddComponent<BattleAbilityEffect_Shunt>();
            case EffectTypes.SilverBullet:
                return gameObject.AddComponent<BattleAbilityEffect_SilverBullet>();
            case EffectTypes.Sleep:
                return gameObject.AddComponent<BattleAbilityEffect_Sleep>();
            case EffectTypes.Slow:
                return gameObject.AddComponent<BattleAbilityEffect_Slow>();
            case EffectTypes.SlowChance:
                return null;
            case EffectTypes.SpeedBoost:
                return gameObject.AddComponent<BattleAbilityEffect_SpeedBoost>();
            case EffectTypes.SpeedBoost_OnKill:
                return gameObject.AddComponent<BattleAbilityEffect_SpeedBoost_OnKill>();
            case EffectTypes.Splinter:
                return gameObject.AddComponent<BattleAbilityEffect_Splinter>();
            case EffectTypes.Stealth:
                return gameObject.AddComponent<BattleAbilityEffect_Stealth>();
            case EffectTypes.Stone:
                return gameObject.AddComponent<BattleAbilityEffect_Stone>();
            case EffectTypes.Stun:
                return gameObject.AddComponent<BattleAbilityEffect_Stun>();
            case EffectTypes.StunElseSlow:
                return gameObject.AddComponent<BattleAbilityEffect_StunElseSlow>();
            case EffectTypes.Subversion:
                return gameObject.AddComponent<BattleAbilityEffect_Subversion>();
            case EffectTypes.Summon_LesserVampire:
                return gameObject.AddComponent<BattleAbilityEffect_Summon_LesserVampire>();
            case EffectTypes.SummonBot:
                return gameObject.AddComponent<BattleAbilityEffect_SummonBot>();
            case EffectTypes.Sunbeam:
                return gameObject.AddComponent<BattleAbilityEffect_Sunbeam>();
            case EffectTypes.Thorns:
                return gameObject.AddComponent<BattleAbilityEffect_Thorns>();
            case EffectTypes.TimeWarp:
                return gameObject.AddComponent<BattleAbilityEffect_TimeWarp>();

            case EffectTypes.TimeWarp_OnKill:
                return gameObject.AddComponent<BattleAbilityEffect_TimeWarp_OnKill>();

            case EffectTypes.TimeWarp_Self:
                return gameObject.AddComponent<BattleAbilityEffect_TimeWarp_Self>();

            case EffectTypes.Toxic:
                return gameObject.AddComponent<BattleAbilityEffect_Toxic>();
            case EffectTypes.Transform_Cat:
                return null;
            case EffectTypes.Transform_Chicken:
                return gameObject.AddComponent<BattleAbilityEffect_Transform_Chicken>();
            case EffectTypes.Transform_ChickenOrDragon:
                return gameObject.AddComponent<BattleAbilityEffect_Transform_ChickenOrDragon>();
            case EffectTypes.Transform_Dragon:
                return gameObject.AddComponent<BattleAbilityEffect_Transform_Dragon>();
            case EffectTypes.Transform_Frog:
                return gameObject.AddComponent<BattleAbilityEffect_Transform_Frog>();
            case EffectTypes.Transform_GreaterVampire:
                return gameObject.AddComponent<BattleAbilityEffect_Transform_GreaterVampire>();
            case EffectTypes.Transform_LesserVampire:
                return gameObject.AddComponent<BattleAbilityEffect_Transform_LesserVampire>();

            case EffectTypes.Transform_Random:
                return gameObject.AddComponent<BattleAbilityEffect_Transform_Random>();

            case EffectTypes.Transform_Werewolf:
                return gameObject.AddComponent<BattleAbilityEffect_Transform_Werewolf>();

            case EffectTypes.Turtle:
                return gameObject.AddComponent<BattleAbilityEffect_Turtle>();
            case EffectTypes.Ultimate:
                return null;
            case EffectTypes.Unstoppable:
                return gameObject.AddComponent<BattleAbilityEffect_Unstoppable>();
            case EffectTypes.Vessel:
                return gameObject.AddComponent<BattleAbilityEffect_Vessel>();
            case EffectTypes.VoidRage:
                return gameObject.AddComponent<BattleAbilityEffect_VoidRage>();
            case EffectTypes.VoidTether:
                return gameObject.AddComponent<BattleAbilityEffect_VoidTether>();
            case EffectTypes.Weaken:
                return gameObject.AddComponent<BattleAbilityEffect_Weaken>();
            case EffectTypes.WeakenDmg:
                return gameObject.AddComponent<BattleAbilityEffect_WeakenDmg>();
            case EffectTypes.Injury:
                return gameObject.AddComponent<BattleAbilityEffect_Injury>();

            case EffectTypes.ComboIfTargetTakenDamage:
                return gameObject.AddComponent<BattleAbilityEffect_ComboIfTargetTakenDamage>();
            case EffectTypes.DamageIfFirstAttack:
                return gameObject.AddComponent<BattleAbilityEffect_DamageIfFirstAttack>();
            case EffectTypes.SpeedBoostOnKillTarget:
                return gameObject.AddComponent<BattleAbilityEffect_SpeedBoostOnKillTarget>();
            case EffectTypes.HealBasedOnDamage:
                return gameObject.AddComponent<BattleAbilityEffect_HealBasedOnDamage>();
            case EffectTypes.SpeedBoostOnDamageTaken:
                return gameObject.AddComponent<BattleAbilityEffect_SpeedBoostOnDamageTaken>();
            case EffectTypes.DamageBasedOnTargetHealth:
                return gameObject.AddComponent<BattleAbilityEffect_DamageBasedOnTargetHealth>();
            case EffectTypes.PassivePowerBoost:
                return gameObject.AddComponent<BattleAbilityEffect_PassivePowerBoost>();
            case EffectTypes.IfPoisonedThenExpose:
                return gameObject.AddComponent<BattleAbilityEffect_IfPoisonedThenExpose>();
            case EffectTypes.StunOnPoisonDamage:
                return gameObject.AddComponent<BattleAbilityEffect_StunOnPoisonDamage>();
            case EffectTypes.DamageIfSlowed:
                return gameObject.AddComponent<BattleAbilityEffect_DamageIfSlowed>();
            case EffectTypes.ChargeIfTargetInjured:
                return gameObject.AddComponent<BattleAbilityEffect_ChargeIfTargetInjured>();
            case EffectTypes.CleanseOverTime:
                return gameObject.AddComponent<BattleAbilityEffect_CleanseOverTime>();
            // An unlisted type logs an error naming the type and also returns null, so Init skips
            // it as well.
            default:
                Debug.LogError(string.Format("Unable to locate Component for (Battle Ability) EffectType [{0}]", type));
                return null;
        }
    }

}
