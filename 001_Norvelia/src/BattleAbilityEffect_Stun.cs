/*
 * Stuns every target hit by this effect's ability, delaying the stun until that ability's visual
 * impact. Successful targets are collected without duplicates, then stunned together on impact,
 * after which the list is cleared.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using System.Collections.Generic;

public class BattleAbilityEffect_Stun : BattleAbilityEffect
{
	#region Members
	private List<CharacterManager> targets = new List<CharacterManager>();
	#endregion

	#region Methods
	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		BattleEvents.OnVisualImpact += OnVisualImpact;
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnVisualImpact -= OnVisualImpact;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		if (targets.Contains(target))
			return;
		 
		targets.Add(target);
	}

	/// <summary>
	/// On a failed stun against a living target, floating text is shown at impact time only when
	/// this is the ability's single effect. With a count of 0 or 1 the text is shown; with 2 or
	/// more it is left out.
	/// </summary>
	public override void ExecutionFailed(CharacterManager target)
	{
		base.ExecutionFailed(target);

		if (target == null)
			return;

		if (target.CachedCharacter.IsDead)
			return;

		if (SourceAbility == null)
			return;

		if (SourceAbility.BattleAbilityEffects == null)
			return;

		if (SourceAbility.BattleAbilityEffects.Count > 1)
			return;

		BattleHUD.ShowFloatingText(target, Localization.GetString(4837), QueuedTextTriggers.OnVisualImpact);
	}

	/// <summary>
	/// Impacts from other abilities are ignored. Clearing the list afterwards keeps a later cast
	/// from stunning the earlier targets again.
	/// </summary>
	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		if (SourceAbility == null)
			return;

		if (SourceAbility != ability)
			return;

		if (targets.Count == 0)
			return;

		foreach (CharacterManager character in targets)
		{
			if (character == null)
				continue;

			character.ApplyEffect(this, EffectTypes.Stun, 5095, (int)BaseValue, 0.0f, true);
		}

		targets.Clear();
	}
	#endregion
}
