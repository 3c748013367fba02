/*
 * Sets happened when executed, and calls Activate whenever the owning character takes damage.
 * While happened is set, whichever of the next visual impact or animation-complete event arrives
 * first clears the flag and gives the owner a Buff worth a quarter of its Power, so one execution
 * yields at most one buff. Init and Remove pair all three subscriptions.
 */
using System.Collections.Generic;

public class BattleAbilityEffect_Enrage : BattleAbilityEffect
{
	public BattleAbilityEffect_Enrage()
	{

	}

	public override void Init( BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect )
	{
		base.Init( ability, abilityEffect );

		BattleEvents.OnDamageApplied += OnDamageApplied;
		BattleEvents.OnVisualImpact += OnVisualImpact;
		BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnDamageApplied -= OnDamageApplied;
		BattleEvents.OnVisualImpact -= OnVisualImpact;
		BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
	}

	public override void ExecuteLogic( CharacterManager target )
	{
		base.ExecuteLogic( target );

		happened = true;
	}

	void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float amount )
	{
		if ( SourceCharacter == null )
		{
			return;
		}

		if ( SourceCharacter != target )
		{
			return;
		}

		Activate();
	}

	void OnVisualImpact( BattleAbility ability, CharacterManager target)
	{
		// Neither handler checks which ability or target raised the event, only whether a buff is
		// pending.
		if ( !happened )
		{
			return;
		}

		// Cleared before the owner null check, so a missing owner still uses up the pending buff.
		happened = false;

		if ( SourceCharacter == null )
		{
			return;
		}

		// Example: Power 200 gives a buff value of 50, and the preceding int argument is passed as
		// 1.
		SourceCharacter.ApplyEffect( this, TorlaNex.MightAndMayhem.Client.Models.EffectTypes.Buff, 5106, 1, SourceCharacter.CachedCharacter.Power * 0.25f, false, true, true );
	}

	void OnAbilityAnimationComplete( BattleAbility ability )
	{
		if ( !happened )
		{
			return;
		}

		happened = false;

		if ( SourceCharacter == null )
		{
			return;
		}

		SourceCharacter.ApplyEffect( this, TorlaNex.MightAndMayhem.Client.Models.EffectTypes.Buff, 5106, 1, SourceCharacter.CachedCharacter.Power * 0.25f, false, true, true );
	}
}
