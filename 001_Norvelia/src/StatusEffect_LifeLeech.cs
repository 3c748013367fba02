/*
 * At each round end, drains Potency health from its target and heals its source by the same
 * amount. This continues until the stacks run out, the target is defeated, or the source is
 * missing or dead. Re-applications from the same source and ability merge into one instance, with
 * the larger stack count and the stronger potency winning.
 */
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using System;

public class StatusEffect_LifeLeech : StatusEffect
{
	public override void Init()
	{
		base.Init();

		BattleEvents.OnRoundEndIn += OnRoundEndIn;

		BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;

		BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnRoundEndIn -= OnRoundEndIn;

		BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;

		BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
	}

	protected override string IconId()
	{
		return "iS45";
	}

	private void OnRoundEndIn(int AccountRefID)
	{
		if (TargetCharacter == null)
		{
			return;
		}

		// This runs before the drain, so a missing or dead source never receives healing and the
		// leech ends at once.
		if (SourceCharacter == null || SourceCharacter.CachedCharacter.IsDead)
		{
			TargetCharacter.RemoveEffect(this);

			return;
		}

		// Potency is a flat amount here, not a fraction: potency 10 deals 10 to the target and
		// heals the source 10 each round.
		TargetCharacter.ApplyDamage(null, Potency, QueuedTextTriggers.Immediate, true, "lifeleech");

		SourceCharacter.ApplyHeal(null, Potency, QueuedTextTriggers.Immediate, true, "lifeleech");

		Stacks--;

		if (Stacks > 0)
		{
			return;
		}

		TargetCharacter.RemoveEffect(this);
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
