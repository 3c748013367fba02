/*
 * Multiplies damage by (Potency + 1) both when its target deals it and when its target receives
 * it, for as many rounds as it has stacks. Re-applications from the same source and ability merge
 * into one instance, keeping the larger stack count and the stronger potency. Its FX and shader
 * swap load on activation, battle start and character load, and are torn down in Remove.
 */
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using System;

public class StatusEffect_Ionize : StatusEffect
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

		LoadFX();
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

		if (fx != null)
		{
			UnityEngine.Object.Destroy(fx);
		}

		CharacterShaderSwap.Remove(TargetCharacter, ShaderSwapTypes.Ionize);
	}

	protected override string IconId()
	{
		return "iS50";
	}

	private void OnBattleStartIn()
	{
		if (!Data.HasActivated)
		{
			return;
		}

		LoadFX();
	}

	private void OnRoundEndIn(int AccountRefID)
	{
		if (TargetCharacter == null)
		{
			return;
		}

		// Stacks are only used up while a target is set; 2 stacks end the effect on the second
		// round end.
		Stacks--;

		if (Stacks > 0)
		{
			return;
		}

		TargetCharacter.RemoveEffect(this);
	}

	private void OnDamageAllocation(BattleAbilityEffect effect, CharacterManager target, string damageType, ref float damage)
	{
		// Damage with no source effect is left unscaled.
		if (effect == null)
		{
			return;
		}

		if (TargetCharacter == null)
		{
			return;
		}

		if (TargetCharacter == effect.SourceCharacter || TargetCharacter == target)
		{
			// For example, 40 damage at Potency 0.5 becomes 60. A hit the target both dealt and
			// received is still multiplied only once.
			damage = damage * (Potency + 1f);
		}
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

		// The duration becomes the larger of the two stack counts.
		Stacks = Math.Max(model.Stacks, Stacks);

		// A stronger incoming copy inherits the merged count through model.Stacks before this
		// instance removes itself, so the duration carries over. A weaker or equal copy falls
		// through and is cancelled.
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

	private void OnCharacterLoaded(CharacterManager character)
	{
		if (TargetCharacter == null)
		{
			return;
		}

		if (TargetCharacter != character)
		{
			return;
		}

		LoadFX();
	}

	private void LoadFX()
	{
		if (TargetCharacter == null)
		{
			return;
		}

		if (TargetCharacter.GetWorldObject() == null)
		{
			return;
		}

		if (fx != null)
		{
			return;
		}

		UnityEngine.Debug.Log("Setting character to be ionized");

		fx = BattleManager.LoadFX("Ionize", TargetCharacter.GetWorldObject(), "b_Spine_01");

		CharacterShaderSwap.Set(TargetCharacter, ShaderSwapTypes.Ionize);
	}
}
