/*
 * Marks a target for death when its stack count runs out at a round end. If the target is still
 * alive then, it takes damage equal to its current health and a floating text is shown, after
 * which the effect removes itself. The damage is attributed to the first SheOnlyDamage or
 * SheAndEmDamage effect found on the source character's active abilities, or to no effect if none
 * is found. A ground visual at the target's starting position is requested on battle start, visual
 * impact, animation complete and turn end, and Remove destroys it.
 */
using System.Collections.Generic;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.MightAndMayhem.Client.Models;
using System;

public class StatusEffect_Doom : StatusEffect
{
    public StatusEffect_Doom() : base()
    {
    }

    public override void Init()
    {
        base.Init();

        BattleEvents.OnBattleStartIn += OnBattleStartIn;
        BattleEvents.OnRoundEndIn += OnRoundEndIn;
        BattleEvents.OnVisualImpact += OnVisualImpact;
        BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
        BattleEvents.OnTurnEndIn += OnTurnEndIn;
        BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
        BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
    }

    public override void Remove()
    {
        base.Remove();

        BattleEvents.OnBattleStartIn -= OnBattleStartIn;
        BattleEvents.OnRoundEndIn -= OnRoundEndIn;
        BattleEvents.OnVisualImpact -= OnVisualImpact;
        BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
        BattleEvents.OnTurnEndIn -= OnTurnEndIn;
        BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
        BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;

        if (fx != null)
        {
            UnityEngine.Object.Destroy(fx);
        }
    }

    protected override string IconId()
    {
        return "iS21";
    }

    void OnBattleStartIn()
    {
        if (!Data.HasActivated)
        {
            return;
        }

        LoadFX();
    }

    void OnRoundEndIn(int activeTeamId)
    {
        // Example: with 3 stacks the blow lands at the third round end; if the target is already
        // dead by then, the effect is simply removed.
        Stacks--;

        if (Stacks > 0)
        {
            return;
        }

        if (TargetCharacter == null)
        {
            return;
        }

        if (!TargetCharacter.CachedCharacter.IsDead)
        {
            BattleAbilityEffect killingBlow = null;

            //Search through the source character's ability effects for a SheOnly or a SheAndEm
            if (SourceCharacter != null)
            {
                foreach (BattleAbility ability in SourceCharacter.ActiveAbilities)
                {
                    foreach (BattleAbilityEffect effect in ability.BattleAbilityEffects)
                    {
                        if (effect.EffectType == EffectTypes.SheOnlyDamage)
                        {
                            killingBlow = effect;
                            // Each break leaves the inner loop at the first match, and the outer
                            // check then stops the search, so the earliest ability in
                            // ActiveAbilities order wins.
                            break;
                        }
                        else if (effect.EffectType == EffectTypes.SheAndEmDamage)
                        {
                            killingBlow = effect;
                            break;
                        }
                    }

                    if (killingBlow != null)
                    {
                        break;
                    }
                }
            }

            // killingBlow may still be null here, either when SourceCharacter is null or when no
            // matching effect was found.
            TargetCharacter.ApplyDamage(killingBlow, TargetCharacter.CachedCharacter.CurrentHealth, QueuedTextTriggers.Immediate);
            BattleHUD.ShowFloatingText(TargetCharacter, Localization.GetString(4827), QueuedTextTriggers.Immediate);
        }

        if (TargetCharacter == null)
        {
            return;
        }

        TargetCharacter.RemoveEffect(this);
    }

    void OnVisualImpact(BattleAbility ability, CharacterManager target)
    {
        if (SourceCharacter == null)
        {
            return;
        }

        LoadFX();
    }

    void OnAbilityAnimationComplete(BattleAbility ability)
    {
        LoadFX();
    }

    void OnTurnEndIn()
    {
        LoadFX();
    }

    void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
    {
        if (model.Type != Data.Type)
        {
            return;
        }


        if (model.Target != Data.Target)
        {
            return;
        }

        // A new copy with more stacks than this one has left is refused; one with equal or fewer
        // is let through and this copy removes itself. With 2 stacks left, a copy with 3 is
        // refused and a copy with 2 replaces this one.
        if (model.Stacks > Stacks)
        {
            cancelApplication = true;
            return;
        }

        if (TargetCharacter == null)
        {
            return;
        }

        TargetCharacter.RemoveEffect(this);
    }

    void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
    {
        if (TargetCharacter == null)
        {
            return;
        }

        if (TargetCharacter != character)
        {
            return;
        }

        TargetCharacter.RemoveEffect(this);
    }

    /// <summary>
    /// Returns early while fx exists, so the several event hooks create the visual only while it is
    /// missing.
    /// </summary>
    void LoadFX()
    {
        if (fx != null)
        {
            return;
        }

        if (TargetCharacter == null)
        {
            return;
        }

        if (TargetCharacter.GetWorldObject() == null)
        {
            return;
        }

        // A null or empty FXOverride falls back to the default name, and the visual is placed 0.1
        // units above the target's StartingPosition.
        fx = BattleManager.LoadFX(Data.FXOverride != null && Data.FXOverride.Length > 0 ? Data.FXOverride : "Doom", null, String.Empty, TargetCharacter.StartingPosition + Vector3.up * 0.1f, String.Empty);
    }
}
