/*
 * Brings a dead target back after a countdown in Stacks, with Health times Potency, and drops
 * itself if the target is alive at a round end. Only while the target is dead does a round end
 * lower Stacks; at zero or below it starts ShowFX and calls ApplyRevive, showing floating text on
 * success. Reapplication on the same target is cancelled and keeps the shorter countdown, and any
 * revive of the target removes the effect.
 */
using System;
using System.Collections;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect_Reincarnate : global::StatusEffect
{
	public StatusEffect_Reincarnate()
	{
	}

	public override void Init()
	{
		base.Init();
		BattleEvents.OnRoundEndIn += new Action<int>(this.OnRoundEndIn);
		BattleEvents.OnStatusEffectAdded += new BattleEvents.StatusEffectApplicationRequest(this.OnStatusEffectAdded);
		BattleEvents.OnCharacterRevived += new Action<CharacterManager>(this.OnCharacterRevived);
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnRoundEndIn -= new Action<int>(this.OnRoundEndIn);
		BattleEvents.OnStatusEffectAdded -= new BattleEvents.StatusEffectApplicationRequest(this.OnStatusEffectAdded);
		BattleEvents.OnCharacterRevived -= new Action<CharacterManager>(this.OnCharacterRevived);
	}

	protected override string IconId()
	{
		return "iS44";
	}

	private void OnRoundEndIn(int activeTeamId)
	{
		if (base.TargetCharacter == null)
		{
			return;
		}
		// A living target at round end gets the effect removed at once, without counting down.
		if (!base.TargetCharacter.CachedCharacter.IsDead)
		{
			base.TargetCharacter.RemoveEffect(this);
		}
		else
		{
			base.Stacks--;
			if (base.Stacks <= 0)
			{
				// ShowFX starts before the revive and regardless of its result; after its 1.75
				// second wait its null checks run against whatever state the target has by then.
				base.StartCoroutine(this.ShowFX());
				if (base.TargetCharacter.ApplyRevive(null, base.TargetCharacter.CachedCharacter.Health * this.Potency, 1.8f, false))
				{
					BattleHUD.ShowFloatingText(base.TargetCharacter, Localization.GetString(4839, new object[0]), QueuedTextTriggers.Immediate);
				}
			}
		}
	}

	private void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
	{
		if (model.Type != this.Data.Type)
		{
			return;
		}
		if (model.Target != this.Data.Target)
		{
			return;
		}
		cancelApplication = true;
		base.Stacks = Math.Min(model.Stacks, base.Stacks);
	}

	private void OnCharacterRevived(CharacterManager character)
	{
		if (base.TargetCharacter == null)
		{
			return;
		}
		if (base.TargetCharacter != character)
		{
			return;
		}
		base.TargetCharacter.RemoveEffect(this);
	}

	private IEnumerator ShowFX()
	{
		yield return new WaitForSeconds(1.75f);
		if (base.TargetCharacter != null)
		{
			GameObject wo = base.TargetCharacter.GetWorldObject();
			if (wo != null)
			{
				Transform wot = wo.transform;
				if (wot != null)
				{
					GameObject reanimateFX = (GameObject)Resources.Load("Cinematic/Prefabs/Reincarnate", typeof(GameObject));
					if (reanimateFX != null)
					{
						UnityEngine.Object.Instantiate<GameObject>(reanimateFX, wot.position, reanimateFX.transform.rotation);
					}
					// Looks for an ash object under the model's b_Origin child; if found it goes
					// to BattleSceneLoader's Effects group and is destroyed 1.5 seconds later.
					Transform AshPile = wot.Find("b_Origin/Death_Ashes(Clone)");
					if (AshPile != null)
					{
						BattleSceneLoader.AddChild(AshPile, BattleSceneLoader.BattleObjectTypes.Effects);
						UnityEngine.Object.Destroy(AshPile.gameObject, 1.5f);
					}
				}
			}
		}
		yield break;
	}
}
