/*
 * Applies IncreaseAICooldown (BaseValue truncated to int) to each target as soon as ExecuteLogic
 * runs. When the owning ability's visual impact fires, it shows a localized floating text over
 * every affected target at once and clears the list. Init and Remove pair the visual-impact
 * subscription, and both clear the list.
 */
using System;
using System.Collections.Generic;

public class BattleAbilityEffect_Disrupt : BattleAbilityEffect
{
	List<CharacterManager> targets = new List<CharacterManager>();

	public BattleAbilityEffect_Disrupt()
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

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		// A target already listed gets neither the status again nor a second text until an impact
		// clears the list.
		if (targets.Contains(target))
		{
			return;
		}

		target.ApplyEffect( this, TorlaNex.MightAndMayhem.Client.Models.EffectTypes.IncreaseAICooldown, 5105, (int)BaseValue, 0, true, true, true );

		targets.Add(target);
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

		// The impact's target argument is not compared, so the first matching impact shows text
		// for every recorded target.
		for ( var i = 0; i < targets.Count; ++i )
		{
			CharacterManager t = targets[ i ];

			BattleHUD.ShowFloatingText( t, Localization.GetString( 4826 ), QueuedTextTriggers.Immediate );
		}

		targets.Clear();
	}
}
