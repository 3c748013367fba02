/*
 * Raises the damage the owner deals to Robot-race targets while one of the owner's non-passive
 * abilities is in progress. An activation by the owner calls Activate, and ExecuteLogic raises
 * happened. Damage allocation multiplies qualifying damage while that flag is up. Completion of
 * this effect's SourceAbility lowers the flag again. All three static subscriptions are added in
 * Init and removed in Remove.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

public class BattleAbilityEffect_Item_RobotDamage : BattleAbilityEffect
{
	public BattleAbilityEffect_Item_RobotDamage() : base()
	{
	}

	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);
		BattleEvents.OnAbilityActivated += new BattleEvents.AbilityActivatedDelegate(this.OnAbilityActivated);
		BattleEvents.OnAbilityComplete += this.OnAbilityComplete;
		BattleEvents.OnDamageAllocation += new BattleEvents.AbilityEffectAllocationDelegate(this.OnDamageAllocation);
		return;
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnAbilityActivated -= new BattleEvents.AbilityActivatedDelegate(this.OnAbilityActivated);
		BattleEvents.OnAbilityComplete -= this.OnAbilityComplete;
		BattleEvents.OnDamageAllocation -= new BattleEvents.AbilityEffectAllocationDelegate(this.OnDamageAllocation);
		return;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);
		this.happened = true;
		return;
	}

	private void OnAbilityActivated(BattleAbility ability, CharacterManager target, ref bool ignoreEffects)
	{
		if (ability == null)
		{
			return;
		}
		if (ability.Type == AbilityTypes.Passive)
		{
			return;
		}
		// The double negation means the source exists and is the character that cast the ability.
		if (!(this.SourceCharacter == null) && !(this.SourceCharacter != ability.SourceCharacter))
		{
			this.Activate(null, true, false);
		}
		return;
	}

	private void OnAbilityComplete(BattleAbility ability, CharacterManager target, bool success)
	{
		// Only completion of this effect's own SourceAbility clears the flag. Other abilities
		// finishing leave the bonus active.
		if (!(this.SourceAbility == null) && !(this.SourceAbility != ability))
		{
			this.happened = false;
		}
		return;
	}

	private void OnDamageAllocation(BattleAbilityEffect effect, CharacterManager target, string damageType, ref float damage)
	{
		if (!(effect == null) && !(this.SourceCharacter == null) && !(this.SourceCharacter != effect.SourceCharacter) && !(target == null) && !(target.CachedCharacter.GetBaseCharacter().CharacterRace != CharacterRaces.Robot) && this.happened)
		{
			// Damage is scaled by one plus Multiplier, so a Multiplier of 0.5 turns 100 damage
			// into 150. The value is written through the ref parameter, which hands the raised
			// amount back to the caller.
			damage = damage * (this.Multiplier + 1f);
		}
		return;
	}
}
