/*
 * Poisons targets of the Pirate race when this ability's visual impact lands. ExecuteLogic
 * collects qualifying targets, and OnVisualImpact applies Poison, shows floating text, clears the
 * list and shakes the camera.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;

public class BattleAbilityEffect_PirateCurse : BattleAbilityEffect
{
	List<CharacterManager> targets = new List<CharacterManager>();

	public BattleAbilityEffect_PirateCurse()
	{

	}

	public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		// The list starts empty on Init and is emptied on Remove, so no targets carry over between
		// attachments.
		targets.Clear();
		BattleEvents.OnVisualImpact += OnVisualImpact;
	}

	public override void Remove()
	{
		base.Remove();

		targets.Clear();
		BattleEvents.OnVisualImpact -= OnVisualImpact;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		if (targets.Contains(target))
		{
			return;
		}

		if (target == null)
		{
			return;
		}

		// Targets of any other race are never queued, so they take no poison from this effect.
		if (target.CachedCharacter.GetBaseCharacter().CharacterRace != CharacterRaces.Pirate)
		{
			return;
		}

		targets.Add(target);
	}

	void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		if (SourceAbility == null)
		{
			return;
		}

		if (SourceAbility != ability)
		{
			return;
		}

		if (targets.Count == 0)
		{
			return;
		}

		foreach (var t in targets)
		{
			if (t == null)
			{
				continue;
			}

			t.ApplyEffect(this, TorlaNex.MightAndMayhem.Client.Models.EffectTypes.Poison, 5091, (int)BaseValue, Potency, true);
			// The localized label is wrapped in a rich-text colour tag, built with string.Format.
			BattleHUD.ShowFloatingText(t, string.Format("{0}{1}{2}", "<color=#40ff59ff>", Localization.GetString(5091), "</color>" ), QueuedTextTriggers.Immediate);
		}
		// The camera shakes after the list is cleared, and only when at least one target was
		// queued.
		targets.Clear();
		BattleCamera.ShakeCamera(shakeMax: 2, shakeTime: 0.35f);
	}
}
