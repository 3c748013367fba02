using System;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;

/// <summary>
/// Raises damage dealt by the bearer, not damage taken.
/// </summary>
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
		bool flag = effect == null;
		if (!flag)
		{
			bool flag2 = base.TargetCharacter == null;
			if (!flag2)
			{
				bool flag3 = base.TargetCharacter == effect.SourceCharacter;
				if (flag3)
				{
					// e.g. 100 damage, Potency 0.2, 1 stack gives 120.
					damage += damage * this.Potency * (float)base.Stacks;
				}
			}
		}
	}

	private void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
	{
		bool flag = model.Type != this.Data.Type;
		if (!flag)
		{
			bool flag2 = model.Target != this.Data.Target;
			if (!flag2)
			{
				// A new role effect of this type replaces the old one: the old one removes itself
				// and the application is not cancelled.
				base.TargetCharacter.RemoveEffect(this);
			}
		}
	}
}
