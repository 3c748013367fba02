using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manage the state of the BattleAbilityEffect_Scavenge data object
/// </summary>
public class BattleAbilityEffect_Scavenge : BattleAbilityEffect
{
	/// <summary>
	/// stores the new effects
	/// </summary>
	List<BattleStatusEffectModel> newEffects = new List<BattleStatusEffectModel>();

	/// <summary>
	/// create the BattleAbilityEffect_Scavenge object
	/// </summary>
	public BattleAbilityEffect_Scavenge()
	{
	}

	/// <summary>
	/// attach the instance to the ability and initialize
	/// </summary>
	/// <param name="ability">the link to the parent BattleAbility</param>
	/// <param name="data">the root data for this object</param>
	public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect data)
	{
		base.Init(ability, data);
		// Stolen effects are held until the ability animation ends so the buff appears on the
		// source after the visual.
		BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
	}

	/// <summary>
	/// remove the old instance
	/// </summary>
	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
	}

	/// <summary>
	/// custom logic of the BattleAbilityEffect object for the specified target
	/// </summary>
	/// <param name="target">the target of the Effect</param>
	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);
		if (target == null) return;
		if (SourceCharacter == null) return;

		//get the list of available effects
		List<StatusEffect> effects = new List<StatusEffect>();
		if (target.ActiveEffects != null && target.ActiveEffects.Count > 0)
		{
			foreach (StatusEffect effect in target.ActiveEffects)
			{
				// Only positive, dispellable, visible effects may be taken; hidden or harmful ones
				// are never copied.
				if (!effect.Data.IsNegative && effect.Data.IsDispellable && effect.Data.IsVisible)
				{
					effects.Add(effect);
				}
			}
		}

		//if we dont have any effects to copy do something else
		if (effects.Count <= 0)
		{
			// With nothing to steal the effect falls back to a drain of Potency, but only when
			// BaseValue is above zero.
			if (BaseValue > 0)
			{
				if (!target.CachedCharacter.IsDead)
				{
					target.ApplyDamage(this, Potency, QueuedTextTriggers.OnVisualImpact);
				}
				if (SourceCharacter != null)
				{
					SourceCharacter.ApplyHeal(this, Potency, QueuedTextTriggers.OnVisualImpact);
				}
			}
		}
		else
		{
			//get the effect to copy
			StatusEffect effectToDestroy = effects[Mathf.FloorToInt(BattleManager.Instance.GetRandomFloat() * effects.Count)];

			if (effectToDestroy != null)
			{
				// A duplicate is retargeted and marked not activated so it starts fresh on the
				// source rather than sharing state with the removed one.
				BattleStatusEffectModel sEffect = effectToDestroy.Data.Duplicate();
				sEffect.Target = SourceCharacter.BattleCharacterGuid;
				sEffect.HasActivated = false;
				newEffects.Add(sEffect);
				target.RemoveEffect(effectToDestroy);
				BattleHUD.ShowFloatingText(target, Localization.GetString(4846), QueuedTextTriggers.OnVisualImpact);
			}
		}
	}

	/// <summary>
	/// check for the end of the ability animation
	/// </summary>
	/// <param name="ability">the ability that finished animating</param>
	private void OnAbilityAnimationComplete(BattleAbility ability)
	{
		if (SourceCharacter == null) return;
		if (newEffects == null || newEffects.Count == 0) return;

		foreach (BattleStatusEffectModel model in newEffects)
		{
			SourceCharacter.ApplyEffect(model);
		}
		// Clearing prevents the same stolen effects from being applied again on a later animation.
		newEffects.Clear();
	}
}
