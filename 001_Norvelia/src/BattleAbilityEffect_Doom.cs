/*
 * Does two jobs. It calls Activate with the attacker when the owning character takes damage from
 * an effect whose source character is on another team and whose ability is not an
 * ActionMeterBoost. Separately, targets passed to ExecuteLogic are queued, and when an ability
 * animation completes each one gets IncreaseDamageTaken with BaseValue truncated to int, after
 * which the queue is cleared. Init and Remove pair both subscriptions.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class BattleAbilityEffect_Doom : BattleAbilityEffect
{
	List<CharacterManager> targets = new List<CharacterManager>();
	
	public BattleAbilityEffect_Doom()
	{
		
	}

	public override void Init( BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect )
	{
		base.Init( ability, abilityEffect );

		targets.Clear();

		BattleEvents.OnDamageApplied += OnDamageApplied;
		BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
	}

	public override void Remove()
	{
		base.Remove();

		targets.Clear();

		BattleEvents.OnDamageApplied -= OnDamageApplied;
		BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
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

	void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float amount )
	{
		if ( effect == null )
		{
			return;
		}

		if ( effect.SourceAbility != null && effect.SourceAbility.Type == TorlaNex.MightAndMayhem.Client.Models.AbilityTypes.ActionMeterBoost )
		{
			return;
		}

		if ( effect.SourceCharacter == null )
		{
			return;
		}

		if ( SourceCharacter == null )
		{
			return;
		}

		// Here target is the damaged character, so only hits that land on the owner count.
		if ( SourceCharacter != target )
		{
			return;
		}

		// Damage from the owner's own team never triggers it.
		if ( SourceCharacter.TeamId == effect.SourceCharacter.TeamId )
		{
			return;
		}

		Activate( effect.SourceCharacter );
	}

	void OnAbilityAnimationComplete( BattleAbility ability )
	{
		// The ability argument is not compared, so the first animation to finish after
		// ExecuteLogic flushes the queue.
		if ( targets.Count == 0 )
		{
			return;
		}

		for ( int i = 0; i < targets.Count; ++i )
		{
			CharacterManager target = targets[ i ];

			target.ApplyEffect( this, TorlaNex.MightAndMayhem.Client.Models.EffectTypes.IncreaseDamageTaken, 5079, (int)BaseValue, 0, true, true, true );
		}
			
		targets.Clear();
	}
}
