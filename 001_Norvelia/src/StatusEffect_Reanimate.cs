/*
 * Revives its dead target after a countdown held in Stacks, restoring Health times Potency. Each
 * round end lowers Stacks by one; at zero or below it calls ApplyRevive and, on success, shows
 * floating text and starts the spawnFX coroutine. A second application on the same target is
 * cancelled and can only shorten the countdown. Any revive of the target removes the effect.
 */
using System;
using System.Collections;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect_Reanimate : StatusEffect
{
	public StatusEffect_Reanimate()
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
		return "iS11";
	}

	private void OnRoundEndIn(int activeTeamId)
	{
		// If ApplyRevive returns false, Stacks stays at or below zero, so the revive is tried
		// again at each later round end.
		base.Stacks--;
		if (base.Stacks > 0)
		{
			return;
		}
		if (base.TargetCharacter == null)
		{
			return;
		}
		if (base.TargetCharacter.ApplyRevive(null, base.TargetCharacter.CachedCharacter.Health * this.Potency, 1.33f, false))
		{
			BattleHUD.ShowFloatingText(base.TargetCharacter, Localization.GetString(4838, new object[0]), QueuedTextTriggers.Immediate);
			// The coroutine is started by name, so renaming spawnFX breaks this call without a
			// compile error.
			base.StartCoroutine("spawnFX");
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
		// Keeps the smaller count, so the earlier of the two revives wins: 3 and 1 leave 1.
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

	private IEnumerator spawnFX()
	{
		Transform wot = base.TargetCharacter.GetWorldObject().transform;
		GameObject reanimateFX = (GameObject)Resources.Load("Cinematic/Prefabs/Reanimate", typeof(GameObject));
		UnityEngine.Object.Instantiate<GameObject>(reanimateFX, wot.position, reanimateFX.transform.rotation);
		yield return null;
		yield break;
	}
}
