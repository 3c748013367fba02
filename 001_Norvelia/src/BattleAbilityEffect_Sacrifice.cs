using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Manage the state of the BattleAbilityEffect_Sacrifice data object
/// </summary>
public class BattleAbilityEffect_Sacrifice : BattleAbilityEffect
{
	/// <summary>
	/// create the BattleAbilityEffect_Sacrifice object
	/// </summary>
	public BattleAbilityEffect_Sacrifice()
	{
	}

	/// <summary>
	/// attach the instance to the ability and initialize
	/// </summary>
	/// <param name="ability">the link to the parent BattleAbility</param>
	/// <param name="data">the root data for this object</param>
	public override void Init(BattleAbility ability, TorlaNex.MightAndMayhem.Client.Data.AbilityEffect data)
	{
		// The defeat and completion hooks live only between Init and Remove; Remove must unhook
		// both or a stale instance keeps reacting to later battles.
		base.Init(ability, data);
		BattleEvents.OnClientCharacterDefeated += OnClientCharacterDefeated;
		BattleEvents.OnAbilityEffectComplete += OnAbilityEffectComplete;
	}

	/// <summary>
	/// remove the old instance
	/// </summary>
	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnClientCharacterDefeated -= OnClientCharacterDefeated;
		BattleEvents.OnAbilityEffectComplete -= OnAbilityEffectComplete;
	}

	/// <summary>
	/// custom logic of the BattleAbilityEffect object for the specified target
	/// </summary>
	/// <param name="target">the target of the Effect</param>
	public override void ExecuteLogic(CharacterManager target)
	{
		base.ExecuteLogic(target);
		if (target == null) return;

		// The heal scales with the source's current power, not base power; with power 40 and
		// Multiplier 0.5 each target gets 20.
		target.ApplyHeal(this, SourceCharacter.CachedCharacter.CurrentPower * Multiplier, QueuedTextTriggers.Immediate, false, "sacrifice_icon");
	}

	/// <summary>
	/// check for effect activation
	/// </summary>
	/// <param name="character">the character defeated</param>
	private void OnClientCharacterDefeated(CharacterManager character)
	{
		if (SourceCharacter == null) return;
		if (SourceCharacter != character) return;
		// A forfeit also defeats characters, so the sacrifice must not fire while one is in
		// progress.
		if (BattleManager.Instance.PlayerForfeited) return; // do not activate if a forfeit is in progress
		// happened limits the effect to a single activation per instance even if the defeat event
		// is raised again.
		if (happened) return;

		happened = true;
		// A null target hands target selection to Activate; ExecuteLogic then runs once per chosen
		// target.
		Activate(null, true);
	}

	/// <summary>
	/// check for ability effect completion
	/// </summary>
	/// <param name="effect">the effect in question</param>
	/// <param name="primaryTarget">the target of the effect</param>
	/// <param name="success">true if the effect was successful</param>
	private void OnAbilityEffectComplete(BattleAbilityEffect effect, CharacterManager primaryTarget, bool success)
	{
		if (effect == null) return;
		// Only this instance's own completion shows the text, so other sacrifice effects do not
		// double it.
		if (effect != this) return;
		if (!success) return;
		if (SourceCharacter == null) return;

		BattleHUD.ShowFloatingText(SourceCharacter, Localization.GetString(4844), QueuedTextTriggers.Immediate);
	}
}
