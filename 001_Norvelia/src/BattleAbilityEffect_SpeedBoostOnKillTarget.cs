using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manage the state of the BattleAbilityEffect_SpeedBoostOnKillTarget data object
/// </summary>
public class BattleAbilityEffect_SpeedBoostOnKillTarget : BattleAbilityEffect
{
	/// <summary>
	/// stores the targets affected
	/// </summary>
	List<CharacterManager> targets = new List<CharacterManager>();

	/// <summary>
	/// create the BattleAbilityEffect_SpeedBoostOnKillTarget object
	/// </summary>
	public BattleAbilityEffect_SpeedBoostOnKillTarget()
	{
	}

	/// <summary>
	/// attach the instance to the ability and initialize
	/// </summary>
	/// <param name="ability">the link to the parent BattleAbility</param>
	/// <param name="data">the root data for this object</param>
	public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect data)
	{
		base.Init(ability, data);
		// The list is reset on Init and Remove so targets never carry over between uses.
		targets.Clear();
		BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
		BattleEvents.OnTurnEndOut += OnTurnEndOut;
	}

	/// <summary>
	/// remove the old instance
	/// </summary>
	public override void Remove()
	{
		base.Remove();
		targets.Clear();
		BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
		BattleEvents.OnTurnEndOut -= OnTurnEndOut;
	}

	/// <summary>
	/// custom logic of the BattleAbilityEffect object for the specified target
	/// </summary>
	/// <param name="target">the target of the Effect</param>
	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);

		//dont let the same target be hit mutiple times
		if (targets.Contains(target)) return;
		targets.Add(target);
	}

	/// <summary>
	/// check to see if an enemy was killed by this ability
	/// </summary>
	/// <param name="character">the character hit</param>
	/// <param name="source">the Effect that killed it</param>
	private void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
	{
		if (source == null) return;
		if (SourceCharacter == null) return;
		if (SourceCharacter != source.SourceCharacter) return;
		// No boost is granted if the source died as well.
		if (SourceCharacter.CachedCharacter.IsDead) return;
		if (character == null) return;
		// The defeat must be confirmed by the cached state before Activate queues targets.
		if (!character.CachedCharacter.IsDead) return;
		Activate(null, true);
	}

	/// <summary>
	/// check for turn end
	/// </summary>
	private void OnTurnEndOut()
	{
		// Boosts are held until the turn ends so a kill mid-turn pays off afterwards.
		if (targets.Count == 0) return;
		foreach (CharacterManager character in targets)
		{
			if (character == null) continue;
			// Targets that died before the turn ended are skipped.
			if (character.CachedCharacter.IsDead) continue;
			character.ApplyEffect(this, EffectTypes.SpeedBoost, 5116, (int)BaseValue, 0f, false);
			BattleHUD.ShowFloatingText(character, Localization.GetString(4799), QueuedTextTriggers.Immediate);
		}
		targets.Clear();
	}
}
