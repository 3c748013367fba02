/*
 * Shields its holder by cutting incoming damage by Potency as a fraction, except against attackers
 * of one race, which is held in Stacks rather than a stack count. The shield FX loads on
 * activation, on battle start or on reload of the holder, once per instance, and Remove destroys
 * it. Defeat of the holder ends the effect.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect_RaceShield : StatusEffect
{
	
		public StatusEffect_RaceShield ()
				: base ()
		{
		}

		public override void Init ()
		{
				base.Init ();
				BattleEvents.OnBattleStartIn += OnBattleStartIn;
				BattleEvents.OnDamageAllocation += OnDamageAllocation;
				BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
				BattleEvents.OnCharacterLoaded += OnCharacterLoaded;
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
				BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
				BattleEvents.OnCharacterLoaded -= OnCharacterLoaded;
		
				if (fx != null) {
						Destroy (fx);
				}
		}

		protected override string IconId ()
		{
				return "iS9";
		}

		void OnBattleStartIn ()
		{
				if (!Data.HasActivated) {
						// wait to activate passive effects until after starting images have been loaded.
						return;
				}
				LoadFX ();
		}

		void OnDamageAllocation (BattleAbilityEffect effect, CharacterManager target, string damageType, ref float value)
		{
				if (TargetCharacter == null) {
						return;
				}
		
				if (TargetCharacter != target) {
						return;
				}
		
				if (BattleManager.Instance.PlayerForfeited) {
						return;
				}
		
				// Stacks is compared with the attacker's base race cast to int, and a hit from
				// that race passes at full strength. A hit with no effect or no source character
				// is still reduced.
				if (effect != null && effect.SourceCharacter != null && (int)effect.SourceCharacter.CachedCharacter.GetBaseCharacter ().CharacterRace == Stacks) {
						return;
				}
		
				// For example, Potency 0.3 turns 100 damage into 70, and Potency 1 blocks all of
				// it.
				value *= 1f - Potency;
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

		private void LoadFX ()
		{
				if (fx != null) {
						return;
				}
		
				if (TargetCharacter == null) {
						return;
				}
		
				if (TargetCharacter.GetWorldObject () == null) {
						return;
				}
		
				// An empty FXOverride falls back to the default "Shield" FX.
				fx = BattleManager.LoadFX (Data.FXOverride.Length > 0 ? Data.FXOverride : "Shield", TargetCharacter.GetWorldObject (), "b_Origin", string.Empty);
		}
}
