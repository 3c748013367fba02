using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

/// <summary>
/// Executes with logic. Used for appending a combo that deals damage for each Catalyst stack on the source and stuns the targets once enough stacks are gathered.
/// </summary>
public class BattleAbilityEffect_ComboDamage : BattleAbilityEffect
{
    /// <summary>
    /// Targets gathered by ExecuteLogic during one cast; emptied at visual impact so the stun pass
    /// runs once per cast.
    /// </summary>
    private List<CharacterManager> targets = new List<CharacterManager>();

    /// <summary>
    /// Generates the effect from the ability reference and the raw data.
    /// </summary>
    public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
    {
        // Init the effect.
        base.Init(ability, abilityEffect);
        this.targets.Clear();

        // Add listeners.
        BattleEvents.OnVisualImpact += this.OnVisualImpact;
        // Catalyst is cleared at animation end, after impact, so the stack count read at impact
        // still sees every stack.
        BattleEvents.OnAbilityAnimationComplete += this.OnAbilityAnimationComplete;
    }

    /// <summary>
    /// Event that is triggered upon removal of the effect.
    /// </summary>
    public override void Remove()
    {
        base.Remove();
        this.targets.Clear();

        // Remove listeners
        BattleEvents.OnVisualImpact -= this.OnVisualImpact;
        BattleEvents.OnAbilityAnimationComplete -= this.OnAbilityAnimationComplete;
    }

    /// <summary>
    /// Executes the logic of the ability.
    /// </summary>
    /// <param name="target">The target of the effect.</param>
    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);
        // A target hit twice by the same cast is damaged only once.
        if (this.targets.Contains(target))
            return;

		this.targets.Add(target);

		// Get the amount of Catalyst stacks on the Source.
		int catalystStacks = 0;
		// Stacks are summed across every Catalyst effect, so two effects of 2 and 3 stacks count
		// as 5.
		foreach (StatusEffect effect in this.SourceCharacter.ActiveEffects)
		{
			if (effect.Data.Type == EffectTypes.CATALYST)
				catalystStacks += effect.Stacks;
		}

		// Apply damage scaled by the current stack of Catalyst effects.
		if (catalystStacks > 0)
		{
			// Damage is Potency times total stacks; with Potency 10 and 4 stacks this deals 40. No
			// stacks means no damage.
			target.ApplyDamage(this, this.Potency * catalystStacks, QueuedTextTriggers.OnVisualImpact);
		}

		this.happened = true;
    }

	/// <summary>
	/// Event that is triggered upon the moment of impact of on ability.
	/// </summary>
	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		if (this.SourceAbility == null)
			return;

		if (this.SourceAbility != ability)
			return;

		if (this.SourceCharacter == null)
			return;

		if (this.targets.Count == 0)
			return;

		// Get the amount of Catalyst stacks on the Source.
		int num = 0;
		foreach (StatusEffect effect in this.SourceCharacter.ActiveEffects)
		{
			if (effect.Data.Type == EffectTypes.CATALYST)
				num += effect.Stacks;
		}

        if (num > 0)
        {
            foreach (CharacterManager t in this.targets)
            {
                if (t == null)
                    continue;

                // Stun needs at least 5 stacks and a positive BaseValue; 4 stacks never stuns.
                if (num >= 5 && this.BaseValue > 0)
                {
                    t.ApplyEffect(this, EffectTypes.Stun, 5095, 2, 0f, true, true);
                }
            }
        }

        // Cleared even when no stun applied, so the next cast starts with an empty list.
        this.targets.Clear();
	}

    private void OnAbilityAnimationComplete (BattleAbility ability)
    {
        if (this.SourceAbility == null)
            return;

        if (this.SourceAbility != ability)
            return;

        if (!this.happened)
            return;

        // Reset before the null check so a missing source still ends this cast's pending state.
        this.happened = false;
        if (this.SourceCharacter == null)
            return;

        // Remove all Catalyst for UI purposes.
        this.SourceCharacter.RemoveAllEffectsByType(EffectTypes.CATALYST, null);
    }
}
