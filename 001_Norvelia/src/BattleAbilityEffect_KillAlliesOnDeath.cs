/*
 * When the owning character dies from damage, deals every other teammate damage equal to its
 * current health and removes the dead teammates from the battle. Local damage events and remote
 * damage events both check that the owner is dead and that the player has not forfeited, then call
 * Trigger. Local events caused by the owner's own effects are ignored. Trigger uses the inherited
 * happened flag as a one-shot guard. It damages allies, shakes the camera if any ally was hit,
 * rebuilds BattleManager's character list without the dead allies, and clears that team's position
 * index.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BattleAbilityEffect_KillAlliesOnDeath : BattleAbilityEffect
{
	private List<CharacterManager> targets;

	public BattleAbilityEffect_KillAlliesOnDeath() : base()
	{
		this.targets = new List<CharacterManager>();
		return;
	}

	public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
	{
		base.Init(ability, abilityEffect);
		BattleEvents.OnDamageApplied += new Action<BattleAbilityEffect, CharacterManager, string, float>(this.OnDamageApplied);
		BattleEvents.OnRemoteDamageApplied += new Action<string, int, CharacterManager, float>(this.OnRemoteDamageApplied);
		return;
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnDamageApplied -= new Action<BattleAbilityEffect, CharacterManager, string, float>(this.OnDamageApplied);
		BattleEvents.OnRemoteDamageApplied -= new Action<string, int, CharacterManager, float>(this.OnRemoteDamageApplied);
		return;
	}

	private void Trigger()
	{
		List<CharacterManager> l;
		if (this.happened)
		{
			return;
		}
		// The flag is set before any damage is dealt, so Trigger runs only once even if it is
		// reached again through the damage events it causes.
		this.happened = true;
		foreach (CharacterManager current in BattleManager.Instance.CharacterManagers)
		{
			if (current == this.SourceCharacter)
			{
				continue;
			}
			if (current.TeamId != this.TeamId)
			{
				continue;
			}
			current.ApplyDamage(this, current.CachedCharacter.Health, QueuedTextTriggers.Immediate, true, string.Empty);
			// targets only records whether anyone was hit, for the camera-shake check, and is
			// cleared right after.
			this.targets.Add(current);
		}
		if (this.targets.Count > 0)
		{
			BattleCamera.ShakeCamera(2f, 0.35f);
		}
		this.targets.Clear();
		// A new list is built instead of removing items inside the foreach, because changing a
		// List while enumerating it throws.
		l = new List<CharacterManager>();
		foreach (CharacterManager character in BattleManager.Instance.CharacterManagers)
		{
			// The owner, allies who survived the damage, and every member of other teams all go
			// into the new list.
			if (character != this.SourceCharacter && character.CachedCharacter.IsDead && character.TeamId == this.TeamId)
			{
				character.CachedCharacter.IsActive = false;
				character.Unload();
			}
			else
			{
				l.Add(character);
			}
		}
		BattleManager.Instance.CharacterManagers = l;
		if (BattleManager.Instance.CharacterPositionsIndex != null && BattleManager.Instance.CharacterPositionsIndex[this.TeamId] != null)
		{
			BattleManager.Instance.CharacterPositionsIndex[this.TeamId].Clear();
		}
		return;
	}

	private void OnDamageApplied(BattleAbilityEffect effect, CharacterManager character, string damageType, float amount)
	{
		if (this.SourceCharacter == null)
		{
			return;
		}
		if (this.SourceCharacter != character)
		{
			return;
		}
		if (effect != null && effect.SourceCharacter == this.SourceCharacter)
		{
			return;
		}
		if (BattleManager.Instance.PlayerForfeited)
		{
			return;
		}
		if (!this.SourceCharacter.CachedCharacter.IsDead)
		{
			return;
		}
		Debug.LogFormat("KillAlliesOnDeath: Local Damage Source Triggered", new object[0]);
		this.Trigger();
		return;
	}

	private void OnRemoteDamageApplied(string source, int sourceLanguageId, CharacterManager character, float amount)
	{
		if (this.SourceCharacter == null)
		{
			return;
		}
		if (this.SourceCharacter != character)
		{
			return;
		}
		if (BattleManager.Instance.PlayerForfeited)
		{
			return;
		}
		if (!this.SourceCharacter.CachedCharacter.IsDead)
		{
			return;
		}
		this.Trigger();
		return;
	}
}
