/*
 * Increases damage from any ability effect whose source is the bearer by Potency times Stacks,
 * until a newer copy of the same type replaces it.
 */
using System;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;

public class StatusEffect_Role_Damage : StatusEffect
{
	public StatusEffect_Role_Damage()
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
		return "iS58";
	}

	private void OnDamageAllocation(BattleAbilityEffect effect, CharacterManager target, string damageType, ref float damage)
	{
		if (effect != null)
		{
			if (base.TargetCharacter != null)
			{
				if (base.TargetCharacter == effect.SourceCharacter)
				{
					// Example: Potency 0.25 and Stacks 1 turn 100 damage into 125. A null effect
					// gets no increase.
					damage += damage * this.Potency * base.Stacks;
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
