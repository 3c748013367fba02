/*
 * Hides a character for a number of rounds. While hidden, enemy single-target effects cannot pick
 * it, and its animator, renderers, particles, blob shadow and FX scripts are switched off while a
 * "Stealth" effect plays in their place. Stealth ends when its rounds run out, or when the
 * character uses a non-trigger ability, takes damage or is defeated. LoadFX hides each part and
 * Remove turns each one back on, so anything newly hidden in LoadFX needs a matching restore in
 * Remove. A repeat application is cancelled without changing the remaining rounds.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;

public class StatusEffect_Stealth : StatusEffect {
	public override void Init () {
		base.Init ();
		BattleEvents.OnBattleStartIn += OnBattleStartIn;
		BattleEvents.OnRoundEndIn += OnRoundEndIn;
		BattleEvents.OnAbilityEffectRequestsTarget += OnAbilityEffectRequestsTarget;
		BattleEvents.OnAbilityActivated += OnAbilityActivated;
		BattleEvents.OnDamageApplied += OnDamageApplied;
		BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
		BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
	}

	public override void Remove () {
		base.Remove ();
		BattleEvents.OnBattleStartIn -= OnBattleStartIn;
		BattleEvents.OnRoundEndIn -= OnRoundEndIn;
		BattleEvents.OnAbilityEffectRequestsTarget -= OnAbilityEffectRequestsTarget;
		BattleEvents.OnAbilityActivated -= OnAbilityActivated;
		BattleEvents.OnDamageApplied -= OnDamageApplied;
		BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
		BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
		if (fx != null) UnityEngine.Object.Destroy (fx);
		// Without a character or model there is nothing to restore, so the exit effect and the
		// re-enabling steps are skipped.
		if (TargetCharacter == null) return;
		if (TargetCharacter.GetWorldObject () == null) return;
		// The exit effect is spawned at the character's position with no parent, so it is not
		// removed along with the destroyed fx.
		UnityEngine.Object.Instantiate (UnityEngine.Resources.Load ("Cinematic/Prefabs/Stealth_Exit"), TargetCharacter.GetWorldObject ().transform.position, Quaternion.identity);
		
		var animator = TargetCharacter.GetWorldObject ().GetComponentInChildren<Animator> ();
		if (animator != null) animator.enabled = true;
		// LoadFX disabled the animator; here it is re-enabled and sent to Idle.
		if (animator != null) animator.Play ("Idle");

		if (TargetCharacter.CharacterBlobShadow != null) TargetCharacter.CharacterBlobShadow.gameObject.SetActive (true);

		var skinnedMeshRenderers = TargetCharacter.GetWorldObject ().GetComponentsInChildren<SkinnedMeshRenderer> ();
		// Skinned meshes and the plain MeshRenderers that LoadFX also hid are re-enabled here.
		foreach (var skinnedMeshRenderer in skinnedMeshRenderers) skinnedMeshRenderer.enabled = true;

		var meshRenderers = TargetCharacter.GetWorldObject ().GetComponentsInChildren<MeshRenderer> ();
		foreach (var meshRenderer in meshRenderers) meshRenderer.enabled = true;

		var particleSystems = TargetCharacter.GetWorldObject ().GetComponentsInChildren<ParticleSystem> ();
		foreach (var particleSystem in particleSystems) {
			// The emission module is a struct handle onto the particle system, so setting enabled
			// on this local copy still changes the system itself.
			var emission = particleSystem.emission;
			emission.enabled = true;
		}

		EnableOtherFX ();
	}

	public override void Activate () {
		base.Activate ();
		LoadFX ();
	}

	protected override string IconId () { return "iS30"; }

	void OnBattleStartIn () {
		if (!Data.HasActivated) return;

		LoadFX ();
	}

	void OnRoundEndIn (int activeTeamId) {
		Stacks -= 1;

		if (Stacks > 0) return;
		if (TargetCharacter == null) return;

		TargetCharacter.RemoveEffect (this);
	}
	
	void OnAbilityEffectRequestsTarget (BattleAbilityEffect effect, CharacterManager target, ref bool canTarget) {
		if (effect == null) return;
		if (TargetCharacter == null) return;
		if (TargetCharacter != target) return;
		if (effect.TeamId == TargetCharacter.TeamId) return;
		// Teammates and area effects may still target the stealthed character; only enemy
		// single-target effects are blocked.
		if (!effect.IsSingleTarget) return;

		canTarget = false;
	}

	void OnAbilityActivated (BattleAbility ability, CharacterManager target, ref bool ignoreEffects) {
		if (ability == null) return;
		if (ability.SourceCharacter == null) return;
		if (ability.SourceCharacter != TargetCharacter) return;
		if (ability.Type == AbilityTypes.Trigger) return;

		// Acting with any non-trigger ability breaks stealth.
		TargetCharacter.RemoveEffect (this);
	}

	void OnDamageApplied (BattleAbilityEffect effect, CharacterManager target, string damageType, float amount) {
		if (TargetCharacter == null) return;
		if (TargetCharacter != target) return;
		
		// Any damage to the character ends stealth, whatever its type or amount.
		TargetCharacter.RemoveEffect (this);
	}

	void OnStatusEffectAdded (BattleStatusEffectModel model, ref bool cancelApplication) {
		if (model.Type != Data.Type) return;
		if (model.Target != Data.Target) return;
		
		// The reapplication is dropped and Stacks is left unchanged, so unlike the other timed
		// effects it does not extend the duration.
		cancelApplication = true;
	}

	void OnCharacterDefeated (CharacterManager character, BattleAbilityEffect source) {
		if (TargetCharacter == null) return;
		if (TargetCharacter != character) return;
		
		TargetCharacter.RemoveEffect (this);
	}

	void LoadFX () {
		// The fx check comes first, so a repeat call leaves the already hidden model alone.
		if (fx != null) return;
		if (TargetCharacter == null) return;

		var worldObject = TargetCharacter.GetWorldObject ();
		if (worldObject == null) return;
		
		var animator = worldObject.GetComponentInChildren<Animator> ();
		if (animator != null) animator.enabled = false;

		var skinnedMeshRenderers = worldObject.GetComponentsInChildren<SkinnedMeshRenderer> ();
		foreach (var skinnedMeshRenderer in skinnedMeshRenderers) skinnedMeshRenderer.enabled = false;
		
		var meshRenderers = worldObject.GetComponentsInChildren<MeshRenderer> ();
		foreach (var meshRenderer in meshRenderers) meshRenderer.enabled = false;

		var particleSystems = worldObject.GetComponentsInChildren<ParticleSystem> ();
		foreach (var particleSystem in particleSystems) {
			var emission = particleSystem.emission;
			emission.enabled = false;
		}

		if (TargetCharacter.CharacterBlobShadow != null && TargetCharacter.CharacterBlobShadow.gameObject != null) TargetCharacter.CharacterBlobShadow.gameObject.SetActive (false);
		// Both effects are placed using the character's StartingPosition, but only the Stealth
		// effect is kept in fx, which is the object Remove destroys.
		fx = BattleManager.LoadFX ("Stealth", worldObject, "b_Origin", TargetCharacter.StartingPosition);
		BattleManager.LoadFX ("LycanFang", worldObject, "b_Origin", TargetCharacter.StartingPosition);
		DisableOtherFX ();
	}

	void DisableOtherFX () {
		// Only components on active objects are found here, while EnableOtherFX passes true to
		// include inactive ones, so the restore also reaches components on objects that are
		// inactive when Remove runs.
		var scripts = TargetCharacter.GetWorldObject ().GetComponentsInChildren<CA_PlayFX> ();
		foreach (var script in scripts) script.enabled = false;

		var renderers = TargetCharacter.GetWorldObject ().GetComponentsInChildren<CT_AnimationPlayed> ();
		foreach (var renderer in renderers) renderer.enabled = false;
	}

	void EnableOtherFX () {
		var scripts = TargetCharacter.GetWorldObject ().GetComponentsInChildren<CA_PlayFX> (true);
		foreach (var script in scripts) script.enabled = true;

		var renderers = TargetCharacter.GetWorldObject ().GetComponentsInChildren<CT_AnimationPlayed> (true);
		foreach (var renderer in renderers) renderer.enabled = true;
	}
}
