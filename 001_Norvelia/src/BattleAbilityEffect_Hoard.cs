/*
 * Adds unspent action points to the hero's StoredAP at the end of its team's round. OnRoundEndIn
 * checks the team, and that some AP remain, before it calls Activate. ExecuteLogic then adds up to
 * Multiplier points, bounded by BattleManager.Instance.AP, and shows the stored amount.
 */
using System;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

/// <summary>
/// Stores unused action points for the hero at the end of the turn.
/// </summary>
[System.Serializable, UsedImplicitly]
public class BattleAbilityEffect_Hoard : BattleAbilityEffect
{
	public override void Init (BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init (ability, abilityEffect);

		//Ser up global events
		BattleEvents.OnRoundEndIn += OnRoundEndIn;
	}
	
	public override void Remove ()
	{
		base.Remove ();

		//Remove global events
		BattleEvents.OnRoundEndIn -= OnRoundEndIn;
	}

	public override void ExecuteLogic (CharacterManager target)
	{
		base.ExecuteLogic (target);

		if (SourceCharacter == null)
		{
			return;
		}

		// The cap is the truncated Multiplier. With a Multiplier of 2.7 and 5 AP left, 2 points
		// are stored; with 1 AP left, 1 point is stored.
		var amount = Mathf.Min((int)Multiplier, BattleManager.Instance.AP); 

		SourceCharacter.CachedAccount.StoredAP += amount;

		BattleHUD.ShowFloatingText(SourceCharacter, Localization.GetString(4812, amount), QueuedTextTriggers.OnAbilityComplete);
	}

	private void OnRoundEndIn(int AccountRefID)
	{
		// AccountRefID is compared with TeamId, so only the owner's team ending its round stores
		// points.
		if (TeamId != AccountRefID)
		{
			return;
		}

		// With no AP left there would be nothing to store, so Activate is skipped.
		if (BattleManager.Instance.AP <= 0)
		{
			return;
		}

		Activate (null, true, false);
	}
}
