/*
 * Revives its target after a countdown in Stacks, with health set by how healthy its team is. At
 * each round end Stacks drops; at zero it averages CurrentHealthRatio over team members that are
 * active and not dead, revives with the target's Health times that average, and loads the
 * RegrowHead effect. Reapplication is cancelled and can only shorten the countdown, and any revive
 * of the target removes the effect.
 */
using System;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect_RegrowHead : StatusEffect
{
	public StatusEffect_RegrowHead()
	{
	}

	public override void Init()
	{
		base.Init();
		BattleEvents.OnRoundEndIn += new Action<int>(this.OnRoundEndIn);
		BattleEvents.OnStatusEffectAdded += new BattleEvents.StatusEffectApplicationRequest(this.OnStatusEffectAdded);
		BattleEvents.OnCharacterRevived += new Action<CharacterManager>(this.OnCharacterRevived);
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnRoundEndIn -= new Action<int>(this.OnRoundEndIn);
		BattleEvents.OnStatusEffectAdded -= new BattleEvents.StatusEffectApplicationRequest(this.OnStatusEffectAdded);
		BattleEvents.OnCharacterRevived -= new Action<CharacterManager>(this.OnCharacterRevived);
	}

	protected override string IconId()
	{
		return "iS11";
	}

	private void OnRoundEndIn(int activeTeamId)
	{
		base.Stacks--;
		if (base.Stacks > 0)
		{
			return;
		}
		if (base.TargetCharacter == null)
		{
			return;
		}
		float livingCount = 0f;
		float healthRatioSum = 0f;
		foreach (BattleCharacterModel battleCharacterModel in base.TargetCharacter.CachedAccount.Team.Characters)
		{
			if (battleCharacterModel.IsActive && !battleCharacterModel.IsDead)
			{
				livingCount += 1f;
				healthRatioSum += battleCharacterModel.CurrentHealthRatio;
			}
		}
		// With no active living team members there is nothing to average, so no revive happens
		// and, as Stacks keeps falling, the check repeats each round end.
		if (livingCount > 0f)
		{
			// Example: living members at 0.8 and 0.4 give 1.2 / 2 = 0.6, so Health 500 revives
			// with 300.
			float averageHealthRatio = healthRatioSum / livingCount;
			if (base.TargetCharacter.ApplyRevive(null, base.TargetCharacter.CachedCharacter.Health * averageHealthRatio, 1.33f, true))
			{
				BattleManager.LoadFX("RegrowHead", base.TargetCharacter.GetWorldObject(), "b_Origin", string.Empty);
			}
		}
	}

	private void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
	{
		if (model.Type != this.Data.Type)
		{
			return;
		}
		if (model.Target != this.Data.Target)
		{
			return;
		}
		cancelApplication = true;
		base.Stacks = Math.Min(model.Stacks, base.Stacks);
	}

	private void OnCharacterRevived(CharacterManager character)
	{
		if (base.TargetCharacter == null)
		{
			return;
		}
		if (base.TargetCharacter != character)
		{
			return;
		}
		base.TargetCharacter.RemoveEffect(this);
	}
}
