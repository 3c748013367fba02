/*
 * Gives the wearer a ShaderSwap effect tied to an enemy it hits that is no larger than itself, and
 * draws a hologram shader while that effect lasts. OnDamageApplied records the hit character in
 * cachedSource and calls Activate on the wearer, and ExecuteLogic sets happened. After the
 * ability's animation, OnAbilityAnimationComplete applies ShaderSwap carrying the enemy's
 * CharacterID and turns the shader on. At battle start the shader is set again if
 * HasStatusEffect(Hologram, 5112) holds, and it is removed when the wearer's ShaderSwap effect
 * ends.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;

public class BattleAbilityEffect_Item_Hologram : BattleAbilityEffect
{
	#region Members
	/// <summary>
	/// The last enemy that qualified. It is read when the animation completes.
	/// </summary>
	CharacterManager cachedSource;
	#endregion
	
	#region Initialization
	public override void Init (BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init (ability, abilityEffect);
		
		BattleEvents.OnBattleStartIn += OnBattleStartIn;
		BattleEvents.OnDamageApplied += OnDamageApplied;
		BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
		BattleEvents.OnStatusEffectRemoved += OnStatusEffectRemoved;
	}
	
	public override void Remove ()
	{
		base.Remove ();
		
		BattleEvents.OnBattleStartIn -= OnBattleStartIn;
		BattleEvents.OnDamageApplied -= OnDamageApplied;
		BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
		BattleEvents.OnStatusEffectRemoved -= OnStatusEffectRemoved;
	}
	#endregion
	
	#region Logic
	public override void ExecuteLogic (CharacterManager target)
	{
		base.ExecuteLogic (target);
		
		happened = true;
	}
	
	private void OnBattleStartIn()
	{
		if (SourceCharacter == null) return;
		if (!SourceCharacter.HasStatusEffect(EffectTypes.Hologram, 5112)) return;
		
		LoadFX();
	}
	
	private void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float amount)
	{
		if (effect == null) return;
		
		if (effect.SourceAbility != null &&
			effect.SourceAbility.Type == AbilityTypes.Pursue) return;
		
		if (effect.SourceCharacter == null) return;
		if (SourceCharacter != effect.SourceCharacter) return;
		
		if (target == null) return;
		
		// A target larger than the wearer is skipped, while a target of equal size still
		// qualifies.
		if (target.CachedCharacter.GetBaseCharacter().Size > SourceCharacter.CachedCharacter.GetBaseCharacter().Size) return;
		
		if (TeamId == target.TeamId) return;
		
		cachedSource = target;
		Activate(SourceCharacter, true);
	}
	
	private void OnAbilityAnimationComplete(BattleAbility ability)
	{
		if (!happened) return;
		
		happened = false;
		
		if (cachedSource == null) return;
		if (SourceCharacter == null) return;
		
		UnityEngine.Debug.Log(string.Format("Applying Hologram! Original [{0}]  New [{1}]", SourceCharacter.CachedCharacter.GetName(), cachedSource.CachedCharacter.GetName()));
		
		// The int cast of BaseValue truncates, so 2.9 becomes 2.
		SourceCharacter.ApplyEffect(this, EffectTypes.ShaderSwap, 5112, (int)BaseValue, cachedSource.CachedCharacter.CharacterID, false);
		
		LoadFX();
	}
	
	private void OnStatusEffectRemoved(StatusEffect effect)
	{
		if (effect == null) return;
		
		if (effect.TargetCharacter != SourceCharacter) return;
		
		if (effect.Data.Type != EffectTypes.ShaderSwap) return;
		
		CharacterShaderSwap.Remove(SourceCharacter, ShaderSwapTypes.Hologram);
	}
	
	private void LoadFX()
	{
		if (SourceCharacter == null) return;
		// The shader is set only once the wearer has a world object.
		if (SourceCharacter.GetWorldObject() == null) return;
		
		CharacterShaderSwap.Set(SourceCharacter, ShaderSwapTypes.Hologram);
	}
	#endregion
}
