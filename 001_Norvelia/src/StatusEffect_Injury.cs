/*
 * Scales down healing received by its target by Potency for as many rounds as it has stacks. A
 * re-application of the same type on the same target is merged: the larger stack count and the
 * stronger potency win. The effect ends at zero stacks or when the target is defeated.
 */
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using System;

public class StatusEffect_Injury : StatusEffect
{
	public override void Init()
	{
		base.Init();

		BattleEvents.OnRoundEndIn += OnRoundEndIn;

		BattleEvents.OnHealAllocation += OnHealAllocation;

		BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;

		BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnRoundEndIn -= OnRoundEndIn;

		BattleEvents.OnHealAllocation -= OnHealAllocation;

		BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;

		BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
	}

	protected override string IconId()
	{
		return "iS2";
	}

	private void OnRoundEndIn(int activeTeamId)
	{
		Stacks--;

		if (Stacks > 0)
		{
			return;
		}

		if (TargetCharacter == null)
		{
			return;
		}

		TargetCharacter.RemoveEffect(this);
	}

	private void OnHealAllocation(BattleAbilityEffect effect, CharacterManager target, string healType, ref float value)
	{
		if (TargetCharacter == null)
		{
			return;
		}

		if (TargetCharacter != target)
		{
			return;
		}

		// The heal is cut by the fraction Data.Potency and clamped at zero. For example, 100 with
		// potency 0.25 becomes 75, and potency 1.5 gives 0 rather than -50.
		value = UnityEngine.Mathf.Max(0f, value - (value * Data.Potency));
	}

	private void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
	{
		if (model.Type != Data.Type)
		{
			return;
		}

		if (model.Target != Data.Target)
		{
			return;
		}

		Stacks = Math.Max(model.Stacks, Stacks);

		// A weaker or equal incoming injury is cancelled after lending its stacks. A stronger one
		// goes through, and this instance removes itself.
		if (model.Potency <= Potency)
		{
			cancelApplication = true;

			return;
		}

		TargetCharacter.RemoveEffect(this);
	}

	private void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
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
}
