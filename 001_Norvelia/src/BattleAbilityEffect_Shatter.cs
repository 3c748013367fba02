using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manage the state of the BattleAbilityEffect_Shatter data object
/// </summary>
public class BattleAbilityEffect_Shatter : BattleAbilityEffect
{
	/// <summary>
	/// stores the targets affected
	/// </summary>
	List<CharacterManager> targets = new List<CharacterManager>();

	/// <summary>
	/// create the BattleAbilityEffect_Shatter object
	/// </summary>
	public BattleAbilityEffect_Shatter()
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
		BattleEvents.OnVisualImpact += OnVisualImpact;
	}

	/// <summary>
	/// remove the old instance
	/// </summary>
	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnVisualImpact -= OnVisualImpact;
	}

	/// <summary>
	/// custom logic of the BattleAbilityEffect object for the specified target
	/// </summary>
	/// <param name="target">the target of the Effect</param>
	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		//dont let the same target be hit mutiple times
		if (targets.Contains(target)) return;

		if (target == null) return;

		// Only frozen targets are affected; the freeze is removed before the damage is applied.
		if (!target.CachedCharacter.HasStatusEffect(EffectTypes.Frozen)) return;

		target.RemoveAllEffectsByType(EffectTypes.Frozen);
		target.ApplyDamage(this, Potency, QueuedTextTriggers.OnVisualImpact);
		targets.Add(target);
	}

	/// <summary>
	/// check for the visual impact of the attack
	/// </summary>
	/// <param name="ability">the ability being hit by</param>
	/// <param name="target">the target this function originated from</param>
	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		// Impact events fire for every ability, so only this effect's own ability flushes the
		// pending list.
		if (SourceAbility == null) return;
		if (SourceAbility != ability) return;
		if (targets.Count == 0) return;

		foreach (CharacterManager character in targets)
		{
			if (character == null) continue;
			// Text is delayed to visual impact so it lines up with the animation rather than the
			// logic.
			BattleHUD.ShowFloatingText(character, Localization.GetString(4845), QueuedTextTriggers.Immediate);
		}
		targets.Clear();
	}
}
