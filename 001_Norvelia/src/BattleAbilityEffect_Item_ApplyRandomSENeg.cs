/*
 * Collects the enemies hit by the wearer's damage and, at the next visual impact, gives each of
 * them one randomly chosen negative status effect. OnDamageApplied keeps only the wearer's
 * non-Pursue hits on another team and calls Activate with the hit character. ExecuteLogic records
 * that character once in targets. OnVisualImpact rolls once per recorded character and then
 * empties the list.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;
using System.Collections.Generic;
using TorlaNex.AppUtilities;
using System.Linq;

public class BattleAbilityEffect_Item_ApplyRandomSENeg : BattleAbilityEffect
{
	#region Members
	/// <summary>
	/// Characters waiting for a status roll. It holds no duplicates and is emptied after each
	/// visual impact.
	/// </summary>
	List<CharacterManager> targets = new List<CharacterManager>();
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
		
		// The duplicate check limits a character hit several times to a single roll.
		if (targets.Contains(target)) return;
		
		targets.Add(target);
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
	
	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		if (targets.Count == 0) return;
		
		foreach(CharacterManager character in targets)
		{	
			if (character == null) continue;
			
			// Scales the random float by 7 and floors it, so 0.5 gives 3.5, floored to 3, which is
			// Poison. A result of 0, or any value outside 1 to 6, falls to default and applies
			// Stun.
			int num = UnityEngine.Mathf.FloorToInt(BattleManager.Instance.GetRandomFloat() * 7.0f);
			switch(num)
			{
				case 1:
					// Wet's value is half the lower of current and full power, floored, so 30 and
					// 40 give 15.
					character.ApplyEffect(this, EffectTypes.Wet, 5089, 2, UnityEngine.Mathf.FloorToInt(System.Math.Min(character.CachedCharacter.CurrentPower, character.CachedCharacter.Power) * .5f), true);
					break;
				case 2:
					character.ApplyEffect(this, EffectTypes.Numb, 5090, 2, .5f, true);
					break;
				case 3:
					character.ApplyEffect(this, EffectTypes.Poison, 5091, 4, Potency, true);
					break;
				case 4:
					character.ApplyEffect(this, EffectTypes.DebuffDamage, 5092, 1, 0.0f, true);
					break;
				case 5:
					character.ApplyEffect(this, EffectTypes.Silence, 5093, 2, .5f, true);
					break;
				case 6:
					character.ApplyEffect(this, EffectTypes.DebuffPhysicalResist, 5094, 2, .0f, true);
					break;
				default:
					character.ApplyEffect(this, EffectTypes.Stun, 5095, 2, .0f, true);
					break;
			}
		}
		
		targets.Clear();
	}
	#endregion
}
