/*
 * Raises the holder's PowerMod by the floored Potency while the effect lasts, and Remove subtracts
 * the same amount; for example, Potency 2.7 adds 2 and later takes 2 back. The effect ends when
 * the source is missing or dead at turn start, when the holder or the source is defeated, when the
 * holder is reloaded, or when a new effect of the same type reaches the same holder.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;
using System.Collections.Generic;

public class StatusEffect_PassivePowerBoost : StatusEffect
{

		public StatusEffect_PassivePowerBoost ()
				: base ()
		{
		}

		public override void Init ()
		{
				base.Init ();
				BattleEvents.OnTurnStartIn += OnTurnStartIn;
				BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
				BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
				BattleEvents.OnCharacterLoaded += OnCharacterLoaded;
		}

		public override void Activate ()
		{
				base.Activate ();
		
				if (TargetCharacter == null) {
						return;
				}

				TargetCharacter.CachedCharacter.PowerMod += Mathf.FloorToInt (Data.Potency);		
		}

		public override void Remove ()
		{
				base.Remove ();
				BattleEvents.OnTurnStartIn -= OnTurnStartIn;
				BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
				BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
				BattleEvents.OnCharacterLoaded -= OnCharacterLoaded;
		
				if (TargetCharacter == null) {
						return;
				}
				TargetCharacter.CachedCharacter.PowerMod -= Mathf.FloorToInt (Data.Potency);
		}

		protected override string IconId ()
		{
				return "iS72";
		}

		void OnTurnStartIn ()
		{	
				if (TargetCharacter == null) {
						return;
				}

				if (SourceCharacter == null || SourceCharacter.CachedCharacter.IsDead) {
						TargetCharacter.RemoveEffect (this);
				}
		}

		void OnStatusEffectAdded (BattleStatusEffectModel model, ref bool cancelApplication)
		{
				if (model.Type != Data.Type) {
						return;
				}
				if (model.Target != Data.Target) {
						return;
				}
				// Leaves cancelApplication unset, so the incoming effect replaces this one instead
				// of stacking with it.
				TargetCharacter.RemoveEffect (this);
		}

		void OnCharacterDefeated (CharacterManager character, BattleAbilityEffect source)
		{
				if (TargetCharacter == null) {
						return;
				}

				if (character != TargetCharacter && character != SourceCharacter) {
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
				// A reload of the holder ends the boost outright instead of reapplying it.
				TargetCharacter.RemoveEffect (this);
		}
}
