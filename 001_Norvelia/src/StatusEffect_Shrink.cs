/*
 * Shrinks the bearer for a number of round ends held in Stacks, lowering its power and scaling its
 * model to 0.75. Activate subtracts the floor of Data.Potency from PowerMod and calls LoadFX;
 * Remove adds the same amount back, restores the scale and plays Voodoo_Bang again. LoadFX also
 * reruns at battle start for activated data and when the bearer's model reloads, with shrunkObject
 * keeping each model object from being scaled twice. Reapplication is cancelled but can extend the
 * duration, and defeat removes the effect.
 */
using System;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect_Shrink : global::StatusEffect
{
	/// <summary>
	/// The model object last scaled by LoadFX; comparing against it keeps a rerun from shrinking
	/// the same model twice.
	/// </summary>
	private Shrinker shrinker;

	private GameObject shrunkObject;

	public StatusEffect_Shrink()
	{
	}

	public override void Init()
	{
		base.Init();
		BattleEvents.OnBattleStartIn += new Action(this.OnBattleStartIn);
		BattleEvents.OnRoundEndIn += new Action<int>(this.OnRoundEndIn);
		BattleEvents.OnStatusEffectAdded += new BattleEvents.StatusEffectApplicationRequest(this.OnStatusEffectAdded);
		BattleEvents.OnCharacterDefeated += new Action<CharacterManager, BattleAbilityEffect>(this.OnCharacterDefeated);
		BattleEvents.OnCharacterLoaded += new Action<CharacterManager>(this.OnCharacterLoaded);
	}

	public override void Activate()
	{
		base.Activate();
		this.happened = true;
		if (base.TargetCharacter != null)
		{
			// Example: Potency 2.7 lowers PowerMod by 2, and Remove raises it by the same 2, since
			// both read Data.Potency and reapplication here changes only Stacks.
			base.TargetCharacter.CachedCharacter.PowerMod -= Mathf.FloorToInt(this.Data.Potency);
			this.LoadFX();
		}
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnBattleStartIn -= new Action(this.OnBattleStartIn);
		BattleEvents.OnRoundEndIn -= new Action<int>(this.OnRoundEndIn);
		BattleEvents.OnStatusEffectAdded -= new BattleEvents.StatusEffectApplicationRequest(this.OnStatusEffectAdded);
		BattleEvents.OnCharacterDefeated -= new Action<CharacterManager, BattleAbilityEffect>(this.OnCharacterDefeated);
		BattleEvents.OnCharacterLoaded -= new Action<CharacterManager>(this.OnCharacterLoaded);
		GameObject worldObject = (base.TargetCharacter != null) ? base.TargetCharacter.GetWorldObject() : null;
		if (worldObject != null)
		{
			Transform modelTransform = worldObject.transform;
			// Undoes the single 0.75 scale that LoadFX applies to the current model.
			modelTransform.localScale /= 0.75f;
			GameObject original = (GameObject)Resources.Load("Cinematic/Prefabs/Voodoo_Bang");
			UnityEngine.Object.Instantiate<GameObject>(original, worldObject.transform.position, original.transform.rotation);
		}
		if (base.TargetCharacter != null)
		{
			base.TargetCharacter.CachedCharacter.PowerMod += Mathf.FloorToInt(this.Data.Potency);
		}
	}

	protected override string IconId()
	{
		return "iS26";
	}

	private void OnBattleStartIn()
	{
		bool hasActivated = this.Data.HasActivated;
		if (!hasActivated)
		{
			return;
		}
		this.LoadFX();
	}

	private void OnRoundEndIn(int activeTeamId)
	{
		// Counts down once per round end for every team; the effect is removed when Stacks reaches
		// zero.
		base.Stacks--;
		if (base.Stacks > 0)
		{
			return;
		}
		if (base.TargetCharacter != null)
		{
			base.TargetCharacter.RemoveEffect(this);
		}
	}

	private void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
	{
		if (model.Type == this.Data.Type)
		{
			if (model.Target == this.Data.Target)
			{
				// Keeps the longer remaining duration and drops the new copy, so a repeat only
				// extends the duration.
				base.Stacks = Math.Max(model.Stacks, base.Stacks);
				cancelApplication = true;
			}
		}
	}

	private void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
	{
		if (base.TargetCharacter != null)
		{
			if (base.TargetCharacter == character)
			{
				base.TargetCharacter.RemoveEffect(this);
			}
		}
	}

	private void OnCharacterLoaded(CharacterManager character)
	{
		if (base.TargetCharacter != null)
		{
			if (base.TargetCharacter == character)
			{
				this.LoadFX();
			}
		}
	}

	private void LoadFX()
	{
		if (base.TargetCharacter != null)
		{
			GameObject worldObject = base.TargetCharacter.GetWorldObject();
			if (worldObject != null)
			{
				Transform modelTransform = worldObject.transform;
				// Scales each model once; later calls on the same model leave its scale as it is.
				if (this.shrunkObject != worldObject)
				{
					modelTransform.localScale *= 0.75f;
					this.shrunkObject = worldObject;
				}
				// The Voodoo_Bang effect plays on every call, including reloads where the scale is
				// left alone.
				GameObject original = (GameObject)Resources.Load("Cinematic/Prefabs/Voodoo_Bang");
				UnityEngine.Object.Instantiate<GameObject>(original, worldObject.transform.position, original.transform.rotation);
			}
		}
	}
}
