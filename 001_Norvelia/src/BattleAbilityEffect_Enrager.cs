/*
 * Queues the targets passed to ExecuteLogic and, on the turn-end event, gives each non-null one a
 * Buff worth a quarter of its own Power, then clears the queue. Init and Remove pair the turn-end
 * subscription and clear the queue.
 */
using System;
using System.Collections.Generic;

public class BattleAbilityEffect_Enrager : BattleAbilityEffect
{
	List<CharacterManager> targets = new List<CharacterManager>();

	public BattleAbilityEffect_Enrager()
	{

	}

	public override void Init( BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect )
	{
		base.Init( ability, abilityEffect );

		targets.Clear();

		BattleEvents.OnTurnEndOut += OnTurnEndOut;
	}

	public override void Remove()
	{
		base.Remove();

		targets.Clear();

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

			// Each target's own Power is used, not the owner's, so a target with Power 120 gets
			// 30.
			target.ApplyEffect( this, TorlaNex.MightAndMayhem.Client.Models.EffectTypes.Buff, 5106, 1, target.CachedCharacter.Power * 0.25f, false, true, true );
		}

		targets.Clear();
	}
}
