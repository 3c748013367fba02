/*
 * At the end of its team's round, it refills the team with random horde characters until the team
 * is full. First, dead managers of this team are unloaded and removed. Then random horde
 * characters are copied and added until the total Size of active, living characters reaches
 * MaximumActiveCharacters. This runs only while the caster is alive and the team has horde
 * characters.
 */
using System;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;
using System.Linq;
using System.Collections.Generic;

public class BattleAbilityEffect_SummonBot : BattleAbilityEffect
{
	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		BattleEvents.OnRoundEndOut += OnRoundEndOut;
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnRoundEndOut -= OnRoundEndOut;
	}

	private void OnRoundEndOut(int AccountRefID)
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
		// The manager list is rebuilt rather than changed in place, so removing entries does not
		// shift indexes during the loop. Dead units on other teams are kept.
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
		// example, a limit of 6 with sizes 2 and 2 gives 2.
		int difference = SourceCharacter.CachedAccount.Team.MaximumActiveCharacters - SourceCharacter.CachedAccount.Team.Characters.Where(c => c != null && c.IsActive && !c.IsDead).Sum(c => c.GetBaseCharacter().Size);
		// The difference is recalculated after each summon. Summoning a Size 3 unit into a gap of
		// 2 leaves -1, so the team can end up over the limit.
		while (difference > 0)
		{
			// This scales the random float by the number of horde characters and floors the
			// result. For example, 0.5 with 4 characters gives index 2.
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
