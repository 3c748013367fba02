/*
 * Finishes off an enemy whose health ratio drops to or below Multiplier after taking the wearer's
 * damage. OnDamageApplied stores the target in cachedTarget and calls Activate. ExecuteLogic sets
 * happened for a non-null target. At the next visual impact, OnVisualImpact deals damage equal to
 * the target's current health and shows the Execute text.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.AppUtilities;

public class BattleAbilityEffect_Item_Execute : BattleAbilityEffect
{	
	#region Members
	CharacterManager cachedTarget;
	#endregion
	
	#region Initialization
	public override void Init (BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init (ability, abilityEffect);
		
		BattleEvents.OnDamageApplied += OnDamageApplied;
		BattleEvents.OnVisualImpact += OnVisualImpact;
	}
	
	public override void Remove ()
	{
		base.Remove ();
		
		BattleEvents.OnDamageApplied -= OnDamageApplied;
		BattleEvents.OnVisualImpact -= OnVisualImpact;
	}
	#endregion
	
	#region Logic
	public override void ExecuteLogic (CharacterManager target)
	{
		base.ExecuteLogic (target);
		
		if (target == null) return;
		
		happened = true;
	}
	
	private void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float amount)
	{
		if (effect == null) return;
		
		// Damage dealt by this effect itself, as in OnVisualImpact, is ignored here.
		if (effect == this) return;
		
		if (SourceCharacter == null) return;
		if (SourceCharacter != effect.SourceCharacter) return;
		
		if (target == null) return;
		if (target.TeamId == TeamId) return;
		
		// With a Multiplier of 0.2, a target at 25% health is spared and one at 20% qualifies.
		if (target.CachedCharacter.CurrentHealthRatio > Multiplier) return;
		
		cachedTarget = target;
		Activate(target, true);
	}
	
	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		if (!happened) return;
		
		happened = false;
		
		if (cachedTarget == null) return;
		
		// The damage equals the current health at impact time, not at the time the hit was
		// recorded.
		cachedTarget.ApplyDamage(this, cachedTarget.CachedCharacter.CurrentHealth, QueuedTextTriggers.Immediate, true);
		
		BattleHUD.ShowFloatingText(cachedTarget, Localization.GetString(StringIds.Execute), QueuedTextTriggers.Immediate);
	}
	#endregion
}
