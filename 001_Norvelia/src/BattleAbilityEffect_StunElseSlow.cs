/*
 * Stuns targets where the effect succeeds and slows those where it fails. Both are queued until
 * this ability's visual impact, when each list is applied and then cleared.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using System.Collections.Generic;

public class BattleAbilityEffect_StunElseSlow : BattleAbilityEffect
{

	#region Members
	private List<CharacterManager> stunTargets = new List<CharacterManager>();
	/// <summary>
	/// Failures go to this separate list. A target that both succeeded and failed can be in both
	/// lists and so receive both effects.
	/// </summary>
	private List<CharacterManager> slowTargets = new List<CharacterManager>();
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

		if (stunTargets.Contains(target))
			return;

		stunTargets.Add(target);
	}

	/// <summary>
	/// Dead targets are skipped, so only living characters are slowed.
	/// </summary>
	public override void ExecutionFailed(CharacterManager target)
	{
		base.ExecutionFailed(target);

		if (target == null)
			return;

		if (target.CachedCharacter.IsDead)
			return;

		if (slowTargets.Contains(target))
			return;

		slowTargets.Add(target);
	}

	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		if (SourceAbility == null)
			return;

		if (SourceAbility != ability)
			return;

		if (stunTargets.Count > 0)
		{
			foreach (CharacterManager character in stunTargets)
			{
				if (character == null)
					continue;

				character.ApplyEffect(this, EffectTypes.Stun, 5095, (int)BaseValue, 0.0f, true);
			}

			stunTargets.Clear();
		}

		if (slowTargets.Count > 0)
		{
			foreach (CharacterManager character in slowTargets)
			{
				if (character == null)
					continue;

				// The slow strength comes from Multiplier cut to an integer. For example, 2.7
				// becomes 2.
				character.ApplyEffect(this, EffectTypes.Slow, 5092, (int)Multiplier, 0.0f, true);
			}

			slowTargets.Clear();
		}
	}
	#endregion
}
