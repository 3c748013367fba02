/*
 * Cancels a hit that would take the owning character to zero health or below by setting the ref
 * damage amount to zero during allocation, and shows a localized floating text. It is skipped
 * while the owner has IncreaseAICooldown, and when WillExecute declines the target.
 */
using System.Collections.Generic;

public class BattleAbilityEffect_DraculasBlood : BattleAbilityEffect
{
	public BattleAbilityEffect_DraculasBlood()
	{

	}

	public override void Init( BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect )
	{
		base.Init( ability, abilityEffect );

		BattleEvents.OnDamageAllocation += OnDamageAllocation;
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnDamageAllocation -= OnDamageAllocation;
	}

	void OnDamageAllocation(BattleAbilityEffect effect, CharacterManager target, string damageType, ref float amount )
	{
		if ( SourceCharacter == null )
		{
			return;
		}

		if ( SourceCharacter != target )
		{
			return;
		}

		// Example: at 120 health, a 150 hit gives -30 and is cancelled, a hit of exactly 120 gives
		// 0 and is also cancelled, and a 100 hit leaves 20 and passes unchanged.
		if ( SourceCharacter.CachedCharacter.CurrentHealth - amount > 0 )
		{
			return;
		}

		if ( SourceCharacter.HasStatusEffect( TorlaNex.MightAndMayhem.Client.Models.EffectTypes.IncreaseAICooldown ) )
		{
			return;
		}

		if ( !WillExecute( target ) )
		{
			return;
		}

		amount = 0;

		BattleHUD.ShowFloatingText( SourceCharacter, Localization.GetString( 4822 ), QueuedTextTriggers.OnVisualImpact );
	}
}
