using System;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

/// <summary>
/// Void Tether binds its bearer to the character that cast it: damage that character deals to the
/// bearer is raised by Potency as a fraction, for Stacks rounds or until either of them is
/// defeated.
/// </summary>
public class StatusEffect_VoidTether : StatusEffect
{
	public override void Init()
	{
		base.Init();

		BattleEvents.OnRoundEndIn += OnRoundEndIn;
		BattleEvents.OnDamageAllocation += OnDamageAllocation;
		BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
		BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnRoundEndIn -= OnRoundEndIn;
		BattleEvents.OnDamageAllocation -= OnDamageAllocation;
		BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
		BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
	}

	void OnRoundEndIn(int activeTeamId)
	{
		Stacks--;
		if (Stacks > 0) return;
		if (TargetCharacter == null) return;
		TargetCharacter.RemoveEffect(this);
	}

	void OnDamageAllocation(BattleAbilityEffect effect, CharacterManager target, string damageType, ref float value)
	{
		if (effect == null) return;
		if (TargetCharacter == null) return;
		if (TargetCharacter != target) return;
		if (SourceCharacter == null) return;
		if (SourceCharacter != effect.SourceCharacter) return;
		// With Potency 0.5, a hit of 40 from the tether's caster becomes 60.
		value += value * Data.Potency;
	}

	void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
	{
		if (model.Type != Data.Type) return;
		if (model.Target != Data.Target) return;

		// A tether from another caster replaces this one; the same caster only extends it.
		if (model.Source != Data.Source)
		{
			TargetCharacter.RemoveEffect(this);
			return;
		}

		Stacks = Math.Max(model.Stacks, Stacks);
		cancelApplication = true;
	}

	void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
	{
		if (TargetCharacter == null) return;
		if (TargetCharacter != character && SourceCharacter != character) return;
		TargetCharacter.RemoveEffect(this);
	}
}
