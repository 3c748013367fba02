/*
 * Lets the owning character evade single-target abilities from the other team. When such an
 * ability is activated against the owner and every check passes, happened is set. Then either
 * ignoreEffects is raised and BattleEvents.AbilityEvaded fires, or, if another handler had already
 * raised ignoreEffects, the floating text is suppressed instead. The next visual impact on the
 * owner shows the localized evade text unless it is suppressed, and resets both flags. Init and
 * Remove pair both subscriptions.
 */
using System;
using System.Collections.Generic;

public class BattleAbilityEffect_Evade : BattleAbilityEffect
{
	/// <summary>
	/// Set when ignoreEffects was already true at activation, so no evade text is shown for that
	/// hit, and cleared at the next impact on the owner.
	/// </summary>
	bool ignoreFloatingText = false;

	public BattleAbilityEffect_Evade()
	{

	}

	public override void Init( BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect )
	{
		base.Init( ability, abilityEffect );

		ignoreFloatingText = false;

		BattleEvents.OnVisualImpact += OnVisualImpact;
		BattleEvents.OnAbilityActivated += OnAbilityActivated;
	}

	public override void Remove()
	{
		base.Remove();

		ignoreFloatingText = false;

		BattleEvents.OnVisualImpact -= OnVisualImpact;
		BattleEvents.OnAbilityActivated -= OnAbilityActivated;
	}

	public override void ExecuteLogic( CharacterManager target )
	{
		base.ExecuteLogic( target );
	}

	void OnVisualImpact( BattleAbility ability, CharacterManager target )
	{
		if ( SourceCharacter == null )
		{
			return;
		}

		if ( target != SourceCharacter )
		{
			return;
		}

		// Only an impact that follows a successful evade shows the text, and other hits on the
		// owner are ignored here.
		if ( !happened )
		{
			return;
		}

		if ( !ignoreFloatingText )
		{
			BattleHUD.ShowFloatingText( SourceCharacter, Localization.GetString( StringIds.Evade ), QueuedTextTriggers.Immediate );
		}

		ignoreFloatingText = false;
		happened = false;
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

		if ( SourceCharacter != target )
		{
			return;
		}

		// Abilities from the owner's own team are never evaded.
		if ( SourceCharacter.TeamId == ability.TeamId )
		{
			return;
		}

		if ( ability.IsBattleBoost )
		{
			return;
		}

		if ( !ability.IsSingleTarget )
		{
			return;
		}

		if ( ability.Type == TorlaNex.MightAndMayhem.Client.Models.AbilityTypes.ActionMeterBoost )
		{
			return;
		}

		// An owner under IncreaseAICooldown cannot evade.
		if ( SourceCharacter.HasStatusEffect( TorlaNex.MightAndMayhem.Client.Models.EffectTypes.IncreaseAICooldown ) )
		{
			return;
		}

		// An attacker with an ability carrying CannotBeEvaded blocks the evade, unless that
		// attacker has IncreaseAICooldown, which turns the block off.
		if ( ability.SourceCharacter != null && ability.SourceCharacter.HasAbilityWithEffect( TorlaNex.MightAndMayhem.Client.Models.EffectTypes.CannotBeEvaded ) && !ability.SourceCharacter.HasStatusEffect( TorlaNex.MightAndMayhem.Client.Models.EffectTypes.IncreaseAICooldown ) )
		{
			return;
		}

		// WillExecute is consulted only after all the rule checks above have passed.
		if ( !WillExecute( target ) )
		{
			return;
		}

		happened = true;

		UnityEngine.Debug.Log( string.Format( "Ability [{0}] was Evaded by [{1}] Guid [{2}]!", Localization.GetString( ability.AbilityData.NameId ), target.CachedCharacter.GetName(), target.BattleCharacterGuid.ToString() ) );

		//Stop the original ability from applying effects or dealing damage
		if ( ignoreEffects )
		{
			// ignoreEffects was already raised elsewhere, so AbilityEvaded is not fired again and
			// only the text is suppressed.
			ignoreFloatingText = true;
		}
		else
		{
			ignoreEffects = true;

			BattleEvents.AbilityEvaded( ability, target );
		}
	}
}
