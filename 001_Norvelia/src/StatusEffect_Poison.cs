/*
 * Deals Potency damage to its holder at the end of each round and counts Stacks down, so Stacks is
 * the number of ticks left; at zero the effect removes itself. A matching re-application from the
 * same source and ability either merges into this effect or replaces it. Defeat of the holder
 * removes it.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect_Poison : StatusEffect
{

		public StatusEffect_Poison ()
				: base ()
		{
		}

		public override void Init ()
		{
				base.Init ();
				BattleEvents.OnRoundEndIn += OnRoundEndIn;
				BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
				BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
		}

		public override void Remove ()
		{
				base.Remove ();
				BattleEvents.OnRoundEndIn -= OnRoundEndIn;
				BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
				BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;	
		}

		protected override string IconId ()
		{
				return "iS1";
		}

		void OnRoundEndIn (int AccountRefID)
		{
				if (TargetCharacter == null) {
						return;
				}

				TargetCharacter.ApplyDamage (null, Potency, QueuedTextTriggers.Immediate, true, "poison");
				Stacks--;
				if (Stacks > 0) {
						return;
				}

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
				if (model.Source != Data.Source) {
						return;
				}
				if (model.SourceAbility != Data.SourceAbility) {
						return;
				}

				// Keeps the longer duration either way. A stronger incoming poison takes over and
				// carries that duration: with current Stacks 2 and Potency 10, an incoming Stacks
				// 1 at Potency 12 starts with 2 stacks. An equal or weaker one is cancelled after
				// extending this one.
				Stacks = Mathf.Max (model.Stacks, Stacks);
				if (model.Potency > Potency) {
						model.Stacks = Stacks;
						TargetCharacter.RemoveEffect (this);
						return;
				}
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
