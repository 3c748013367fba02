using System;
using System.Collections;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

/// <summary>
/// Leaves the bearer as soon as a round ends while they are alive, so the countdown only runs while
/// they are dead.
/// </summary>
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
		bool flag = base.TargetCharacter == null;
		if (flag)
		{
			return;
		}
		bool flag2 = !base.TargetCharacter.CachedCharacter.IsDead;
		if (flag2)
		{
			base.TargetCharacter.RemoveEffect(this);
		}
		else
		{
			// Counts down only while dead. The revive happens on the round end where Stacks
			// reaches zero.
			base.Stacks--;
			bool flag3 = base.Stacks > 0;
			if (!flag3)
			{
				// Started before the revive, with its own delay, so the ash pile is cleared after
				// the revive has begun.
				base.StartCoroutine(this.ShowFX());
				// Revives at Health * Potency with a different final argument from Reanimate. The
				// text appears only when the revive succeeds.
				bool flag4 = base.TargetCharacter.ApplyRevive(null, (float)base.TargetCharacter.CachedCharacter.Health * this.Potency, 1.8f, false);
				if (flag4)
				{
					BattleHUD.ShowFloatingText(base.TargetCharacter, Localization.GetString(4839, new object[0]), QueuedTextTriggers.Immediate);
				}
			}
		}
	}

	private void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
	{
		bool flag = model.Type != this.Data.Type;
		if (flag)
		{
			return;
		}
		bool flag2 = model.Target != this.Data.Target;
		if (flag2)
		{
			return;
		}
		cancelApplication = true;
		base.Stacks = Math.Min(model.Stacks, base.Stacks);
	}

	private void OnCharacterRevived(CharacterManager character)
	{
		bool flag = base.TargetCharacter == null;
		if (flag)
		{
			return;
		}
		bool flag2 = base.TargetCharacter != character;
		if (flag2)
		{
			return;
		}
		base.TargetCharacter.RemoveEffect(this);
	}

	private IEnumerator ShowFX()
	{
		yield return new WaitForSeconds(1.75f);
		// The bearer or its world object may be gone after the wait, so each is checked again.
		bool flag = base.TargetCharacter == null;
		if (!flag)
		{
			GameObject wo = base.TargetCharacter.GetWorldObject();
			bool flag2 = wo == null;
			if (!flag2)
			{
				Transform wot = wo.transform;
				bool flag3 = wot == null;
				if (!flag3)
				{
					GameObject reanimateFX = (GameObject)Resources.Load("Cinematic/Prefabs/Reincarnate", typeof(GameObject));
					bool flag4 = reanimateFX != null;
					if (flag4)
					{
						UnityEngine.Object.Instantiate<GameObject>(reanimateFX, wot.position, reanimateFX.transform.rotation);
					}
					Transform AshPile = wot.Find("b_Origin/Death_Ashes(Clone)");
					bool flag5 = AshPile != null;
					if (flag5)
					{
						// Detached from the character before it is destroyed 1.5 seconds later, so
						// the pile outlives any change to the character model.
						BattleSceneLoader.AddChild(AshPile, BattleSceneLoader.BattleObjectTypes.Effects);
						UnityEngine.Object.Destroy(AshPile.gameObject, 1.5f);
					}
				}
			}
		}
		yield break;
	}
}
