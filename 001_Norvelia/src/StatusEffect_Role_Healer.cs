using System;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;

/// <summary>
/// Heals received are boosted by 1.5 only while the team role is Healer. Also heals the bearer at
/// the end of their own team's round.
/// </summary>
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
		bool flag = effect == null;
		if (!flag)
		{
			bool flag2 = base.TargetCharacter == null;
			if (!flag2)
			{
				bool flag3 = base.TargetCharacter != target;
				if (!flag3)
				{
					bool flag4 = base.TargetCharacter.CachedAccount.Team.Role != TeamRoles.Healer;
					if (!flag4)
					{
						// The multiplier is fixed at 1.5, independent of Potency and Stacks.
						amount *= 1.5f;
					}
				}
			}
		}
	}

	private void OnHealApplied(BattleAbilityEffect effect, CharacterManager target, string healType, float amount)
	{
		bool flag = base.TargetCharacter == null;
		if (!flag)
		{
			bool flag2 = base.TargetCharacter != target;
			if (!flag2)
			{
				// With alliance boost 2 active, each applied heal also grants a shield worth half
				// of it, floored, e.g. a 75 heal gives 37.
				bool flag3 = !Account.HasActiveAllianceBoost(2);
				if (!flag3)
				{
					base.TargetCharacter.ApplyEffect(null, EffectTypes.ShieldHealth, 5150, (int)Mathf.FloorToInt(amount / 2f), 0f, false, true, true, "iS54", "AllyShield");
				}
			}
		}
	}

	private void OnRoundEndIn(int AccountRefID)
	{
		bool flag = base.TargetCharacter == null;
		if (!flag)
		{
			// The round-end argument is compared with the bearer's team id, so the heal fires only
			// for the bearer's own team.
			bool flag2 = AccountRefID != base.TargetCharacter.TeamId;
			if (!flag2)
			{
				// Heal is Health * Stacks * Potency, e.g. 1000 * 1 * 0.05 = 50.
				base.TargetCharacter.ApplyHeal(null, (float)base.TargetCharacter.CachedCharacter.Health * (float)base.Stacks * this.Potency, QueuedTextTriggers.Immediate, false, "healer_role");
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
				base.TargetCharacter.RemoveEffect(this);
			}
		}
	}
}
