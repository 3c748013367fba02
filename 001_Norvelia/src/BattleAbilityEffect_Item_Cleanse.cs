/*
 * At each round start, removes one random negative, dispellable status effect from the living
 * wearer. OnRoundStartIn calls Activate on the wearer. ExecuteLogic gathers the eligible effects,
 * picks one with the battle's random float and shows a floating text.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;
using System.Collections.Generic;
using TorlaNex.AppUtilities;

public class BattleAbilityEffect_Item_Cleanse : BattleAbilityEffect
{
	#region Initalization
	public override void Init (BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init (ability, abilityEffect);
		
		BattleEvents.OnRoundStartIn += OnRoundStartIn;
	}
	
	public override void Remove ()
	{
		base.Remove ();
		
		BattleEvents.OnRoundStartIn -= OnRoundStartIn;
	}
	#endregion
	
	#region Logic
	public override void ExecuteLogic (CharacterManager target)
	{
		base.ExecuteLogic (target);
		
		if (SourceCharacter == null) return;
		if (SourceCharacter.CachedCharacter.IsDead) return;
		
		// Candidates are gathered first, and the removal happens only after the loop over
		// ActiveEffects ends.
		List<StatusEffect> effects = new List<StatusEffect>();
		
		foreach(StatusEffect effect in SourceCharacter.ActiveEffects)
		{
			if (!effect.Data.IsNegative) continue;
			if (!effect.Data.IsDispellable) continue;
			
			effects.Add(effect);
		}
		
		if (effects.Count <= 0) return;
		
		// The index is floor(random * count), so with 3 candidates a float of 0.7 gives 2.1 and
		// picks index 2.
		SourceCharacter.RemoveEffect(effects[UnityEngine.Mathf.FloorToInt(BattleManager.Instance.GetRandomFloat() * effects.Count)]);
		
		BattleHUD.ShowFloatingText(SourceCharacter, Localization.GetString(4818), QueuedTextTriggers.Immediate);
	}
	
	private void OnRoundStartIn(int AccountRefID)
	{
		if (SourceCharacter == null) return;
		
		Activate(SourceCharacter, true);
	}
	#endregion
}
