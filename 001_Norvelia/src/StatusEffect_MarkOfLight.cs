/*
 * Heals its target for a share of the damage the target deals, for as many rounds as it has
 * stacks. It listens to applied rather than allocated damage, so the heal uses the amount reported
 * as applied. Re-applications from the same source and ability merge, keeping the larger stack
 * count and the stronger potency.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using System;

public class StatusEffect_MarkOfLight : StatusEffect
{
	public override void Init()
	{
		base.Init();

		BattleEvents.OnRoundEndIn += OnRoundEndIn;

		BattleEvents.OnDamageApplied += OnDamageApplied;

		BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;

		BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnRoundEndIn -= OnRoundEndIn;

		BattleEvents.OnDamageApplied -= OnDamageApplied;

		BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;

		BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
	}

	protected override string IconId()
	{
		return "iS16";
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

	private void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float amount)
	{
		if (effect == null)
		{
			return;
		}

		// Damage from reaction abilities does not trigger the heal; effects with no source ability
		// still do.
		if (effect.SourceAbility != null && effect.SourceAbility.Type == AbilityTypes.Reaction)
		{
			return;
		}

		if (TargetCharacter == null)
		{
			return;
		}

		if (TargetCharacter != effect.SourceCharacter)
		{
			return;
		}

		// The heal is Potency times the damage dealt, so 80 damage at Potency 0.2 heals 16. It is
		// passed with the OnAbilityComplete text trigger instead of Immediate.
		TargetCharacter.ApplyHeal(null, Potency * amount, QueuedTextTriggers.OnAbilityComplete, false, "markoflight");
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

		if (model.Source != Data.Source)
		{
			return;
		}

		if (model.SourceAbility != Data.SourceAbility)
		{
			return;
		}

		Stacks = Math.Max(model.Stacks, Stacks);

		// The stronger copy takes over the merged stack count; otherwise the incoming copy is
		// cancelled.
		if (model.Potency > Potency)
		{
			model.Stacks = Stacks;
			TargetCharacter.RemoveEffect(this);

			return;
		}

		cancelApplication = true;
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
