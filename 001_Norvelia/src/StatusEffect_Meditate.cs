/*
 * Raises its target's PowerMod by the floored Potency per stack, up to three stacks. It ends when
 * the target completes a non-reaction ability in a turn after the one it was added in, or when the
 * target is defeated. A re-application never creates a second instance; it adds a stack and that
 * stack's power here.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect_Meditate : StatusEffect
{
	public override void Init()
	{
		base.Init();

		BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;

		BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;

		BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
	}

	public override void Activate()
	{
		base.Activate();

		if (TargetCharacter == null)
		{
			return;
		}

		// For example, Potency 2.7 with 2 stacks adds 2 * 2 = 4. Remove subtracts the same
		// product, so PowerMod returns to its prior value only if Potency and Stacks match at both
		// points.
		TargetCharacter.CachedCharacter.PowerMod += UnityEngine.Mathf.FloorToInt(Potency) * Stacks;
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;

		BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;

		BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;

		if (TargetCharacter == null)
		{
			return;
		}

		TargetCharacter.CachedCharacter.PowerMod -= UnityEngine.Mathf.FloorToInt(Potency) * Stacks;
	}

	protected override string IconId()
	{
		return "iS25";
	}

	private void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
	{
		if (model.Type != Data.Type)
		{
			return;
		}

		if (model.Target != Data.Target)
		{
			return;
		}

		cancelApplication = true;

		// At three stacks the re-application is still cancelled but adds nothing.
		if (Stacks >= 3)
		{
			return;
		}

		++Stacks;

		TargetCharacter.CachedCharacter.PowerMod += UnityEngine.Mathf.FloorToInt(Data.Potency);
	}

	private void OnAbilityAnimationComplete(BattleAbility ability)
	{
		if (TargetCharacter == null)
		{
			return;
		}

		if (ability == null)
		{
			return;
		}

		if (ability.SourceCharacter != TargetCharacter)
		{
			return;
		}

		if (ability.Type == AbilityTypes.Reaction)
		{
			return;
		}

		if (AddedThisTurn)
		{
			return;
		}

		TargetCharacter.RemoveEffect(this);
	}

	private void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
	{
		if (TargetCharacter == null)
		{
			return;
		}

		if (TargetCharacter != character)
		{
			return;
		}

		TargetCharacter.RemoveEffect(this);
	}
}
