/*
 * Remembers the targets passed to ExecuteLogic and, on the turn-end event, stuns each recorded
 * target that exists and is alive, using BaseValue truncated to int, then empties the list. Init
 * and Remove add and remove the defeat and turn-end handlers and clear the list. A defeat of the
 * owning character triggers Activate once, and is skipped when the player forfeited.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class BattleAbilityEffect_DischargeStun : BattleAbilityEffect
{
	List<CharacterManager> targets = new List<CharacterManager>();

	public BattleAbilityEffect_DischargeStun()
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

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		if (targets.Contains(target))
		{
			return;
		}

		targets.Add(target);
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

			// Dead targets are skipped but still cleared below, so a stun is never carried into a
			// later turn for them.
			if ( target.CachedCharacter.IsDead )
			{
				continue;
			}

			target.ApplyEffect( this, TorlaNex.MightAndMayhem.Client.Models.EffectTypes.Stun, 5095, (int)BaseValue, 0, true, true, true );
		}

		targets.Clear();
	}
}
