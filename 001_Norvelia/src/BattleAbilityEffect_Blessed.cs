using System.Collections.Generic;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;

/// <summary>
/// Revives the team through a self-launched ability when the source dies as the last member of its
/// team still alive.
/// </summary>
public class BattleAbilityEffect_Blessed : BattleAbilityEffect
{
	public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		// Subscribe to the defeated event
		BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
	}

	public override void Remove()
	{
		base.Remove();

		// De-activate the defeated event
		BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		// Make sure we have a source character
		if (SourceCharacter == null)
		{
			return;
		}

		// Make sure we are dead
		if (SourceCharacter.CachedCharacter.IsDead == false)
		{
			return;
		}

		// Do we have any living team mates?
		bool hasLivingTeam = false;

		foreach(CharacterManager characterManager in BattleManager.Instance.CharacterManagers)
		{
			if (characterManager == null)
			{
				continue;
			}

			// The source itself is dead by now, so only another living member of the team can stop
			// the summon.
			if (characterManager.TeamId != TeamId)
			{
				continue;
			}

			if (characterManager.CachedCharacter.IsDead == true)
			{
				continue;
			}

			hasLivingTeam = true;
			break;
		}

		if (hasLivingTeam == true)
		{
			return;
		}

		// Summon the team back
		SourceCharacter.ApplyEffect(this, EffectTypes.LaunchAbilityOnSelf, 5096, 1, 1067, false, false, false, string.Empty, "Vozra_Spawn");
	}

	private void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
	{
		// Make sure we have a source character
		if (SourceCharacter == null)
		{
			return;
		}

		// Make sure its this source
		if (SourceCharacter != character)
		{
			return;
		}

		// Activate
		Activate(null, true, false);
	}
}
