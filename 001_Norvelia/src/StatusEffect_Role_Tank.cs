/*
 * Cuts damage dealt to the bearer by Stacks times Potency, and is replaced outright when another
 * copy of the same type lands on the same target.
 */
using System;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect_Role_Tank : StatusEffect
{
	public StatusEffect_Role_Tank()
	{
	}

	public override void Init()
	{
		base.Init();
		BattleEvents.OnDamageAllocation += new BattleEvents.AbilityEffectAllocationDelegate(this.OnDamageAllocation);
		BattleEvents.OnStatusEffectAdded += new BattleEvents.StatusEffectApplicationRequest(this.OnStatusEffectAdded);
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnDamageAllocation -= new BattleEvents.AbilityEffectAllocationDelegate(this.OnDamageAllocation);
		BattleEvents.OnStatusEffectAdded -= new BattleEvents.StatusEffectApplicationRequest(this.OnStatusEffectAdded);
	}

	protected override string IconId()
	{
		return "iS60";
	}

	private void OnDamageAllocation(BattleAbilityEffect effect, CharacterManager target, string damageType, ref float damage)
	{
		if (effect != null)
		{
			if (base.TargetCharacter != null)
			{
				if (base.TargetCharacter == target)
				{
					// Example: Stacks 2 and Potency 0.1 reduce 100 damage to 80. Damage from a
					// null effect is not reduced.
					damage -= damage * base.Stacks * this.Potency;
				}
			}
		}
	}

	private void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
	{
		if (model.Type == this.Data.Type)
		{
			if (model.Target == this.Data.Target)
			{
				// The incoming copy is not cancelled, so it takes this one's place.
				base.TargetCharacter.RemoveEffect(this);
			}
		}
	}
}
