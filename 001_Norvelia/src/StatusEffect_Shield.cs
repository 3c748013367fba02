/*
 * Absorbs damage to the bearer using Stacks as a pool of shield points, and shows a shield visual
 * on the bearer's model. Damage allocation drains the pool first; once it is empty the effect is
 * removed at the next visual impact on the bearer or the next turn end, and at once if the bearer
 * is defeated. The visual is held in fx, built by LoadFX on activation, at battle start for
 * already-activated data and whenever the bearer's model reloads; Remove destroys it.
 */
using System;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect_Shield : global::StatusEffect
{
	public StatusEffect_Shield()
	{
	}

	public override void Init()
	{
		base.Init();
		BattleEvents.OnBattleStartIn += new Action(this.OnBattleStartIn);
		BattleEvents.OnDamageAllocation += new BattleEvents.AbilityEffectAllocationDelegate(this.OnDamageAllocation);
		BattleEvents.OnVisualImpact += new Action<BattleAbility, CharacterManager>(this.OnVisualImpact);
		BattleEvents.OnTurnEndIn += new Action(this.OnTurnEndIn);
		BattleEvents.OnStatusEffectAdded += new BattleEvents.StatusEffectApplicationRequest(this.OnStatusEffectAdded);
		BattleEvents.OnCharacterDefeated += new Action<CharacterManager, BattleAbilityEffect>(this.OnCharacterDefeated);
		BattleEvents.OnCharacterLoaded += new Action<CharacterManager>(this.OnCharacterLoaded);
	}

	public override void Activate()
	{
		base.Activate();
		this.LoadFX();
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnBattleStartIn -= new Action(this.OnBattleStartIn);
		BattleEvents.OnDamageAllocation -= new BattleEvents.AbilityEffectAllocationDelegate(this.OnDamageAllocation);
		BattleEvents.OnVisualImpact -= new Action<BattleAbility, CharacterManager>(this.OnVisualImpact);
		BattleEvents.OnTurnEndIn -= new Action(this.OnTurnEndIn);
		BattleEvents.OnStatusEffectAdded -= new BattleEvents.StatusEffectApplicationRequest(this.OnStatusEffectAdded);
		BattleEvents.OnCharacterDefeated -= new Action<CharacterManager, BattleAbilityEffect>(this.OnCharacterDefeated);
		BattleEvents.OnCharacterLoaded -= new Action<CharacterManager>(this.OnCharacterLoaded);
		if (this.fx != null)
		{
			UnityEngine.Object.Destroy(this.fx);
		}
	}

	protected override string IconId()
	{
		return "iS9";
	}

	private void OnBattleStartIn()
	{
		bool hasActivated = this.Data.HasActivated;
		if (!hasActivated)
		{
			return;
		}
		this.LoadFX();
	}

	private void OnDamageAllocation(BattleAbilityEffect effect, CharacterManager target, string damageType, ref float value)
	{
		if (base.TargetCharacter != null)
		{
			if (base.TargetCharacter == target)
			{
				// Examples: with 50 points, 30.4 damage leaves 20 points and 0 damage; with 20
				// points, 35 damage leaves 15 damage and 0 points.
				if (base.Stacks > value)
				{
					base.Stacks -= Mathf.FloorToInt(value);
					value = 0f;
				}
				else
				{
					value -= base.Stacks;
					base.Stacks = 0;
				}
			}
		}
	}

	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		if (base.TargetCharacter != null)
		{
			if (base.TargetCharacter == target)
			{
				if (base.Stacks <= 0)
				{
					base.TargetCharacter.RemoveEffect(this);
				}
			}
		}
	}

	/// <summary>
	/// Not filtered by character, so any turn end clears a drained shield.
	/// </summary>
	private void OnTurnEndIn()
	{
		if (base.Stacks > 0)
		{
			return;
		}
		base.TargetCharacter.RemoveEffect(this);
	}

	private void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
	{
		if (model.Type == this.Data.Type)
		{
			if (model.Target == this.Data.Target)
			{
				// A larger incoming shield replaces this one and an equal or smaller one is
				// cancelled: 40 points give way to a new 60 but stay against a new 30.
				if (model.Stacks > base.Stacks)
				{
					base.TargetCharacter.RemoveEffect(this);
				}
				else
				{
					cancelApplication = true;
				}
			}
		}
	}

	private void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
	{
		if (base.TargetCharacter != null)
		{
			if (base.TargetCharacter == character)
			{
				base.TargetCharacter.RemoveEffect(this);
			}
		}
	}

	private void OnCharacterLoaded(CharacterManager character)
	{
		if (base.TargetCharacter != null)
		{
			if (base.TargetCharacter == character)
			{
				if (this.fx != null)
				{
					UnityEngine.Object.Destroy(this.fx);
				}
				// Clearing fx is needed because LoadFX does nothing while fx is set.
				this.fx = null;
				this.LoadFX();
			}
		}
	}

	private void LoadFX()
	{
		if (this.fx == null)
		{
			if (base.TargetCharacter != null)
			{
				if (base.TargetCharacter.GetWorldObject() != null)
				{
					// An empty FXOverride falls back to the default Shield effect, attached at the
					// model's b_Origin.
					this.fx = BattleManager.LoadFX((this.Data.FXOverride.Length <= 0) ? "Shield" : this.Data.FXOverride, base.TargetCharacter.GetWorldObject(), "b_Origin", string.Empty);
				}
			}
		}
	}
}
