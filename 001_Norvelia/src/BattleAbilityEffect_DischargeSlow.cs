/*
 * Records characters hit by this effect and, when the turn-end event fires, applies
 * IncreaseFlyingActionMeterSpeed with BaseValue (truncated to int) to each recorded target that
 * exists and is alive. Init subscribes to the defeat and turn-end events, Remove unsubscribes, and
 * both clear the list. When the owning character is defeated, Activate runs once unless the player
 * forfeited.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class BattleAbilityEffect_DischargeSlow : BattleAbilityEffect
{
	/// <summary>
	/// Pending targets, each held at most once until OnTurnEndOut applies the effect and clears the
	/// list.
	/// </summary>
	List<CharacterManager> targets = new List<CharacterManager>();

	public BattleAbilityEffect_DischargeSlow()
	{

	}

	public override void Init( BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect )
	{
		base.Init( ability, abilityEffect );
		targets.Clear();
		BattleEvents.OnClientCharacterDefeated += OnClientCharacterDefeated;
		BattleEvents.OnTurnEndOut += OnTurnEndOut;
	}

	public override void Remove()
	{
		base.Remove();
		targets.Clear();
		BattleEvents.OnClientCharacterDefeated -= OnClientCharacterDefeated;
		BattleEvents.OnTurnEndOut -= OnTurnEndOut;
	}

	public override void ExecuteLogic( CharacterManager target )
	{
		base.ExecuteLogic( target );

		if ( targets.Contains( target ) )
		{
			return;
		}

		targets.Add( target );
	}

	void OnClientCharacterDefeated( CharacterManager character )
	{
		if ( SourceCharacter == null )
		{
			return;
		}

		if ( SourceCharacter != character )
		{
			return;
		}

		if ( BattleManager.Instance.PlayerForfeited )
		{
			return;
		}

		// The flag is set before Activate, so repeated defeat events do nothing while it stays
		// set.
		if ( happened )
		{
			return;
		}

		happened = true;
		
		Activate();
	}

	void OnTurnEndOut()
	{
		if ( targets.Count == 0 )
		{
			return;
		}

		for ( var i = 0; i < targets.Count; ++i )
		{
			CharacterManager target = targets[i];

			if ( target == null )
			{
				continue;
			}

			// Dead targets are skipped here and then dropped by the Clear below, so they never get
			// the delayed effect.
			if ( target.CachedCharacter.IsDead )
			{
				continue;
			}

			target.ApplyEffect( this, TorlaNex.MightAndMayhem.Client.Models.EffectTypes.IncreaseFlyingActionMeterSpeed, 5092, (int)BaseValue, 0, true, true, true );
		}

		targets.Clear();
	}
}
