/*
 * Weakens enemies in two ways. Damage that its source character deals through anything but a
 * normal attack passes the damaged enemy to Activate. Separately, the targets its logic runs on
 * are gathered and given Weaken when an ability animation completes. Both handlers hang on static
 * battle events, so Remove must run to detach them.
 */
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

/// <summary>
/// Damage Ability. Applies Weaken to the enemies its source damaged once the animation completes.
/// </summary>
public class BattleAbilityEffect_WeakenDmg : BattleAbilityEffect
{
	private List<CharacterManager> targets = new List<CharacterManager>();

	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		BattleEvents.OnDamageApplied += OnDamageApplied;
		BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnDamageApplied -= OnDamageApplied;
		BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		if (targets.Contains(target))
		{
			return;
		}

		targets.Add(target);
	}

	private void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float amount)
	{
		if (effect == null)
		{
			return;
		}

		// Normal attacks never weaken.
		if (effect.SourceAbility != null && effect.SourceAbility.Type == AbilityTypes.NormalAttack)
		{
			return;
		}

		if (SourceCharacter == null)
		{
			return;
		}

		// Damage from effects of other characters is ignored, even if it hit an enemy.
		if (SourceCharacter != effect.SourceCharacter)
		{
			return;
		}

		if (target == null)
		{
			return;
		}

		// Only targets on a different team from the source are passed on.
		if (SourceCharacter.TeamId == target.TeamId)
		{
			return;
		}

		Activate(target, true, false);
	}

	private void OnAbilityAnimationComplete(BattleAbility ability)
	{
		if (targets.Count == 0)
		{
			return;
		}

		for (int i = 0; i < targets.Count; i++)
		{
			if (targets[i] == null)
			{
				continue;
			}

			targets[i].ApplyEffect(this, EffectTypes.Weaken, 5090, (int)BaseValue, Multiplier, true, true, true, string.Empty, string.Empty);
		}

		// The list is emptied after every completed animation, so each gathered target is weakened
		// once per gathering.
		targets.Clear();
	}
}
