/*
 * Forces the holder's auto-targeted effects onto the character that provoked it, for Stacks
 * rounds. Each round end counts Stacks down and removes the effect at zero. Defeat of either the
 * holder or the provoker ends it, and a new provoke on the same holder replaces this one.
 */
using UnityEngine;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect_Provoke : StatusEffect
{

		public StatusEffect_Provoke ()
				: base ()
		{
		}

		public override void Init ()
		{
				base.Init ();
				BattleEvents.OnRoundEndIn += OnRoundEndIn;
				BattleEvents.OnAbilityEffectRequestsTarget += OnAbilityEffectRequestsTarget;
				BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
				BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
		}

		public override void Remove ()
		{
				base.Remove ();
				BattleEvents.OnRoundEndIn -= OnRoundEndIn;
				BattleEvents.OnAbilityEffectRequestsTarget -= OnAbilityEffectRequestsTarget;
				BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
				BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;
		}

		protected override string IconId ()
		{
				return "iS7";
		}

		void OnRoundEndIn (int activeTeamId)
		{
				// The count drops even while TargetCharacter is null; only the removal needs the
				// holder.
				Stacks--;
				if (Stacks > 0) {
						return;
				}

				if (TargetCharacter == null) {
						return;
				}

				TargetCharacter.RemoveEffect (this);
		}

		void OnAbilityEffectRequestsTarget (BattleAbilityEffect effect, CharacterManager target, ref bool canTarget)
		{
				if (effect == null) {
						return;
				}

				if (effect.SourceCharacter == null) {
						return;
				}

				if (effect.SourceCharacter != TargetCharacter) {
						return;
				}

				if (SourceCharacter == null) {
						return;
				}

				// From here on, an enemy other than the provoker is refused for the listed
				// methods, while allies pass the next check and stay allowed.
				if (SourceCharacter == target) {
						return;
				}
		
				if (target.TeamId == TargetCharacter.TeamId) {
						return;
				}

				// Only these automatic methods are restricted; any other targeting method can
				// still pick a different enemy.
				if (effect.TargetingMethod == TargetingMethods.HighestHP 
						|| effect.TargetingMethod == TargetingMethods.HighestLP
						|| effect.TargetingMethod == TargetingMethods.HighestMP
						|| effect.TargetingMethod == TargetingMethods.LowestHP
						|| effect.TargetingMethod == TargetingMethods.LowestLP
						|| effect.TargetingMethod == TargetingMethods.Random
				) {
						canTarget = false;
						return;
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
				if (TargetCharacter == null) {
						return;
				}
				// cancelApplication is left false, so the newer provoke takes over.
				TargetCharacter.RemoveEffect (this);
		}

		void OnCharacterDefeated (CharacterManager character, BattleAbilityEffect source)
		{
				if (TargetCharacter != null && TargetCharacter == character) {
						TargetCharacter.RemoveEffect (this);
						return;
				}
	
				if (SourceCharacter != null && SourceCharacter == character) {
						TargetCharacter.RemoveEffect (this);
						return;
				}
		}
}
