/*
 * Turns the owner itself into a new form when an enemy hurts it. The damage hook calls Activate
 * when an effect from the other team, not from a Corrupt ability, damages the owner. ExecuteLogic
 * then ignores its target argument and applies the Transform effect to SourceCharacter, with
 * BaseValue truncated to int.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

public class BattleAbilityEffect_Transform_Dragon : BattleAbilityEffect
{
	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);
		BattleEvents.OnDamageApplied += OnDamageApplied;
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnDamageApplied -= OnDamageApplied;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);
		if (SourceCharacter == null)
		{
			return;
		}
		SourceCharacter.ApplyEffect(this, EffectTypes.Transform, 5142, (int)BaseValue, 1081f, false, true, true, "iS31", "DragonBlood");
	}

	private void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float amount)
	{
		if (SourceCharacter == null)
		{
			return;
		}
		if (SourceCharacter != target)
		{
			return;
		}
		if (effect == null)
		{
			return;
		}
		if (effect.SourceAbility != null && effect.SourceAbility.Type == AbilityTypes.Corrupt)
		{
			return;
		}
		if (effect.TeamId == TeamId)
		{
			return;
		}
		Activate(null);
	}
}
