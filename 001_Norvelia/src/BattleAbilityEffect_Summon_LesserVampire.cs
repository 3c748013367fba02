/*
 * At the end of its team's round, it refills the team with random horde characters until the team
 * is full. Dead managers of this team are unloaded and removed first. Random horde characters are
 * then copied and added until the total Size of active, living characters reaches
 * MaximumActiveCharacters. Unlike the summon that uses OnRoundEndOut, this one runs on
 * OnRoundEndIn.
 */
using System;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class BattleAbilityEffect_Summon_LesserVampire : BattleAbilityEffect
{
	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		BattleEvents.OnRoundEndIn += OnRoundEndIn;
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnRoundEndIn -= OnRoundEndIn;
	}

	private void OnRoundEndIn(int AccountRefID)
	{
		if (TeamId != AccountRefID)
			return;

		if (SourceCharacter == null)
			return;

		if (SourceCharacter.CachedCharacter.IsDead)
			return;

		if (SourceCharacter.CachedAccount.Team.HordeCharacters == null || SourceCharacter.CachedAccount.Team.HordeCharacters.Count == 0)
			return;

		//Cleanup any dead units
		List<CharacterManager> cachedCharMan = new List<CharacterManager>();
		// The list is rebuilt into a new collection so the loop index stays valid. Only dead
		// characters on this team are marked inactive and unloaded.
		for (int i=0;i<BattleManager.Instance.CharacterManagers.Count;i++)
		{
			if (BattleManager.Instance.CharacterManagers[i].CachedCharacter.IsDead && BattleManager.Instance.CharacterManagers[i].TeamId == TeamId)
			{
				BattleManager.Instance.CharacterManagers[i].CachedCharacter.IsActive = false;
				BattleManager.Instance.CharacterManagers[i].Unload();
				continue;
			}
			cachedCharMan.Add(BattleManager.Instance.CharacterManagers[i]);
		}
		BattleManager.Instance.CharacterManagers = cachedCharMan;

		// The gap is the limit minus the total Size of active, living team characters. For
		// example, a limit of 5 with one Size 3 character gives 2.
		int difference = SourceCharacter.CachedAccount.Team.MaximumActiveCharacters - SourceCharacter.CachedAccount.Team.Characters.Where(c => c != null && c.IsActive && !c.IsDead).Sum(c => c.GetBaseCharacter().Size);
		// Each summon adds to the total before the gap is checked again. A gap of 2 filled by a
		// Size 3 unit gives -1 and ends the loop over the limit.
		while (difference > 0)
		{
			// This floors the random float multiplied by the number of horde characters. For
			// example, 0.9 with 3 characters gives index 2.
			int characterIndex = Mathf.FloorToInt(BattleManager.Instance.GetRandomFloat() * SourceCharacter.CachedAccount.Team.HordeCharacters.Count);
			var summoned = SourceCharacter.CachedAccount.Team.HordeCharacters[characterIndex].Duplicate(false);
			summoned.BattleCharacterGuid = Guid.NewGuid();

			if (summoned.BattleCharacterGuid == Guid.Empty)
				Debug.LogError("Attempting to load a HordeCharacter with an invalid BattleCharacterGuid.");
			SourceCharacter.CachedAccount.Team.Characters.Add(summoned);
			BattleManager.Instance.AddCharacterToTeam(TeamId, summoned.BattleCharacterGuid);

			difference = SourceCharacter.CachedAccount.Team.MaximumActiveCharacters - SourceCharacter.CachedAccount.Team.Characters.Where(c => c != null && c.IsActive && !c.IsDead).Sum(c => c.GetBaseCharacter().Size);
		}
	}
}
