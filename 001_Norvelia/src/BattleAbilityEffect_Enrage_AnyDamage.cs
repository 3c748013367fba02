/*
 * Gives the owning character a Buff worth a quarter of its Power every time it is damaged, whether
 * the damage arrives through a local effect or through the remote damage event. Each hit makes its
 * own ApplyEffect call. Init and Remove pair both subscriptions.
 */
using System.Collections.Generic;

using TorlaNex.MightAndMayhem.Client.Models;

public class BattleAbilityEffect_Enrage_AnyDamage : BattleAbilityEffect
{
	public BattleAbilityEffect_Enrage_AnyDamage()
	{

	}

	public override void Init( BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect )
	{
		base.Init( ability, abilityEffect );

		BattleEvents.OnDamageApplied += OnDamageApplied;
		BattleEvents.OnRemoteDamageApplied += OnRemoteDamageApplied;
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnDamageApplied -= OnDamageApplied;
		BattleEvents.OnRemoteDamageApplied -= OnRemoteDamageApplied;
	}

	void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string type, float value)
	{
		if ( SourceCharacter == null )
		{
			return;
		}

		if ( SourceCharacter != target )
		{
			return;
		}

		// Power is read at each hit, so Power 80 gives 20 per hit, and any later change to Power
		// changes the buffs that follow.
		SourceCharacter.ApplyEffect( this, EffectTypes.Buff, 5106, 1, SourceCharacter.CachedCharacter.Power * 0.25f, false, true, true );
	}

	void OnRemoteDamageApplied( string source, int sourceLanguageId, CharacterManager target, float value )
	{
		if ( SourceCharacter == null )
		{
			return;
		}

		if ( SourceCharacter != target )
		{
			return;
		}

		SourceCharacter.ApplyEffect( this, EffectTypes.Buff, 5106, 1, SourceCharacter.CachedCharacter.Power * 0.25f, false, true, true );
	}
}
