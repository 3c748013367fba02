using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;

/// <summary>
/// Grants action points at the start of each round of its own team, without needing a target.
/// </summary>
public class BattleAbilityEffect_Battery : BattleAbilityEffect
{
	public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		// Subscribe to the round start event
		BattleEvents.OnRoundStartOut += OnRoundStartOut;
	}

	public override void Remove()
	{
		base.Remove();

		// De-activate the round start event
		BattleEvents.OnRoundStartOut -= OnRoundStartOut;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		// Increase our AP
		BattleManager.Instance.AP += (int)BaseValue;

		// Show the effect
		if (SourceCharacter == null)
		{
			return;
		}

		BattleHUD.ShowFloatingText(SourceCharacter, Localization.GetString(4812, (int)BaseValue), QueuedTextTriggers.Immediate);
	}

	private void OnRoundStartOut(int AccountRefID)
	{
		if (TeamId != AccountRefID)
		{
			return;
		}

		// Set off the effect
		Activate(null, true, false);
	}
}
