/*
 * Strips every positive, dispellable status effect from the target and queues a localized floating
 * text for the visual impact.
 */
using System.Collections.Generic;

public class BattleAbilityEffect_Dispel : BattleAbilityEffect
{
	public BattleAbilityEffect_Dispel()
	{
		
	}
	
	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		// Matches are gathered first and removed in a second pass, so ActiveEffects is not changed
		// while it is being enumerated.
		List<StatusEffect> toRemove = new List<StatusEffect>();

		foreach ( var item in target.ActiveEffects )
		{
			if ( !item.Data.IsNegative && item.Data.IsDispellable )
			{
				toRemove.Add( item );
			}
		}

		foreach ( var item in toRemove )
		{
			target.RemoveEffect( item );
		}

		BattleHUD.ShowFloatingText( target, Localization.GetString( 4825 ), QueuedTextTriggers.OnVisualImpact );
	}
}
