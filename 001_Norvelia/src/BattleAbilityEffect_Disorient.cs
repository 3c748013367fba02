/*
 * Keeps a list of characters hit by this effect and removes each one again when the owning
 * ability's visual impact reaches it. Init subscribes to the visual-impact event, Remove
 * unsubscribes, and both clear the list.
 */
using System;
using System.Collections.Generic;

public class BattleAbilityEffect_Disorient : BattleAbilityEffect
{
	List<CharacterManager> targets = new List<CharacterManager>();

	public BattleAbilityEffect_Disorient()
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

		if (targets.Contains(target))
		{
			return;
		}

		targets.Add(target);
	}
	
	void OnVisualImpact( BattleAbility ability, CharacterManager target )
	{
		if ( SourceAbility == null )
		{
			return;
		}

		// Impacts from other abilities are ignored, so only this effect's own ability removes
		// entries.
		if ( SourceAbility != ability )
		{
			return;
		}

		if ( targets.Count == 0 )
		{
			return;
		}

		if ( !targets.Contains( target ) )
		{
			return;
		}

		targets.Remove( target );
	}
}
