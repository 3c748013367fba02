/*
 * Gives its bearer a damage bonus and a shader while it lasts, through battle events it subscribes
 * to in Init and drops in Remove. Each round end counts Stacks down, and the effect is removed at
 * zero or when the bearer is defeated. A second Void Rage on the same target merges with this one:
 * the higher potency stays, with the larger stack count. The shader is reapplied at battle start
 * and when the bearer loads.
 */
using System;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

/// <summary>
/// Void Rage raises damage dealt by its bearer by Potency as a fraction, for Stacks rounds, and
/// shows the bearer with the void rage shader.
/// </summary>
public class StatusEffect_VoidRage : StatusEffect
{
	public override void Init()
	{
		base.Init();

		BattleEvents.OnBattleStartIn += OnBattleStartIn;
		BattleEvents.OnRoundEndIn += OnRoundEndIn;
		BattleEvents.OnDamageAllocation += OnDamageAllocation;
		BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
		BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
		BattleEvents.OnCharacterLoaded += OnCharacterLoaded;
	}

	public override void Activate()
	{
		base.Activate();

		SetShader();
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnBattleStartIn -= OnBattleStartIn;
		BattleEvents.OnRoundEndIn -= OnRoundEndIn;
		BattleEvents.OnDamageAllocation -= OnDamageAllocation;
		BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
		BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
		BattleEvents.OnCharacterLoaded -= OnCharacterLoaded;

		CharacterShaderSwap.Remove(TargetCharacter, ShaderSwapTypes.VoidRage);
	}

	private void OnBattleStartIn()
	{
		if (!Data.HasActivated) return;
		SetShader();
	}

	private void OnRoundEndIn(int activeTeamId)
	{
		if (TargetCharacter == null) return;
		// Example: with Stacks 2 the effect survives the first round end and is removed at the
		// second, when Stacks reaches 0.
		Stacks--;
		if (Stacks > 0) return;
		TargetCharacter.RemoveEffect(this);
	}

	private void OnDamageAllocation(BattleAbilityEffect effect, CharacterManager target, string damageType, ref float damage)
	{
		if (effect == null) return;
		if (TargetCharacter == null) return;
		if (TargetCharacter != effect.SourceCharacter) return;
		// With Potency 0.5, a hit of 100 becomes 150.
		damage = damage * (Potency + 1f);
	}

	private void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
	{
		if (model.Type != Data.Type) return;
		if (model.Target != Data.Target) return;
		// Example: this one has Potency 0.5 and 2 stacks, and a new one arrives with 0.3 and 3
		// stacks. This one keeps 3 stacks and the new one is cancelled. An equal potency is
		// cancelled too.
		Stacks = Math.Max(model.Stacks, Stacks);

		if (model.Potency > Potency)
		{
			// A stronger new effect replaces this one and inherits the larger stack count.
			model.Stacks = Stacks;
			TargetCharacter.RemoveEffect(this);
			return;
		}

		cancelApplication = true;
	}

	private void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
	{
		if (TargetCharacter == null) return;
		if (TargetCharacter != character) return;
		TargetCharacter.RemoveEffect(this);
	}

	private void OnCharacterLoaded(CharacterManager character)
	{
		if (TargetCharacter == null) return;
		if (TargetCharacter != character) return;
		SetShader();
	}

	private void SetShader()
	{
		if (TargetCharacter == null) return;
		// With no world object nothing is set; OnCharacterLoaded sets the shader once the bearer
		// loads.
		if (TargetCharacter.GetWorldObject() == null) return;
		CharacterShaderSwap.Set(TargetCharacter, ShaderSwapTypes.VoidRage);
	}
}
