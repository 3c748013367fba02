/*
 * Grants the owner a Meditate status at the end of a round in which it took no damage.
 * OnDamageApplied sets damaged whenever any effect hits the owner. At round end, a damaged round
 * only clears that flag. Otherwise Activate is called, and if ExecuteLogic has set happened, the
 * flag is consumed and the status is applied with BasePotency.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using System;

public class BattleAbilityEffect_Meditate : BattleAbilityEffect
{
	private bool damaged;

	public BattleAbilityEffect_Meditate() : base()
	{
		return;
	}

	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);
		BattleEvents.OnRoundEndIn += new System.Action<int>(this.OnRoundEndIn);
		BattleEvents.OnDamageApplied += new Action<BattleAbilityEffect, CharacterManager, string, float>(this.OnDamageApplied);
		return;
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnRoundEndIn -= new System.Action<int>(this.OnRoundEndIn);
		BattleEvents.OnDamageApplied -= new Action<BattleAbilityEffect, CharacterManager, string, float>(this.OnDamageApplied);
		return;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);
		this.happened = true;
		return;
	}

	private void OnRoundEndIn(int AccountRefID)
	{
		// A damaged round uses up the flag here, so the next undamaged round can grant the status
		// again.
		if (this.damaged)
		{
			this.damaged = false;
			return;
		}
		this.Activate(null, true, false);
		if (!this.happened)
		{
			return;
		}
		this.happened = false;
		// No status is applied when the round-end account id equals this effect's TeamId, but
		// happened has already been cleared.
		if (this.TeamId == AccountRefID)
		{
			return;
		}
		if (!(this.SourceCharacter == null))
		{
			this.SourceCharacter.ApplyEffect(this, EffectTypes.Meditate, 5121, 1, this.BasePotency, false, true, true, string.Empty, string.Empty);
		}
		return;
	}

	private void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float amount)
	{
		if (effect == null)
		{
			return;
		}
		if (this.SourceCharacter == null)
		{
			return;
		}
		if (this.SourceCharacter != target)
		{
			return;
		}
		this.damaged = true;
		return;
	}
}
