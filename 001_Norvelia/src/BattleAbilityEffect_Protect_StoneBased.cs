/*
 * Scales damage taken by its source character down by the team's horde counter, and keeps a
 * ProtectHordeCounter status effect on that character carrying the current counter. The status is
 * reapplied whenever a character of this TeamId loads or is defeated, and whenever any remote
 * horde character is defeated; Remove drops all four subscriptions made in Init.
 */
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;

public class BattleAbilityEffect_Protect_StoneBased : BattleAbilityEffect
{
    public BattleAbilityEffect_Protect_StoneBased() { }

    public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);
        BattleEvents.OnCharacterLoaded += OnCharacterLoaded;
        BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
        BattleEvents.OnRemoteHordeCharacterDefeated += OnRemoteHordeCharacterDefeated;
        BattleEvents.OnDamageAllocation += OnDamageAllocation;
    }

    public override void Remove()
    {
        base.Remove();
        BattleEvents.OnCharacterLoaded -= OnCharacterLoaded;
        BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
        BattleEvents.OnRemoteHordeCharacterDefeated -= OnRemoteHordeCharacterDefeated;
        BattleEvents.OnDamageAllocation -= OnDamageAllocation;
    }

    /// <summary>
    /// Guards every link of SourceAbility.CachedAccount.Team so the refresh is skipped until the
    /// account and team exist, then passes the team's current HordeCounter and Multiplier to the
    /// status effect.
    /// </summary>
    private void ReapplyStatusEffect()
    {
        if (SourceAbility == null)
            return;

        if (SourceCharacter == null)
            return;

        if (SourceAbility.CachedAccount == null)
            return;

        if (SourceAbility.CachedAccount.Team == null)
            return;

        SourceCharacter.ApplyEffect(this, EffectTypes.ProtectHordeCounter, 5125, SourceAbility.CachedAccount.Team.HordeCounter, Multiplier);
    }

    private void OnCharacterLoaded(CharacterManager source)
    {
        if (source == null)
            return;
        if (source.TeamId != TeamId)
            return;

        ReapplyStatusEffect();
    }

    private void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
    {
        if (character == null)
            return;
        if (character.TeamId != TeamId)
            return;

        ReapplyStatusEffect();
    }

    /// <summary>
    /// Has no team filter, so every remote horde defeat triggers a refresh.
    /// </summary>
    private void OnRemoteHordeCharacterDefeated(TorlaNex.MightAndMayhem.Client.Models.BattleSystem.HordeCharacterDefeatedModel character)
    {
        ReapplyStatusEffect();
    }

    private void OnDamageAllocation(BattleAbilityEffect effect, CharacterManager target, string damageType, ref float value)
    {
        if (SourceCharacter == null)
            return;

        if (SourceCharacter != target)
            return;

        if (SourceCharacter.HasStatusEffect(EffectTypes.NoProtect))
            return;

        // Here the counter is read from the current battle's account for TeamId, not from
        // SourceAbility.CachedAccount as in ReapplyStatusEffect.
        BattleAccountModel account = BattleSystem.CurrentBattle.BattleData.GetAccountModel(TeamId);
        if (account == null)
            return;

        Debug.Log(string.Format("Protect (Horde) OnDamageAllocation: Original Amount [{0}] Base Value [{1}] Multiplier [{2}] Horde Counter [{3}]", value, BaseValue, Multiplier, account.Team.HordeCounter));

        // Each horde counter point removes Multiplier of BaseValue, clamped at zero: BaseValue 1,
        // Multiplier 0.1 and counter 3 turn 100 damage into 100 × 0.7 = 70; a counter of 10 or
        // more zeroes it.
        value = (value) * Mathf.Max(0, BaseValue - (BaseValue * (Multiplier * account.Team.HordeCounter)));
    }
}
