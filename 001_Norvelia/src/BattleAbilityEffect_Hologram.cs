/*
 * When the hero's character is loaded, turns it into a copy of a random enemy. OnCharacterLoaded
 * reacts only to the hero itself. It stops if a Hologram_Intro effect is already present or the
 * battle has ended. Otherwise it strips all of the hero's effects, picks a random CharacterID from
 * the other teams and applies Hologram_Intro carrying that ID.
 */
using System;
using System.Linq;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

/// <summary>
/// Hologram
///
/// Copies an enemy character on the hero
/// </summary>
[System.Serializable, UsedImplicitly]
public class BattleAbilityEffect_Hologram : BattleAbilityEffect
{
	public override void Init (BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init (ability, abilityEffect);

		BattleEvents.OnCharacterLoaded += OnCharacterLoaded;
	}
	
	public override void Remove ()
	{
		base.Remove ();
		
		//Remove global events
		BattleEvents.OnCharacterLoaded -= OnCharacterLoaded;

	}

	/// <summary>
	/// All the work happens in the load handler, so this adds nothing to the base.
	/// </summary>
	public override void ExecuteLogic (CharacterManager target)
	{
		base.ExecuteLogic (target);
	}

	private void OnCharacterLoaded(CharacterManager character)
	{
		if (SourceCharacter == null)
		{
			return;
		}
		
		if (SourceCharacter != character)
		{
			return;
		}
		
		//Don't copy when it's the first copy.
		if (SourceCharacter.HasStatusEffect(EffectTypes.Hologram_Intro))
		{
			return;
		}
		
		if (BattleSystem.CurrentBattle.BattleEnded)
		{
			return;
		}
		
		// This runs only after the checks above, so a hero already carrying the intro effect keeps
		// its effects.
		SourceCharacter.RemoveAllEffects();
		
		// Duplicates stay in this list, so an ID that appears twice is twice as likely to be
		// picked.
		var characters = BattleManager.Instance.CharacterManagers.Where(cm => { return cm.TeamId != SourceCharacter.TeamId; }).Select(cm => cm.CachedCharacter.CharacterID).ToList();
		
		if (characters.Count == 0)
		{
			return;
		}
		
		// With 3 enemies, a roll of 0.7 gives FloorToInt(2.1), which is index 2.
		var index = UnityEngine.Mathf.FloorToInt(BattleManager.Instance.GetRandomFloat() * characters.Count);
		var characterId = characters[index];
		
		// The chosen CharacterID goes in the argument where other effects pass a potency. While
		// Hologram_Intro stays on the hero, later loads stop at the check above.
		SourceCharacter.ApplyEffect(this, EffectTypes.Hologram_Intro, 5112, -1, characterId, false, false, true, "iS52", "Hologram_Intro");
	}
}
