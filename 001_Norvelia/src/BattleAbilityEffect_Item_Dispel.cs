/*
 * Strips one random beneficial, dispellable status effect from an enemy the wearer damages.
 * OnDamageApplied keeps only the wearer's non-Pursue hits on another team and calls Activate with
 * the hit character. ExecuteLogic collects that character's positive dispellable effects, removes
 * one chosen by the battle's random float, and queues a floating text for the visual impact.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;
using System.Collections.Generic;
using TorlaNex.AppUtilities;

public class BattleAbilityEffect_Item_Dispel : BattleAbilityEffect
{
	#region Initialization
	public override void Init (BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init (ability, abilityEffect);
		
		BattleEvents.OnDamageApplied += OnDamageApplied;
	}
	
	public override void Remove ()
	{
		base.Remove ();
		
		BattleEvents.OnDamageApplied -= OnDamageApplied;
	}
	#endregion
	
	#region Logic
	public override void ExecuteLogic (CharacterManager target)
	{
		base.ExecuteLogic (target);
		
		List<StatusEffect> effects = new List<StatusEffect>();
		
		foreach(StatusEffect effect in target.ActiveEffects)
		{
			// Negative effects are skipped here, so only buffs are candidates, the reverse of the
			// Cleanse item.
			if (effect.Data.IsNegative) continue;
			if (!effect.Data.IsDispellable) continue;
			
			effects.Add(effect);
		}
		
		if (effects.Count <= 0) return;
		
		// With 4 candidates and a random float of 0.3, floor(1.2) picks index 1.
		target.RemoveEffect(effects[UnityEngine.Mathf.FloorToInt(BattleManager.Instance.GetRandomFloat() * effects.Count)]);
		
		BattleHUD.ShowFloatingText(target, Localization.GetString(4825), QueuedTextTriggers.OnVisualImpact);
	}
	
	private void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float amount)
	{
		if (effect == null) return;
		
		if (effect.SourceAbility != null &&
			effect.SourceAbility.Type == AbilityTypes.Pursue) return;
		
		if (SourceCharacter == null) return;
		if (SourceCharacter != effect.SourceCharacter) return;
		
		if (target == null) return;
		if (TeamId == target.TeamId) return;
		
		Activate(target, true);
	}
	#endregion
}
