/*
 * Polarizes the holder with a charge picked by Stacks: 1 gives the negative visuals and amplified
 * damage, and any other value gives the positive visuals and reduced damage. Damage allocation
 * scales every hit the holder deals or receives. OnDamageApplied collects the enemy attackers that
 * hurt the holder, and when the ability's animation completes, each collected attacker receives a
 * Polarize_Shock with the same stacks and potency. The targets list is the state those two
 * handlers share. FX and shader swaps load once, are retried on battle start and on character
 * reload, and are torn down in Remove.
 */
using UnityEngine;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect_Polarize : StatusEffect
{

		/// <summary>
		/// Enemy attackers collected during one ability; OnDamageApplied fills it and
		/// OnAbilityAnimationComplete empties it.
		/// </summary>
		List<CharacterManager> targets = new List<CharacterManager> ();

		public StatusEffect_Polarize ()
				: base ()
		{
		}

		public override void Init ()
		{
				base.Init ();
				BattleEvents.OnBattleStartIn += OnBattleStartIn;
				BattleEvents.OnDamageAllocation += OnDamageAllocation;
				BattleEvents.OnDamageApplied += OnDamageApplied;
				BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
				BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
				BattleEvents.OnCharacterLoaded += OnCharacterLoaded;
				BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
		}
		
		public override void Activate ()
		{
				base.Activate ();
				LoadFX ();
		}

		public override void Remove ()
		{
				base.Remove ();
				BattleEvents.OnBattleStartIn -= OnBattleStartIn;
				BattleEvents.OnDamageAllocation -= OnDamageAllocation;
				BattleEvents.OnDamageApplied -= OnDamageApplied;
				BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
				BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
				BattleEvents.OnCharacterLoaded -= OnCharacterLoaded;	
				BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
		
				// Both swaps are removed, so this works whichever polarity LoadFX set.
				CharacterShaderSwap.Remove (TargetCharacter, ShaderSwapTypes.Polarize_Pos);
				CharacterShaderSwap.Remove (TargetCharacter, ShaderSwapTypes.Polarize_Neg);
		
				if (fx != null) {
						Destroy (fx);
				}
		}

		protected override string IconId ()
		{
				return "iS50";
		}

		void OnBattleStartIn ()
		{
				if (!Data.HasActivated) {
						// wait to activate passive effects until after starting images have been loaded.
						return;
				}

				LoadFX ();
		}

		void OnDamageAllocation (BattleAbilityEffect effect, CharacterManager target, string damageType, ref float damage)
		{
				if (effect == null) {
						return;
				}
		
				if (TargetCharacter == null) {
						return;
				}

				if (TargetCharacter == effect.SourceCharacter || TargetCharacter == target) {
						// For example, a 100-damage hit becomes 150 with Stacks 1 and 50
						// otherwise. If both sides are polarized, each instance applies its own
						// factor.
						damage *= Stacks == 1 ? 1.5f : 0.5f;
				}
		}

		void OnDamageApplied (BattleAbilityEffect effect, CharacterManager target, string damageType, float amount)
		{
				if (effect == null) {
						return;
				}
		
				if (target == null) {
						return;
				}

				if (target != TargetCharacter) {
						return;
				}

				if (effect.SourceAbility != null && effect.SourceAbility.Type == AbilityTypes.Collateral) {
						return;
				}

				if (effect.SourceCharacter == null) {
						return;
				}
		
				if (effect.SourceCharacter.TeamId == target.TeamId) {
						return;
				}
		
				// Duplicates are not filtered, so an attacker that hits the holder twice in one
				// ability is added twice and receives two ApplyEffect calls.
				targets.Add (effect.SourceCharacter);
		}

		void OnStatusEffectAdded (BattleStatusEffectModel model, ref bool cancelApplication)
		{
				if (model.Type != Data.Type) {
						return;
				}
				if (model.Target != Data.Target) {
						return;
				}
				TargetCharacter.RemoveEffect (this);
		}

		void OnCharacterDefeated (CharacterManager character, BattleAbilityEffect source)
		{
				if (TargetCharacter == null) {
						return;
				}
				if (TargetCharacter != character) {
						return;
				}
				TargetCharacter.RemoveEffect (this);
		}

		void OnCharacterLoaded (CharacterManager character)
		{
				if (TargetCharacter == null) {
						return;
				}

				if (TargetCharacter != character) {
						return;
				}
				LoadFX ();
		}

		void OnAbilityAnimationComplete (BattleAbility ability)
		{
				if (targets == null) {
						return;
				}

				if (targets.Count == 0) {
						return;
				}

				foreach (CharacterManager target in targets) {
						if (target == null) {
								continue;
						}
						// The shock takes this effect's stacks and potency and picks its icon by
						// the same Stacks == 1 rule.
						target.ApplyEffect (
								null,
								EffectTypes.Polarize_Shock,
								Data.NameId,
								Data.Stacks,
								Data.Potency,
								false, 
								false,
								true,
								Data.Stacks == 1 ? "iS50" : "iS61"
						);
				}
				targets.Clear ();
		}

		private void LoadFX ()
		{
				if (TargetCharacter == null) {
						return;
				}
		
				if (TargetCharacter.GetWorldObject () == null) {
						return;
				}
					
				// One FX per instance; later calls from reload or battle start do nothing once it
				// exists.
				if (fx != null) {
						return;
				}

				if (Stacks == 1) {
						fx = BattleManager.LoadFX ("Polarize_Neg", TargetCharacter.GetWorldObject (), "b_Origin", string.Empty);
						// The opposite swap is removed before this one is set, so only this
						// polarity's shader is left on the character.
						CharacterShaderSwap.Remove (TargetCharacter, ShaderSwapTypes.Polarize_Pos);
						CharacterShaderSwap.Set (TargetCharacter, ShaderSwapTypes.Polarize_Neg);
				} else {
						fx = BattleManager.LoadFX ("Polarize_Pos", TargetCharacter.GetWorldObject (), "b_Origin", string.Empty);
						CharacterShaderSwap.Remove (TargetCharacter, ShaderSwapTypes.Polarize_Neg);
						CharacterShaderSwap.Set (TargetCharacter, ShaderSwapTypes.Polarize_Pos);	
				}
		}
}
