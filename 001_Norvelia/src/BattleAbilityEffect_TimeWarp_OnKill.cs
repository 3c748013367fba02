/*
 * Lets an ability be used once more after a kill. A defeat caused by one of the owner's effects,
 * while the owner is alive, calls Activate, and ExecuteLogic only raises the happened flag. The
 * next visual-impact event consumes that flag and adds one to the reported ability's per-round cap
 * if AP covers a single cast.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;

public class BattleAbilityEffect_TimeWarp_OnKill : BattleAbilityEffect
{
	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);
		BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
		BattleEvents.OnVisualImpact += OnVisualImpact;
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
		BattleEvents.OnVisualImpact -= OnVisualImpact;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);
		happened = true;
	}

	private void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
	{
		if (source == null)
		{
			return;
		}
		if (SourceCharacter == null)
		{
			return;
		}
		if (SourceCharacter != source.SourceCharacter)
		{
			return;
		}
		if (SourceCharacter.CachedCharacter.IsDead)
		{
			return;
		}
		if (character == null)
		{
			return;
		}
		if (!character.CachedCharacter.IsDead)
		{
			return;
		}
		Activate(null);
	}

	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		if (!happened)
		{
			return;
		}
		// Cleared before the remaining checks, so an ended battle or short AP drops the pending
		// grant instead of holding it for a later impact.
		happened = false;
		if (BattleSystem.CurrentBattle == null || BattleSystem.CurrentBattle.BattleEnded)
		{
			return;
		}
		if (ability.APCost > BattleManager.Instance.AP)
		{
			return;
		}
		ability.MaximumActivationsThisRound++;
		BattleHUD.ShowFloatingText(SourceCharacter, Localization.GetString(4851), QueuedTextTriggers.OnAbilityComplete);
	}
}
