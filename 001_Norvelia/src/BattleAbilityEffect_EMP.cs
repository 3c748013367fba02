/*
 * Damages each Robot target by Potency in ExecuteLogic and records it. When the owning ability's
 * visual impact fires, every recorded target is stunned with BaseValue truncated to int and shown
 * a localized floating text, the list is cleared, and the camera shakes once. Non-robots are
 * neither damaged nor stunned. Init and Remove pair the visual-impact subscription.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using TorlaNex.MightAndMayhem.Client.Models;

public class BattleAbilityEffect_EMP : BattleAbilityEffect
{
	List<CharacterManager> targets = new List<CharacterManager>();

	public BattleAbilityEffect_EMP()
	{

	}

	public override void Init( BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect )
	{
		base.Init( ability, abilityEffect );
		targets.Clear();
		BattleEvents.OnVisualImpact += OnVisualImpact;
	}

	public override void Remove()
	{
		base.Remove();
		targets.Clear();
		BattleEvents.OnVisualImpact -= OnVisualImpact;
	}

	public override void ExecuteLogic( CharacterManager target )
	{
		base.ExecuteLogic( target );

		if ( targets.Contains( target ) )
		{
			return;
		}
		
		if ( target == null )
		{
			return;
		}

		// The race check comes from the base character, so only robots get the damage and the stun
		// that follows.
		if ( target.CachedCharacter.GetBaseCharacter().CharacterRace != CharacterRaces.Robot )
		{
			return;
		}

		target.ApplyDamage( this, Potency, QueuedTextTriggers.OnVisualImpact );
		
		targets.Add( target );
	}

	void OnVisualImpact( BattleAbility ability, CharacterManager target )
	{
		if ( SourceAbility == null )
		{
			return;
		}

		if ( SourceAbility != ability )
		{
			return;
		}

		if ( targets.Count == 0 )
		{
			return;
		}
		
		foreach( var t in targets )
		{
			if ( t == null )
			{
				continue;
			}

			// The stun is applied at the impact, after the damage already dealt in ExecuteLogic.
			t.ApplyEffect( this, EffectTypes.Stun, 5095, (int)BaseValue, 0, true, true, true );

			BattleHUD.ShowFloatingText( t, Localization.GetString( 4821 ), QueuedTextTriggers.Immediate );
		}

		targets.Clear();

		BattleCamera.ShakeCamera( 2f, 0.35f );
	}
}
