/*
 * Gives its holder a chance to parry a single-target enemy ability, which cancels that ability's
 * effects on the holder, and one parry uses the effect up. OnAbilityActivated rolls the parry and
 * sets happened. OnAbilityEvaded also sets happened when the hit was already evaded. The next
 * OnVisualImpact then consumes the mark, shows the Evade text unless suppressed, and removes the
 * effect. A second parry of the same type on the same holder is refused, and defeat of the holder
 * removes the effect.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect_Parry : StatusEffect
{

		/// <summary>
		/// Set when the Evade floating text must be skipped for the pending parry; OnVisualImpact
		/// clears it after reading it.
		/// </summary>
		bool ignoreFloatingText;

		public StatusEffect_Parry ()
				: base ()
		{
		}

		public override void Init ()
		{
				base.Init ();
				BattleEvents.OnVisualImpact += OnVisualImpact;
				BattleEvents.OnAbilityActivated += OnAbilityActivated;
				BattleEvents.OnAbilityEvaded += OnAbilityEvaded;
				BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
				BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
		}

		public override void Remove ()
		{
				base.Remove ();
				BattleEvents.OnVisualImpact -= OnVisualImpact;
				BattleEvents.OnAbilityActivated -= OnAbilityActivated;
				BattleEvents.OnAbilityEvaded -= OnAbilityEvaded;
				BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
				BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
		}

		protected override string IconId ()
		{
				return "iS34";
		}

		void OnVisualImpact (BattleAbility ability, CharacterManager target)
		{
				// Fires on any visual impact, not only the holder's, so a pending parry is
				// consumed at the first impact after it is marked.
				if (!happened) {
						return;
				}

				happened = false;
				if (!ignoreFloatingText) {
						BattleHUD.ShowFloatingText (
								TargetCharacter,
								Localization.GetString (StringIds.Evade),
								QueuedTextTriggers.Immediate);
				}
				ignoreFloatingText = false;
				TargetCharacter.RemoveEffect (this);
		}

		public void OnAbilityActivated (BattleAbility ability, CharacterManager target, ref bool ignoreEffects)
		{
				if (ability == null) {
						return;
				}

				if (TargetCharacter == null) {
						return;
				}

				if (TargetCharacter != target) {
						return;
				}

				if (TargetCharacter.TeamId == ability.TeamId) {
						return;
				}

				if (ability.IsBattleBoost) {
						return;
				}

				if (!ability.IsSingleTarget) {
						return;
				}

				if (ability.Type == AbilityTypes.Collateral) {
						return;
				}

				// Prevent multiple ability pierce	
				// Ability Piercing set to reference character status
				if (ability.SourceCharacter != null && ability.SourceCharacter.HasAbilityWithEffect (EffectTypes.AbilityPiercing)) {		
						if (!ability.SourceCharacter.HasStatusEffect (EffectTypes.InefectiveAbilities)) { // except if the source character has inefective abilities
								return;
						}
				}

				// The parry fails when random × Stacks exceeds Potency, so more stacks lower the
				// chance. For example, a roll of 0.6 with Stacks 2 gives 1.2, which beats Potency
				// 1 and lets the ability through.
				if ((BattleManager.Instance.GetRandomFloat () * Stacks) > Potency) {
						return;
				}

				happened = true;
				Debug.Log (
						string.Format (
								"Ability [{0}] was Parried by [{1}] Guid [{2}]!",
								Localization.GetString (ability.AbilityData.NameId),
								target.CachedCharacter.GetName (),
								target.BattleCharacterGuid.ToString ()
						)
				);
				// If ignoreEffects is already true, the ability is cancelled anyway, so the parry
				// still counts but shows no text. Otherwise, setting it here is what cancels the
				// ability's effects on the holder.
				if (ignoreEffects) {
						ignoreFloatingText = true;	// If effects have already been ignored, don't show floating text.
				} else {
						ignoreEffects = true;
				}
		}

		public void OnAbilityEvaded (BattleAbility ability, CharacterManager target)
		{
				if (ability == null) {
						return;
				}

				if (TargetCharacter == null) {
						return;
				}
		
				if (TargetCharacter != target) {
						return;
				}

				happened = true;
				ignoreFloatingText = true;	// Abilities that have already been evaded handle their own floating text.
		}

		void OnStatusEffectAdded (BattleStatusEffectModel model, ref bool cancelApplication)
		{
				if (model.Type != Data.Type) {
						return;
				}
				if (model.Target != Data.Target) {
						return;
				}
				// Keeps the current parry: a second one of the same type on the same holder is
				// refused rather than replacing it.
				cancelApplication = true;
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
}
