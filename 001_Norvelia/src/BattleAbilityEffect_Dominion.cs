using System;
using System.Collections.Generic;

/// <summary>
/// On execution, sets MaximumActivationsThisRound to zero on every active ability of the owning
/// character. Afterwards it calls Activate whenever that character activates any ability that is
/// not an ActionMeterBoost. The activation handler is subscribed in Init and removed in Remove.
/// </summary>
public class BattleAbilityEffect_Dominion : BattleAbilityEffect
{
	public BattleAbilityEffect_Dominion()
	{
		
	}

	public override void Init( BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect )
	{
		base.Init( ability, abilityEffect );

		BattleEvents.OnAbilityActivated += OnAbilityActivated;
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnAbilityActivated -= OnAbilityActivated;
	}

	public override void ExecuteLogic( CharacterManager target )
	{
		base.ExecuteLogic( target );

		// Without an owner there are no abilities to limit, so execution stops after the base
		// logic.
		if ( SourceCharacter == null )
		{
			return;
		}

		foreach ( var ability in SourceCharacter.ActiveAbilities )
		{
			// Each of the owner's abilities has its per-round limit written to zero.
			ability.MaximumActivationsThisRound = 0;
		}
	}

	void OnAbilityActivated( BattleAbility ability, CharacterManager target, ref bool ignoreEffects )
	{
		if ( ability == null )
		{
			return;
		}

		if ( SourceCharacter == null )
		{
			return;
		}

		if ( ability.Type == TorlaNex.MightAndMayhem.Client.Models.AbilityTypes.ActionMeterBoost )
		{
			return;
		}

		if ( ability.SourceCharacter != SourceCharacter )
		{
			return;
		}

		Activate();
	}
}
