/*
 * When the source character is defeated, damages the queued targets using the source's power.
 * OnCharacterDefeated acts for the source only, outside a forfeit and while happened is unset; it
 * sets happened and calls Activate. ExecuteLogic queues each distinct target other than the
 * source. Every visual impact, from any ability, calls ApplyEffect. When targets are queued, it
 * shakes the camera, shows text over the source and damages each one, then clears the queue.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;
using System.Collections.Generic;

public class BattleAbilityEffect_Discharge : BattleAbilityEffect
{
    /// <summary>
    /// Targets waiting for the next visual impact. Each ApplyEffect call empties it, whether or not
    /// any damage was dealt.
    /// </summary>
    private List<CharacterManager> targets = new List<CharacterManager>();

    public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);
        this.targets.Clear();
        BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
        BattleEvents.OnVisualImpact += OnVisualImpact;
        BattleEvents.OnTurnEndOut += OnTurnEndOut;
        BattleEvents.OnRoundEndOut += OnRoundEndOut;
    }

    public override void Remove()
    {
        base.Remove();
        this.targets.Clear();
        BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
        BattleEvents.OnVisualImpact -= OnVisualImpact;
        BattleEvents.OnTurnEndOut -= OnTurnEndOut;
        BattleEvents.OnRoundEndOut -= OnRoundEndOut;
    }

    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);

        if (targets.Contains(target) == true)
        {
            return;
        }

        if (SourceCharacter == null)
        {
            return;
        }

        // The source is not queued, so its own discharge does not hit it.
        if (SourceCharacter == target)
        {
            return;
        }

        // register the target
        targets.Add(target);
    }

    private void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
    {
        if (SourceCharacter == null)
        {
            return;
        }

        if (SourceCharacter != character)
        {
            return;
        }

        if (BattleManager.Instance.PlayerForfeited == true)
        {
            return;
        }

        if (happened == true)
        {
            return;
        }

        // Set before Activate, so a repeated defeat notice for the same source does not activate
        // again while the flag stays set.
        happened = true;

        Activate(null, true, false);
    }

    private void OnVisualImpact(BattleAbility ability, CharacterManager target)
    {
        // The ability is not checked here, so any visual impact flushes the queue.
        ApplyEffect();
    }

    private void OnTurnEndOut()
    {

    }

    private void OnRoundEndOut(int accountId)
    {
        
    }

    private void ApplyEffect()
    {
        if (targets.Count > 0)
        {
            BattleCamera.ShakeCamera(2f, 0.35f);
            if (SourceCharacter != null)
            {
                BattleHUD.ShowFloatingText(SourceCharacter, Localization.GetString(4824), QueuedTextTriggers.Immediate);
            }

            foreach (CharacterManager characterToDamage in targets)
            {
                if (characterToDamage == null || SourceCharacter == null)
                {
                    continue;
                }

                // Damage uses the source's CurrentPower at impact time. Example: power 400 with
                // Multiplier 0.5 deals 200 to each queued target.
                characterToDamage.ApplyDamage(this, SourceCharacter.CachedCharacter.CurrentPower * Multiplier, QueuedTextTriggers.Immediate, false, "discharge_icon");
            }
        }

        targets.Clear();
    }
}
