/*
 * Primes the holder with a stacking PowerMod bonus and a growth visual sized by Stacks, until the
 * holder finishes another ability. Activate grants the first stack. Re-applying the same type to
 * the same holder is cancelled and instead adds a stack, more power and a larger growth visual.
 * Remove takes back the floored potency times Stacks. Battle start and client-side defeat keep the
 * visual in step, and defeat resets it to zero before removal.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.MightAndMayhem.Client.Models;

public class StatusEffect_Prime : StatusEffect
{

		public StatusEffect_Prime ()
				: base ()
		{
		}

		public override void Init ()
		{
				base.Init ();
				BattleEvents.OnBattleStartIn += OnBattleStartIn;
				BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
				BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
				BattleEvents.OnClientCharacterDefeated += OnClientCharacterDefeated;
		}

		public override void Activate ()
		{
				base.Activate ();
		
				if (TargetCharacter == null) {
						return;
				}

				TargetCharacter.CachedCharacter.PowerMod += Mathf.FloorToInt (Data.Potency);
		
		
				// PowerMod is applied before this check, so the bonus counts even when the
				// character model is not loaded yet; OnBattleStartIn sizes the visual later.
				if (TargetCharacter.GetWorldObject () == null) {
						return;
				}
		
				GrowthEffect growthEffect = TargetCharacter.GetWorldObject ().GetComponent<GrowthEffect> ();	
				if (growthEffect == null) {
						return;
				}

				growthEffect.Init (Stacks);
		}
		
		public override void Remove ()
		{
				base.Remove ();
				BattleEvents.OnBattleStartIn -= OnBattleStartIn;
				BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
				BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
				BattleEvents.OnClientCharacterDefeated -= OnClientCharacterDefeated;
	
				// Each stack, the initial one and each added in OnStatusEffectAdded, added the
				// floored Potency, so it is subtracted once per stack.
				TargetCharacter.CachedCharacter.PowerMod -= Mathf.FloorToInt (Data.Potency) * Stacks;
		}

		protected override string IconId ()
		{
				return "iS10";
		}

		void OnBattleStartIn ()
		{
				if (!Data.HasActivated) {
						// wait to activate passive effects until after starting images have been loaded.
						return;
				}
		
				if (TargetCharacter == null) {
						return;
				}
		
				if (TargetCharacter.GetWorldObject () == null) {
						return;
				}
		
				GrowthEffect growthEffect = TargetCharacter.GetWorldObject ().GetComponent<GrowthEffect> ();	
				if (growthEffect == null) {
						return;
				}
	
				growthEffect.Init (Stacks);
		}
		
		void OnAbilityAnimationComplete (BattleAbility ability)
		{
				if (ability == null) {
						return;
				}

				if (TargetCharacter == null) {
						return;
				}

				// Only abilities the holder itself uses end the prime; abilities aimed at it do
				// not.
				if (TargetCharacter != ability.SourceCharacter) {
						return;
				}

				if (ability == SourceAbility) {
						// Make sure it doesn't remove the effect that triggered it.
						return;
				}

				if (ability.Type == AbilityTypes.Collateral) {
						// Collateral should not be considered an ability.
						return;
				}
		
				// Any later non-collateral ability by the holder consumes the prime.
				TargetCharacter.RemoveEffect (this);
		}

		void OnStatusEffectAdded (BattleStatusEffectModel model, ref bool cancelApplication)
		{
				if (model.Type != Data.Type) {
						return;
				}
				if (model.Target != Data.Target) {
						return;
				}
				
				// For example, Potency 3 applied twice ends with Stacks 2 and PowerMod raised by
				// 6, which Remove returns as 3 × 2.
				cancelApplication = true;
				Stacks++;
				
				TargetCharacter.CachedCharacter.PowerMod += Mathf.FloorToInt (Potency);
				
				// The world object may not be loaded yet, as in the other growth calls.
				if (TargetCharacter.GetWorldObject () == null) {
						return;
				}
				GrowthEffect growthEffect = TargetCharacter.GetWorldObject ().GetComponent<GrowthEffect> ();	
				if (growthEffect == null) {
						return;
				}
		
				growthEffect.Init (Stacks);
		}
		
		void OnClientCharacterDefeated (CharacterManager character)
		{
				if (TargetCharacter == null) {
						return;
				}

				if (TargetCharacter != character) {
						return;
				}
		
				if (TargetCharacter.GetWorldObject () != null) {
		
						GrowthEffect growthEffect = TargetCharacter.GetWorldObject ().GetComponent<GrowthEffect> ();	
						if (growthEffect != null) {
								// Resets the growth visual to zero stacks before removal, since
								// Remove itself does not touch the visual.
								growthEffect.Init (0);
						}
				}
				TargetCharacter.RemoveEffect (this);
		}	
}
