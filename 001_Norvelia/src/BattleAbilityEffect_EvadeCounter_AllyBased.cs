/*
 * Gives its character a chance to evade enemy single-target attacks, and answers a successful
 * evade with damage to the other team. OnAbilityActivated rolls the evade, sets the inherited
 * happened flag and marks the attack's effects as ignored. OnVisualImpact then shows the evade
 * text, prefab and animation. OnAbilityAnimationComplete clears happened and deals Potency damage
 * to every character not on this effect's team. The evade chance and a status effect both depend
 * on a count of connected remote accounts, which is recounted when the character loads or a remote
 * player enters or leaves.
 */
using UnityEngine;

public class BattleAbilityEffect_EvadeCounter_AllyBased : BattleAbilityEffect
{
    /// <summary>
    /// Set when another handler had already marked the attack's effects as ignored, so the next
    /// visual impact skips the evade text and visuals; it is reset after that impact.
    /// </summary>
    private bool ignoreFloatingText;
    
    public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);
        ignoreFloatingText = false;
        // Each subscription has a matching unsubscribe in Remove; a handler left attached would
        // keep reacting after the effect is gone.
        BattleEvents.OnCharacterLoaded += OnCharacterLoaded;
        BattleEvents.OnRemotePlayerEnteredBattle += OnRemotePlayerEnteredBattle;
        BattleEvents.OnRemotePlayerLeftBattle += OnRemotePlayerLeftBattle;
        BattleEvents.OnVisualImpact += OnVisualImpact;
        BattleEvents.OnAbilityActivated += OnAbilityActivated;
        BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
    }

    public override void Remove()
    {
        base.Remove();
        ignoreFloatingText = false;
        BattleEvents.OnCharacterLoaded -= OnCharacterLoaded;
        BattleEvents.OnRemotePlayerEnteredBattle -= OnRemotePlayerEnteredBattle;
        BattleEvents.OnRemotePlayerLeftBattle -= OnRemotePlayerLeftBattle;
        BattleEvents.OnVisualImpact -= OnVisualImpact;
        BattleEvents.OnAbilityActivated -= OnAbilityActivated;
        BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
    }
    /// <summary>
    /// Counts connected remote accounts whose AllyId differs from the source character's, then
    /// reapplies the status effect with that count; without a source character nothing happens.
    /// </summary>
    private void ReapplyStatusEffect()
    {
        if (SourceCharacter == null) { return; }

        var allyCount = 0;

        // With no remote account table the count stays 0, and the status effect is still applied
        // with that zero count.
        if (BattleManager.RemoteAccountData != null)
        {
            foreach (var data in BattleManager.RemoteAccountData.Values)
            {
                if (!data.IsConnected) { continue; }

                if (data.AccountData.AllyId == SourceCharacter.CachedAccount.AllyId) { continue; }
                    
                allyCount++;
            }
        }
        Debug.Log("Applying Bat Swarm Status Effect");
        SourceCharacter.ApplyEffect(this, TorlaNex.MightAndMayhem.Client.Models.EffectTypes.IncreaseEffectChanceAgainst2, StringIds.AllyInBattle, allyCount, BaseValue, false, false, true);
    }

    private void OnCharacterLoaded(CharacterManager source)
    {
        if (SourceCharacter != source) { return; }

        ReapplyStatusEffect();
    }

    /// <summary>
    /// Entering and leaving both change the connected set, so both trigger a recount.
    /// </summary>
    private void OnRemotePlayerEnteredBattle(TorlaNex.MightAndMayhem.Client.Models.BattleSystem.RemoteAccountStatusModel data)
    {
        ReapplyStatusEffect();
    }

    private void OnRemotePlayerLeftBattle(TorlaNex.MightAndMayhem.Client.Models.BattleSystem.RemoteAccountStatusModel data)
    {
        ReapplyStatusEffect();
    }
    
    private void OnVisualImpact(BattleAbility ability, CharacterManager target)
    {
        if (SourceCharacter == null) { return; }
        if (target != SourceCharacter) { return; }
        // Only a successful roll in OnAbilityActivated sets happened, so impacts on this character
        // that were not evaded show nothing.
        if (!happened) { return; }
        
        if (!ignoreFloatingText)
        {
            BattleHUD.ShowFloatingText(SourceCharacter, Localization.GetString(StringIds.Evade), QueuedTextTriggers.Immediate);
            
            var evadeFxPrefab = (GameObject) Resources.Load(string.Format("Cinematic/Prefabs/EvadeFX"));
            if (evadeFxPrefab != null)
            {
                Object.Instantiate(
                    evadeFxPrefab,
                    SourceCharacter.GetWorldObject().transform.position,
                    evadeFxPrefab.transform.rotation);
            }      
            
            
            var worldObj = SourceCharacter.GetWorldObject();
            if (worldObj != null)
            {
                var animator = worldObj.GetComponent<Animator>();
                // The trigger is skipped when the animator is stopped or nearly stopped, with a
                // speed at or below 0.01.
                if (animator != null && animator.speed > 0.01f)
                {
                    animator.SetTrigger("Evade");
                }
            }
        }
        // Cleared whether or not the visuals ran, so a skipped display affects only one impact.
        ignoreFloatingText = false;
    }
    
    /// <summary>
    /// Each early return leaves the attack untouched: a missing ability or character, another
    /// target, a same-team ability, a battle boost, a multi-target or assist ability, an
    /// untargetable defender, or an attacker with an IgnoreEvadability ability who is not itself
    /// untargetable.
    /// </summary>
    private void OnAbilityActivated(BattleAbility ability, CharacterManager target, ref bool ignoreEffects)
    {
        if (ability == null) { return; }
        if (SourceCharacter == null) { return; }
        if (SourceCharacter != target) { return; }
        if (SourceCharacter.TeamId == ability.TeamId) { return; }
        if (ability.IsBattleBoost) { return; }
        if (!ability.IsSingleTarget) { return; }
        if (ability.Type == TorlaNex.MightAndMayhem.Client.Models.AbilityTypes.Assist) { return; }
        if (SourceCharacter.HasStatusEffect(TorlaNex.MightAndMayhem.Client.Models.EffectTypes.CharacterIsUntargetable, 0)) { return; }
        if (ability.SourceCharacter != null && ability.SourceCharacter.HasAbilityWithEffect(TorlaNex.MightAndMayhem.Client.Models.EffectTypes.IgnoreEvadability) &&
            !ability.SourceCharacter.HasStatusEffect(TorlaNex.MightAndMayhem.Client.Models.EffectTypes.CharacterIsUntargetable, 0))
        {
            return;
        }
        
        var allyCount = 0f;
        if (BattleManager.RemoteAccountData != null)
        {
            foreach (var data in BattleManager.RemoteAccountData.Values)
            {
                if (!data.IsConnected) { continue; }
                if (data.AccountData.AllyId == SourceCharacter.CachedAccount.AllyId) { continue; }

                allyCount++;
            }
        }
        var randVal = BattleManager.Instance.GetRandomFloat();
        // Each counted account lowers the chance by BaseValue: GetChance 0.5, BaseValue 0.1 and
        // two counted accounts give 0.3, so a roll of 0.25 evades and 0.4 does not. A roll equal
        // to the chance still evades.
        var chance = GetChance(target) - BaseValue * allyCount;

        if (randVal > chance) { return; }
        happened = true;

        Debug.Log(string.Format("Ability [{0}] was Evaded by [{1}] Guid [{2}]!",
            Localization.GetString(ability.AbilityData.NameId),
            target.CachedCharacter.GetName(),
            target.BattleCharacterGuid.ToString()));

        // If another handler already set ignoreEffects, the evade is not announced again and only
        // the visuals are suppressed; otherwise this handler cancels the effects and raises
        // AbilityEvaded.
        if (ignoreEffects)
        {
            ignoreFloatingText = true;
        }
        else
        {
            ignoreEffects = true;
            BattleEvents.AbilityEvaded(ability, target);
        }
    }    
    
    /// <summary>
    /// Runs at the end of any ability's animation but acts only after an evade; happened is cleared
    /// first, so the counterattack fires once per evade.
    /// </summary>
    private void OnAbilityAnimationComplete(BattleAbility ability)
    {
        if (!happened) { return; }
        happened = false;
        
        if (BattleManager.Instance == null) { return; }
        
        foreach (var e in BattleManager.Instance.CharacterManagers)
        {
            if (e == null) { continue; }
            if (e.TeamId == TeamId) { continue; }
            
            e.ApplyDamage(this, Potency, QueuedTextTriggers.Immediate, false, string.Empty);
        }
    }
}
