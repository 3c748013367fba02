/*
 * Deals Potency damage at once to each target whose base character race is Dragon, and records it.
 * When the owning ability's visual impact fires, a localized floating text is shown over each
 * recorded target and the camera shakes once. Init and Remove pair the visual-impact subscription
 * and clear the list.
 */
using System;
using System.Collections.Generic;

using TorlaNex.MightAndMayhem.Client.Models;

public class BattleAbilityEffect_DragonsBane : BattleAbilityEffect
{
	List<CharacterManager> targets = new List<CharacterManager>();

	public BattleAbilityEffect_DragonsBane()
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

		// Non-dragons take no damage and are not recorded, so an impact with only non-dragon
		// targets finds an empty list and skips both the text and the shake.
		if ( target.CachedCharacter.GetBaseCharacter().CharacterRace != CharacterRaces.Dragon )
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
		
		foreach ( var t in targets )
		{
			if ( t == null )
			{
				continue;
			}

			BattleHUD.ShowFloatingText( t, Localization.GetString( 4821 ), QueuedTextTriggers.Immediate );
		}

		targets.Clear();

		// Runs once per impact that had recorded targets, not once per target.
		BattleCamera.ShakeCamera( 2f, 0.35f );
	}
}
