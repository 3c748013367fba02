/*
 * Loses one stack per round end. When the count reaches zero on a living target, it plays a kill
 * FX and, 0.3 seconds later, deals damage equal to the target's current health, then removes
 * itself. The damage is credited to the first MarkedForDeath ability effect on the source
 * character, if any. A target marker FX sits at the target's starting position and is reloaded on
 * activation, battle start and each ability animation completion.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;

public class StatusEffect_MarkedForDeath : StatusEffect
{
	public override void Init()
	{
		base.Init();

		BattleEvents.OnBattleStartIn += OnBattleStartIn;

		BattleEvents.OnRoundEndIn += OnRoundEndIn;

		BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;

		BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;

		BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
	}

	public override void Activate()
	{
		base.Activate();

		LoadFX();
	}

	public override void Remove()
	{
		base.Remove();

		BattleEvents.OnBattleStartIn -= OnBattleStartIn;

		BattleEvents.OnRoundEndIn -= OnRoundEndIn;

		BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;

		BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;

		BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;

		if (fx != null)
		{
			UnityEngine.Object.Destroy(fx);
		}
	}

	protected override string IconId()
	{
		return "iS51";
	}

	private void OnBattleStartIn()
	{
		if (!Data.HasActivated)
		{
			return;
		}

		LoadFX();
	}

	private void OnRoundEndIn(int activeTeamId)
	{
		Stacks--;

		if (Stacks > 0)
		{
			return;
		}

		if (TargetCharacter == null)
		{
			return;
		}

		if (!TargetCharacter.CachedCharacter.IsDead)
		{
			// The nested search stops at the first matching effect. With no source character or no
			// match, sourceEffect stays null.
			BattleAbilityEffect sourceEffect = null;

			if (SourceCharacter != null)
			{
				foreach (var ability in SourceCharacter.ActiveAbilities)
				{
					foreach (var effect in ability.BattleAbilityEffects)
					{
						if (effect.EffectType == EffectTypes.MarkedForDeath)
						{
							sourceEffect = effect;

							break;
						}
					}

					if (sourceEffect != null)
					{
						break;
					}
				}
			}

			// Both delays are 0.3 seconds, so battle processing is held for the same span the
			// damage callback waits.
			BattleManager.DelayProcessing(0.3f);

			BattleManager.LoadFX("MarkedForDeath_Kill", null, string.Empty, TargetCharacter.StartingPosition + UnityEngine.Vector3.up * 0.1f);

			ThreadedDelegate.ExecuteDelayed(0.3f, () =>
			{
				// Current health is read when the callback runs, not when it was scheduled, so the
				// damage matches the target's health at that later moment.
				TargetCharacter.ApplyDamage(sourceEffect, TargetCharacter.CachedCharacter.CurrentHealth, QueuedTextTriggers.Immediate, true, string.Empty);
			});
		}

		if (TargetCharacter == null)
		{
			return;
		}

		TargetCharacter.RemoveEffect(this);
	}

	private void OnAbilityAnimationComplete(BattleAbility ability)
	{
		LoadFX();
	}

	private void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
	{
		if (model.Type != Data.Type)
		{
			return;
		}

		if (model.Target != Data.Target)
		{
			return;
		}

		// An incoming mark with more stacks is cancelled; one with equal or fewer stacks replaces
		// this mark.
		if (model.Stacks > Stacks)
		{
			cancelApplication = true;

			return;
		}

		if (TargetCharacter == null)
		{
			return;
		}

		TargetCharacter.RemoveEffect(this);
	}

	private void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
	{
		if (TargetCharacter == null)
		{
			return;
		}

		if (TargetCharacter != character)
		{
			return;
		}

		TargetCharacter.RemoveEffect(this);
	}

	private void LoadFX()
	{
		if (fx != null)
		{
			return;
		}

		if (TargetCharacter == null)
		{
			return;
		}

		if (TargetCharacter.GetWorldObject() == null)
		{
			return;
		}

		// The marker is placed at a fixed position just above StartingPosition, not attached to
		// the world object.
		fx = BattleManager.LoadFX("MarkedForDeath_Target", null, string.Empty, TargetCharacter.StartingPosition + UnityEngine.Vector3.up * 0.1f);
	}
}
