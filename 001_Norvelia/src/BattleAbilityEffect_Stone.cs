/*
 * Turns the caster to stone after it takes damage from an enemy effect that does not come from a
 * Damage-type ability. The damage check calls Activate, ExecuteLogic marks happened, and the next
 * ability-animation completion consumes that mark to apply StoneForm.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

public class BattleAbilityEffect_Stone : BattleAbilityEffect
{
	#region Methods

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
		happened = true;
	}

	private void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float amount)
	{
		if (SourceCharacter == null)
			return;

		if (SourceCharacter != target)
			return;

		if (effect == null)
			return;

		// Effects with no source ability pass this check. Only those tied to a Damage-type ability
		// are excluded.
		if (effect.SourceAbility != null && effect.SourceAbility.Type == AbilityTypes.Damage)
			return;

		if (effect.TeamId == TeamId)
			return;

		Activate(null);
	}

	/// <summary>
	/// This reacts to any ability's animation, not just this effect's own. Clearing happened first
	/// means StoneForm is applied once per trigger.
	/// </summary>
	private void OnAbilityAnimationComplete(BattleAbility ability)
	{
		if (!happened)
			return;

		happened = false;

		if(SourceCharacter == null)
			return;

		SourceCharacter.ApplyEffect(this, EffectTypes.StoneForm, 5139, (int)BaseValue, 0.0f);
	}

	#endregion
}
