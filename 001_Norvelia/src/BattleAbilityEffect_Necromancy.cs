/*
 * Revives one fallen teammate after the owner scores a kill. OnCharacterDefeated records the
 * victim and calls Activate, ExecuteLogic sets happened, and OnClientCharacterDefeated consumes
 * that flag and revives the first dead member of the team that accepts a revive.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;

public class BattleAbilityEffect_Necromancy : BattleAbilityEffect
{
	/// <summary>
	/// Holds the most recent victim of the owner, so the revive can be called off if that character
	/// is no longer dead.
	/// </summary>
	CharacterManager defeatedCharacter;
	
	public BattleAbilityEffect_Necromancy()
	{

	}

	public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);

		BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
		BattleEvents.OnClientCharacterDefeated += OnClientCharacterDefeated;
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
		BattleEvents.OnClientCharacterDefeated -= OnClientCharacterDefeated;
	}

	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		// This flag is what OnClientCharacterDefeated waits for; without it no revive takes place.
		happened = true;
	}

	void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
	{
		if (source == null)
		{
			return;
		}

		if (SourceCharacter == null)
		{
			return;
		}

		if (SourceCharacter != source.SourceCharacter)
		{
			return;
		}

		if (SourceCharacter.CachedCharacter.IsDead)
		{
			return;
		}

		if (character == null)
		{
			return;
		}

		if (!character.CachedCharacter.IsDead)
		{
			return;
		}

		// The victim is stored before Activate, so the later check sees this defeat.
		defeatedCharacter = character;
		Activate();
	}

	void OnClientCharacterDefeated(CharacterManager source)
	{
		if (BattleSystem.CurrentBattle == null || BattleSystem.CurrentBattle.BattleEnded)
		{
			return;
		}

		if (!happened)
		{
			return;
		}
		// The flag is cleared before the victim check, so one kill allows at most one revive
		// attempt even when that attempt is called off.
		happened = false;

		// If the recorded victim has come back to life in the meantime, nothing is revived.
		if (defeatedCharacter != null &&
			!defeatedCharacter.CachedCharacter.IsDead)
		{
			return;
		}

		foreach (var man in BattleManager.Instance.CharacterManagers)
		{
			if (man == null)
			{
				continue;
			}

			if (man.TeamId != TeamId)
			{
				continue;
			}

			if (!man.CachedCharacter.IsDead)
			{
				continue;
			}

			// The revive restores Health * Multiplier, for example 1000 * 0.3 = 300. The loop
			// stops at the first success, so at most one teammate is revived; the cinematic prefab
			// is destroyed after 4 seconds.
			if (man.ApplyRevive(this, man.CachedCharacter.Health * Multiplier, 1.85f))
			{
				var tf = man.GetWorldObject().transform;
				GameObject resPrefab = (GameObject)Resources.Load("Cinematic/Prefabs/Necromancy", typeof(GameObject));
				GameObject effectObj = GameObject.Instantiate(resPrefab, tf.position, tf.rotation);
				GameObject.Destroy(effectObj, 4);
				break;
			}
			
		}
	}
}
