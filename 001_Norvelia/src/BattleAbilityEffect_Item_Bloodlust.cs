/*
 * Gives the wearer a fresh Strengthen effect, and one more activation of the ability in use, after
 * the wearer's effect defeats a character. OnCharacterDefeated checks the kill and calls Activate.
 * ExecuteLogic sets happened, and the visual impact of the wearer's next ability consumes it.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.AppUtilities;

public class BattleAbilityEffect_Item_Bloodlust : BattleAbilityEffect
{
	#region Initialization
	public override void Init (BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);
		
		BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
		BattleEvents.OnVisualImpact += OnVisualImpact;
	}
	
	public override void Remove ()
	{
		base.Remove ();
		
		BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
		BattleEvents.OnVisualImpact -= OnVisualImpact;
	}
	#endregion
	
	#region Logic
	public override void ExecuteLogic (CharacterManager target)
	{
		base.ExecuteLogic (target);
		
		happened = true;
	}
	
	private void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
	{
		if (source == null) return;
		
		if (SourceCharacter == null) return;
		if (SourceCharacter != source.SourceCharacter) return;
		
		// No reward is recorded if the wearer is already dead.
		if (SourceCharacter.CachedCharacter.IsDead) return;
		
		if (character == null) return;
		// The defeated character must also show as dead in its cached state.
		if (!character.CachedCharacter.IsDead) return;
		
		Activate(null, true);
	}
	
	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		// Only the wearer's own ability takes the recorded kill.
		if (ability.SourceCharacter != SourceCharacter) return;
		if (!happened) return;
		
		happened = false;
		
		// Existing Strengthen effects are removed first, so the bonus replaces earlier ones
		// instead of stacking.
		SourceCharacter.RemoveAllEffectsByType(EffectTypes.Strengthen);
		SourceCharacter.ApplyEffect(this, EffectTypes.Strengthen, 5115, 1, BasePotency, false);
		
		if (BattleSystem.CurrentBattle == null) return;
		if (BattleSystem.CurrentBattle.BattleEnded) return;
		
		// The extra activation is granted only when the current AP still covers the ability's
		// cost. The Strengthen above is applied either way.
		if (ability.APCost > BattleManager.Instance.AP) return;
		
		ability.MaximumActivationsThisRound++;
		
		BattleHUD.ShowFloatingText(SourceCharacter, Localization.GetString(4851), QueuedTextTriggers.OnAbilityComplete);
	}
	#endregion
}
