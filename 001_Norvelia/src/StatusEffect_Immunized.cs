/*
 * Shields its target from negative effects. On activation it strips every negative, dispellable
 * effect already on the target. While subscribed, it cancels any new negative effect aimed at that
 * target. It loses one stack per round end and ends at zero stacks, at battle end, or on the
 * target's defeat. LoadFX attaches the visual and shader swap once the world object exists.
 */
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using System;
using System.Linq;

public class StatusEffect_Immunized : StatusEffect
{
	/// <summary>
	/// Every subscription made here must be mirrored in Remove, or the handlers keep firing after
	/// the effect is gone.
	/// </summary>
	public override void Init()
	{
		base.Init();

		BattleEvents.OnBattleStartIn += OnBattleStartIn;

		BattleEvents.OnBattleEndIn += OnBattleEndIn;

		BattleEvents.OnRoundEndIn += OnRoundEndIn;

		BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;

		BattleEvents.OnCharacterDefeated += OnCharacterDefeated;

		BattleEvents.OnCharacterLoaded += OnCharacterLoaded;
	}

	public override void Activate()
	{
		base.Activate();

		LoadFX();

		if (TargetCharacter == null)
		{
			return;
		}

		BattleManager.LoadFX("Immunize_Begin", TargetCharacter.GetWorldObject(), "b_Origin");

		// ToList takes a snapshot because RemoveEffect changes ActiveEffects during the loop.
		foreach (var effect in TargetCharacter.ActiveEffects.ToList())
		{
			if (!effect.Data.IsNegative)
			{
				continue;
			}

			if (!effect.Data.IsDispellable)
			{
				continue;
			}

			TargetCharacter.RemoveEffect(effect);
		}
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnBattleStartIn -= OnBattleStartIn;

		BattleEvents.OnBattleEndIn -= OnBattleEndIn;

		BattleEvents.OnRoundEndIn -= OnRoundEndIn;

		BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;

		BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;

		BattleEvents.OnCharacterLoaded -= OnCharacterLoaded;

		if (fx != null)
		{
			UnityEngine.Object.Destroy(fx);
		}

		CharacterShaderSwap.Remove(TargetCharacter, ShaderSwapTypes.Immunized);
	}

	protected override string IconId()
	{
		return "iS40";
	}

	private void OnBattleStartIn()
	{
		if (!Data.HasActivated)
		{
			return;
		}

		LoadFX();
	}

	private void OnBattleEndIn()
	{
		Remove();
	}

	private void OnRoundEndIn(int activeTeamId)
	{
		// The count drops on every round end whatever activeTeamId is, so 3 stacks last until the
		// third round end.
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

	private void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
	{
		if (model.Target != Data.Target)
		{
			return;
		}

		if (!model.IsNegative)
		{
			return;
		}

		// Any negative effect on this target is cancelled, even one of another type. A same-type
		// arrival only merges its duration: 1 current stack and 3 incoming leaves 3.
		cancelApplication = true;

		if (model.Type != Data.Type)
		{
			return;
		}

		Stacks = Math.Max(model.Stacks, Stacks);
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

		// This check stops repeated calls from spawning duplicate visuals.
		if (fx != null)
		{
			return;
		}

		fx = BattleManager.LoadFX("Immunize", TargetCharacter.GetWorldObject(), "b_Spine_01");

		CharacterShaderSwap.Set(TargetCharacter, ShaderSwapTypes.Immunized);
	}
}
