using System;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

/// <summary>
/// Weaken cuts damage dealt by its bearer by Potency as a fraction, lasting Stacks rounds; a
/// stronger reapplication replaces it, a weaker one only extends it.
/// </summary>
public class StatusEffect_Weaken : StatusEffect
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

	/// <summary>
	/// Weaken shares its name (5090) with Injury, and so its icon.
	/// </summary>
	protected override string IconId()
	{
		return "iS2";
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
		if (TargetCharacter != effect.SourceCharacter) return;
		// With Potency 0.5, a hit of 40 becomes 20. The clamp keeps a Potency above 1 from
		// turning the hit into a heal.
		value = UnityEngine.Mathf.Max(0f, value - (value * Data.Potency));
	}

	void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
	{
		if (model.Type != Data.Type) return;
		if (model.Target != Data.Target) return;
		Stacks = Math.Max(model.Stacks, Stacks);

		if (model.Potency > Potency)
		{
			model.Stacks = Stacks;
			TargetCharacter.RemoveEffect(this);
		}
		else
		{
			cancelApplication = true;
		}
	}

	void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
	{
		if (TargetCharacter == null) return;
		if (TargetCharacter != character) return;
		TargetCharacter.RemoveEffect(this);
	}
}
