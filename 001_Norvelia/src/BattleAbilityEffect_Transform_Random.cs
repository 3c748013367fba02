/*
 * Transforms enemies damaged by the owner into a random playable character of a matching kind. The
 * damage hook calls Activate with each enemy target hit by a non-Corrupt effect from the owner,
 * and ExecuteLogic queues that target once. At the next visual impact of any ability, each queued
 * target gets a Transform effect carrying a randomly chosen character ID, and the queue is
 * cleared.
 */
using System.Collections.Generic;
using System.Linq;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

public class BattleAbilityEffect_Transform_Random : BattleAbilityEffect
{
	private List<CharacterManager> targets = new List<CharacterManager>();

	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);
		BattleEvents.OnDamageApplied += OnDamageApplied;
		BattleEvents.OnVisualImpact += OnVisualImpact;
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnDamageApplied -= OnDamageApplied;
		BattleEvents.OnVisualImpact -= OnVisualImpact;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);
		if (!targets.Contains(target))
		{
			targets.Add(target);
		}
	}

	private void OnDamageApplied(BattleAbilityEffect effect, CharacterManager target, string damageType, float amount)
	{
		if (effect == null)
		{
			return;
		}
		if (effect.SourceAbility != null && effect.SourceAbility.Type == AbilityTypes.Corrupt)
		{
			return;
		}
		if (SourceCharacter == null)
		{
			return;
		}
		if (SourceCharacter != effect.SourceCharacter)
		{
			return;
		}
		if (target == null)
		{
			return;
		}
		if (TeamId == target.TeamId)
		{
			return;
		}
		Activate(target);
	}

	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		if (targets.Count == 0)
		{
			return;
		}
		foreach (CharacterManager affectedTarget in targets)
		{
			if (affectedTarget == null)
			{
				continue;
			}
			Character baseCharacter = affectedTarget.CachedCharacter.GetBaseCharacter();
			// Candidates are non-NPC characters with the same elite flag and size as the target's
			// base character, which can include that base character itself. The query is deferred,
			// so it runs once for Count and again for ToList.
			IEnumerable<int> candidateIds = from c in GameMetadata.Characters.Values
				where !c.IsNPC && c.IsElite == baseCharacter.IsElite && c.Size == baseCharacter.Size
				select c.CharacterID;
			// A target with no matching candidate is skipped and stays as it is.
			if (candidateIds == null || candidateIds.Count() == 0)
			{
				continue;
			}
			List<int> candidates = candidateIds.ToList();
			// Scales the random float by the candidate count and floors it: with 4 candidates, 0.6
			// gives floor(2.4) = 2, the third entry.
			int characterId = candidates[Mathf.FloorToInt(BattleManager.Instance.GetRandomFloat() * candidates.Count)];
			Character newCharacter = GameMetadata.Characters[characterId];
			affectedTarget.ApplyEffect(this, EffectTypes.Transform, 5144, (int)BaseValue, newCharacter.CharacterID, true, true, true, "iS41", "LycanFang");
		}
		targets.Clear();
	}
}
