/*
 * Gives the bearer healer-role bonuses through four battle-event handlers. Heals on the bearer are
 * boosted when its team's role is Healer, each applied heal can add a health shield while alliance
 * boost 2 is active, and the bearer heals itself at the round end of its own team. A new copy of
 * the same type on the same target replaces this one.
 */
using System;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;

public class StatusEffect_Role_Healer : StatusEffect
{
	public StatusEffect_Role_Healer()
	{
	}

	public override void Init()
	{
		base.Init();
		BattleEvents.OnHealAllocation += new BattleEvents.AbilityEffectAllocationDelegate(this.OnHealAllocation);
		BattleEvents.OnHealApplied += new Action<BattleAbilityEffect, CharacterManager, string, float>(this.OnHealApplied);
		BattleEvents.OnRoundEndIn += new Action<int>(this.OnRoundEndIn);
		BattleEvents.OnStatusEffectAdded += new BattleEvents.StatusEffectApplicationRequest(this.OnStatusEffectAdded);
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnHealAllocation -= new BattleEvents.AbilityEffectAllocationDelegate(this.OnHealAllocation);
		BattleEvents.OnHealApplied -= new Action<BattleAbilityEffect, CharacterManager, string, float>(this.OnHealApplied);
		BattleEvents.OnRoundEndIn -= new Action<int>(this.OnRoundEndIn);
		BattleEvents.OnStatusEffectAdded -= new BattleEvents.StatusEffectApplicationRequest(this.OnStatusEffectAdded);
	}

	protected override string IconId()
	{
		return "iS59";
	}

	private void OnHealAllocation(BattleAbilityEffect effect, CharacterManager target, string healType, ref float amount)
	{
		if (effect != null)
		{
			if (base.TargetCharacter != null)
			{
				if (base.TargetCharacter == target)
				{
					if (base.TargetCharacter.CachedAccount.Team.Role == TeamRoles.Healer)
					{
						// Example: 40 healing becomes 60; heals with a null effect get no boost.
						amount *= 1.5f;
					}
				}
			}
		}
	}

	private void OnHealApplied(BattleAbilityEffect effect, CharacterManager target, string healType, float amount)
	{
		if (base.TargetCharacter != null)
		{
			if (base.TargetCharacter == target)
			{
				if (Account.HasActiveAllianceBoost(2))
				{
					// The shield is half the heal, rounded down: a 75 heal gives a 37 shield.
					base.TargetCharacter.ApplyEffect(null, EffectTypes.ShieldHealth, 5150, Mathf.FloorToInt(amount / 2f), 0f, false, true, true, "iS54", "AllyShield");
				}
			}
		}
	}

	private void OnRoundEndIn(int AccountRefID)
	{
		if (base.TargetCharacter != null)
		{
			// The parameter is compared with TeamId, so only the round end of the bearer's team
			// triggers the heal. Example: Health 1000, Stacks 1, Potency 0.05 heals 50.
			if (AccountRefID == base.TargetCharacter.TeamId)
			{
				base.TargetCharacter.ApplyHeal(null, (float)base.TargetCharacter.CachedCharacter.Health * base.Stacks * this.Potency, QueuedTextTriggers.Immediate, false, "healer_role");
			}
		}
	}

	private void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
	{
		if (model.Type == this.Data.Type)
		{
			if (model.Target == this.Data.Target)
			{
				base.TargetCharacter.RemoveEffect(this);
			}
		}
	}
}
