/*
 * Puts a character to sleep, so it fails the encumbrance check that decides whether it can attack.
 * It wakes on any change to its health, when its rounds run out, on defeat, or at battle end. A
 * "Sleep" visual is attached at the head bone on activation, at battle start if the effect is
 * already active, and when the character's model loads. Init and Remove hook and unhook the same
 * event set, and Remove also destroys the visual.
 */
using System;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;

public class StatusEffect_Sleep : StatusEffect {
	public override void Init () {
		base.Init ();
		BattleEvents.OnBattleStartIn += OnBattleStartIn;
		BattleEvents.OnBattleEndIn += OnBattleEndIn;
		BattleEvents.OnRoundEndIn += OnRoundEndIn;
		BattleEvents.OnCharacterHealthModified += OnCharacterHealthModified;
		BattleEvents.OnCharacterEncumberanceCheck += OnCharacterEncumberanceCheck;
		BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
		BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
		BattleEvents.OnCharacterLoaded += OnCharacterLoaded;
	}

	public override void Activate () {
		base.Activate ();
		LoadFX ();
	}

	public override void Remove () {
		base.Remove ();
		BattleEvents.OnBattleStartIn -= OnBattleStartIn;
		BattleEvents.OnBattleEndIn -= OnBattleEndIn;
		BattleEvents.OnRoundEndIn -= OnRoundEndIn;
		BattleEvents.OnCharacterHealthModified -= OnCharacterHealthModified;
		BattleEvents.OnCharacterEncumberanceCheck -= OnCharacterEncumberanceCheck;
		BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
		BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
		BattleEvents.OnCharacterLoaded -= OnCharacterLoaded;
		if (fx != null) UnityEngine.Object.Destroy (fx);
	}

	protected override string IconId () { return "iS27"; }

	void OnBattleStartIn () {
		if (!Data.HasActivated) return;

		LoadFX ();
	}

	/// <summary>
	/// At battle end Remove is called directly, which detaches the handlers and destroys the visual
	/// without going through the character's RemoveEffect.
	/// </summary>
	void OnBattleEndIn () { Remove (); }

	void OnRoundEndIn (int activeTeamId) {
		Stacks -= 1;

		if (Stacks > 0) return;
		if (TargetCharacter == null) return;
		
		TargetCharacter.RemoveEffect (this);
	}

	void OnCharacterHealthModified (CharacterManager character) {
		if (TargetCharacter == null) return;
		if (TargetCharacter != character) return;
		
		// The event carries no amount, so damage and healing both wake the character.
		TargetCharacter.RemoveEffect (this);
	}

	void OnCharacterEncumberanceCheck (CharacterManager character, ref bool canAttack) {
		if (TargetCharacter == null) return;
		if (TargetCharacter != character) return;

		// This handler only ever clears the flag and never sets it back to true.
		canAttack = false;
	}

	void OnStatusEffectAdded (BattleStatusEffectModel model, ref bool cancelApplication) {
		if (model.Type != Data.Type) return;
		if (model.Target != Data.Target) return;
		
		// The incoming copy is cancelled and the duration becomes the larger of the two.
		cancelApplication = true;
		Stacks = Math.Max (model.Stacks, Stacks);
	}

	void OnCharacterDefeated (CharacterManager character, BattleAbilityEffect source) {
		if (TargetCharacter == null) return;
		if (TargetCharacter != character) return;
		
		TargetCharacter.RemoveEffect (this);
	}

	void OnCharacterLoaded (CharacterManager character) {
		if (TargetCharacter == null) return;
		if (TargetCharacter != character) return;

		// LoadFX returns early when a visual already exists, so reloading the model after
		// activation does not add a second one.
		LoadFX ();
	}

	void LoadFX () {
		if (TargetCharacter == null) return;
		if (TargetCharacter.GetWorldObject () == null) return;
		if (fx != null) return;
		
		fx = BattleManager.LoadFX ("Sleep", TargetCharacter.GetWorldObject (), "b_Head");
	}
}
