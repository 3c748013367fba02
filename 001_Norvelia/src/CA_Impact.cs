using UnityEngine;

/// <summary>
/// Replays a visual impact event for each sub-target using the ability cached from the matching
/// effect.
/// </summary>
public class CA_Impact : CA_BaseAction
{
    public int AbilityEffectId;
    BattleAbility battleAbility = null;

    public CA_Impact() : base()
    {
    }

    public override void OnLoad()
    {
        base.OnLoad();

        ActionType = CineModAction.Impact;
    
        BattleEvents.OnAbilityEffectActivated += OnAbilityEffectActivated;
    }

    public override void OnUnload()
    {
        base.OnUnload();

        BattleEvents.OnAbilityEffectActivated -= OnAbilityEffectActivated;
    }

    void OnAbilityEffectActivated(BattleAbilityEffect abilityEffect, CharacterManager target, ref bool value)
    {
        if (abilityEffect == null)
        {
            return;
        }

        if (abilityEffect.SourceAbility == null)
        {
            return;
        }

        // Trigger if our source was the attacker
        if (Source != abilityEffect.SourceAbility.SourceCharacter)
        {
            return;
        }

        // Is this the ability effect we should use?
        if (AbilityEffectId != abilityEffect.EffectId)
        {
            return;
        }

        // Cache our battle ability for use now
        battleAbility = abilityEffect.SourceAbility;
    }

    public override void OnActivate()
    {
        base.OnActivate();

        // Trigger these events as if the target had been hit to give the awaiting ImpactAction a chance
        //   to process and block the ability effect sequence.
        if (SubTargets != null && battleAbility != null)
        {
            foreach (CharacterManager target in SubTargets)
            {
                if (target == null)
                {
                    continue;
                }

                BattleEvents.VisualImpact(battleAbility, target);
            }
        }
    }
}
