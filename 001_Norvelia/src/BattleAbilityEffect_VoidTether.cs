/*
 * Gathers each distinct target the ability's logic runs on. At the first visual impact of its own
 * source ability, it applies a VoidTether effect to all of them at once and empties the list.
 */
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

/// <summary>
/// Tethers the targets to this ability's source when the visual impact lands.
/// </summary>
public class BattleAbilityEffect_VoidTether : BattleAbilityEffect
{
	private List<CharacterManager> targets = new List<CharacterManager>();

	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		BattleEvents.OnVisualImpact += OnVisualImpact;
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnVisualImpact -= OnVisualImpact;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		if (targets.Contains(target))
		{
			return;
		}

		targets.Add(target);
	}

	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		if (SourceAbility == null)
		{
			return;
		}

		// Impacts raised for any other ability are ignored, because the event is shared by every
		// listener in the battle.
		if (SourceAbility != ability)
		{
			return;
		}

		if (targets.Count == 0)
		{
			return;
		}

		for (int i = 0; i < targets.Count; i++)
		{
			if (targets[i] == null)
			{
				continue;
			}

			targets[i].ApplyEffect(this, EffectTypes.VoidTether, StringIds.VoidTether, (int)BaseValue, Multiplier, true, true, true, string.Empty, string.Empty);
		}

		// Because the list is cleared, later impacts of the same cast find it empty and return, so
		// each gathered target is tethered once.
		targets.Clear();
	}
}
