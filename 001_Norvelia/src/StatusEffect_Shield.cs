using System;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

/// <summary>
/// Stacks here is the shield's remaining absorb amount, not a count of applications.
/// </summary>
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
		bool flag = this.fx != null;
		if (flag)
		{
			UnityEngine.Object.Destroy(this.fx);
		}
	}

	protected override string IconId()
	{
		return "iS9";
	}

	/// <summary>
	/// A shield that was already active when the battle was loaded needs its effect rebuilt.
	/// </summary>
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
		bool flag = base.TargetCharacter == null;
		if (!flag)
		{
			bool flag2 = base.TargetCharacter != target;
			if (!flag2)
			{
				// Partial absorb floors the damage, e.g. 50 stacks against 12.7 damage leave 38
				// and the hit is fully blocked. When damage is at least Stacks, the remainder
				// passes through and Stacks becomes 0.
				bool flag3 = (float)base.Stacks > value;
				if (flag3)
				{
					base.Stacks -= Mathf.FloorToInt(value);
					value = 0f;
				}
				else
				{
					value -= (float)base.Stacks;
					base.Stacks = 0;
				}
			}
		}
	}

	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		bool flag = base.TargetCharacter == null;
		if (!flag)
		{
			bool flag2 = base.TargetCharacter != target;
			if (!flag2)
			{
				bool flag3 = base.Stacks <= 0;
				if (flag3)
				{
					// An empty shield is removed on visual impact so it disappears with the hit,
					// and again at turn end in case no impact comes.
					base.TargetCharacter.RemoveEffect(this);
				}
			}
		}
	}

	private void OnTurnEndIn()
	{
		bool flag = base.Stacks > 0;
		if (flag)
		{
			return;
		}
		base.TargetCharacter.RemoveEffect(this);
	}

	private void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
	{
		bool flag = model.Type != this.Data.Type;
		if (!flag)
		{
			bool flag2 = model.Target != this.Data.Target;
			if (!flag2)
			{
				// A larger incoming shield replaces this one. An equal or smaller one is
				// discarded, so shields never add up.
				bool flag3 = model.Stacks > base.Stacks;
				if (flag3)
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
		bool flag = base.TargetCharacter == null;
		if (!flag)
		{
			bool flag2 = base.TargetCharacter != character;
			if (!flag2)
			{
				base.TargetCharacter.RemoveEffect(this);
			}
		}
	}

	private void OnCharacterLoaded(CharacterManager character)
	{
		bool flag = base.TargetCharacter == null;
		if (!flag)
		{
			bool flag2 = base.TargetCharacter != character;
			if (!flag2)
			{
				bool flag3 = this.fx != null;
				if (flag3)
				{
					UnityEngine.Object.Destroy(this.fx);
				}
				// The effect is cleared so LoadFX does not skip a character model that was
				// rebuilt.
				this.fx = null;
				this.LoadFX();
			}
		}
	}

	private void LoadFX()
	{
		bool flag = this.fx != null;
		if (!flag)
		{
			bool flag2 = base.TargetCharacter == null;
			if (!flag2)
			{
				bool flag3 = base.TargetCharacter.GetWorldObject() == null;
				if (!flag3)
				{
					// An empty FXOverride falls back to the default "Shield" effect.
					this.fx = BattleManager.LoadFX((this.Data.FXOverride.Length <= 0) ? "Shield" : this.Data.FXOverride, base.TargetCharacter.GetWorldObject(), "b_Origin", string.Empty);
				}
			}
		}
	}
}
