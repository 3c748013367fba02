/// <summary>
/// Replaces a character with another character definition for the effect's duration, then restores
/// it. Activate saves a copy of the current model in the team's Transforms list, keyed by
/// BattleCharacterGuid. It then rebuilds the cached character from
/// GameMetadata.Characters[floor(Potency)] through SwapCharacterManager, which carries the share of
/// lost health across. Remove finds that saved copy, swaps it back and deletes it from the list.
/// Activate sets happened, which delays the visual reload in LoadFX until the next turn start, turn
/// end, round end or hit on the target. A reapplication is cancelled and, when dispellable, copies
/// its data into this effect and activates it again.
/// </summary>
public class StatusEffect_Transform : StatusEffect
{
	public StatusEffect_Transform()
		: base()
	{
	}

	public override void Init()
	{
		base.Init();
		BattleEvents.OnBattleEndIn += this.OnBattleEndIn;
		BattleEvents.OnRoundEndIn += this.OnRoundEndIn;
		BattleEvents.OnRoundEndOut += this.OnRoundEndOut;
		BattleEvents.OnTurnEndIn += this.OnTurnEndIn;
		BattleEvents.OnTurnStartIn += this.OnTurnStartIn;
		BattleEvents.OnAbilityAnimationComplete += this.OnAbilityAnimationComplete;
		BattleEvents.OnVisualImpact += this.OnVisualImpact;
		BattleEvents.OnStatusEffectAdded += this.OnStatusEffectAdded;
		BattleEvents.OnCharacterLoaded += this.OnCharacterLoaded;
	}

	public override void Activate()
	{
		base.Activate();
		if (TargetCharacter == null)
		{
			return;
		}
		if (TargetCharacter.CachedAccount == null)
		{
			return;
		}
		if (TargetCharacter.CachedAccount.Team == null)
		{
			return;
		}
		if (TargetCharacter.CachedAccount.Team.Transforms == null)
		{
			TargetCharacter.CachedAccount.Team.Transforms = new System.Collections.Generic.List<TorlaNex.MightAndMayhem.Client.Models.BattleSystem.BattleCharacterModel>();
		}
		happened = true;
		// The unload event is raised before the cached model is changed.
		BattleEvents.CharacterUnloaded(TargetCharacter);
		// The copy is taken before SwapCharacterManager changes CachedCharacter, so it holds the
		// original form.
		TorlaNex.MightAndMayhem.Client.Models.BattleSystem.BattleCharacterModel battleCharacterModel = TargetCharacter.CachedCharacter.Duplicate(false);
		// Potency is the character index, so a Potency of 12.7 selects Characters[12].
		TorlaNex.MightAndMayhem.Client.Data.Character character = GameMetadata.Characters[UnityEngine.Mathf.FloorToInt(Potency)];
		// The current evolution is kept only if the new character defines it. Otherwise evolution
		// 1 is used.
		int evolution = 1;
		if (character.Evolutions.ContainsKey(TargetCharacter.CachedCharacter.Evolution))
		{
			evolution = TargetCharacter.CachedCharacter.Evolution;
		}
		SwapCharacterManager(character.BuildBattleCharacter(TargetCharacter.CachedCharacter.Level, evolution, 1, TargetCharacter.CachedCharacter.BaseStatMultiplier, null));
		// If a saved copy already exists for this character, as on re-activation, Activate
		// returns. The first saved form is kept, so Remove restores the original rather than an
		// intermediate form.
		foreach (TorlaNex.MightAndMayhem.Client.Models.BattleSystem.BattleCharacterModel item in TargetCharacter.CachedAccount.Team.Transforms)
		{
			if (item.BattleCharacterGuid == TargetCharacter.BattleCharacterGuid)
			{
				return;
			}
		}
		// The saved copy is stored without its status effects.
		battleCharacterModel.StatusEffects.Clear();
		TargetCharacter.CachedAccount.Team.Transforms.Add(battleCharacterModel);
	}

	public override void Remove()
	{
		base.Remove();
		BattleEvents.OnBattleEndIn -= this.OnBattleEndIn;
		BattleEvents.OnRoundEndIn -= this.OnRoundEndIn;
		BattleEvents.OnRoundEndOut -= this.OnRoundEndOut;
		BattleEvents.OnTurnEndIn -= this.OnTurnEndIn;
		BattleEvents.OnTurnStartIn -= this.OnTurnStartIn;
		BattleEvents.OnAbilityAnimationComplete -= this.OnAbilityAnimationComplete;
		BattleEvents.OnVisualImpact -= this.OnVisualImpact;
		BattleEvents.OnStatusEffectAdded -= this.OnStatusEffectAdded;
		BattleEvents.OnCharacterLoaded -= this.OnCharacterLoaded;
		if (TargetCharacter == null)
		{
			return;
		}
		if (TargetCharacter.CachedAccount == null)
		{
			return;
		}
		if (TargetCharacter.CachedAccount.Team == null)
		{
			return;
		}
		if (TargetCharacter.CachedAccount.Team.Transforms == null)
		{
			TargetCharacter.CachedAccount.Team.Transforms = new System.Collections.Generic.List<TorlaNex.MightAndMayhem.Client.Models.BattleSystem.BattleCharacterModel>();
		}
		TorlaNex.MightAndMayhem.Client.Models.BattleSystem.BattleCharacterModel battleCharacterModel = null;
		foreach (TorlaNex.MightAndMayhem.Client.Models.BattleSystem.BattleCharacterModel current in TargetCharacter.CachedAccount.Team.Transforms)
		{
			if (current.BattleCharacterGuid == TargetCharacter.BattleCharacterGuid)
			{
				battleCharacterModel = current;
				break;
			}
		}
		if (battleCharacterModel == null)
		{
			return;
		}
		BattleManager.DelayProcessing(0.3f);
		System.Guid battleCharacterGuid = battleCharacterModel.BattleCharacterGuid;
		SwapCharacterManager(battleCharacterModel);
		int snapshotIndex = -1;
		// Finds the last entry with the restored Guid and removes only that one.
		for (int i = 0; i < TargetCharacter.CachedAccount.Team.Transforms.Count; i++)
		{
			TorlaNex.MightAndMayhem.Client.Models.BattleSystem.BattleCharacterModel entry = TargetCharacter.CachedAccount.Team.Transforms[i];
			if (entry.BattleCharacterGuid == battleCharacterGuid)
			{
				snapshotIndex = i;
			}
		}
		if (snapshotIndex >= 0)
		{
			TargetCharacter.CachedAccount.Team.Transforms.RemoveAt(snapshotIndex);
		}
		LoadFX();
	}

	private void OnBattleEndIn()
	{
		Remove();
	}

	private void OnRoundEndIn(int activeTeamId)
	{
		// A negative Stacks never counts down, so the effect lasts until battle end. With Stacks
		// 1, the first round end reaches 0 and removes it.
		if (Stacks < 0)
		{
			return;
		}
		Stacks--;
		if (Stacks > 0)
		{
			return;
		}
		if (TargetCharacter == null)
		{
			return;
		}
		TargetCharacter.RemoveEffect(this);
	}

	private void OnRoundEndOut(int activeTeamId)
	{
		// Whichever of these four handlers runs first clears happened, so the visual reload runs
		// once per activation.
		if (!happened)
		{
			return;
		}
		happened = false;
		LoadFX();
	}

	private void OnTurnEndIn()
	{
		if (!happened)
		{
			return;
		}
		happened = false;
		LoadFX();
	}

	private void OnTurnStartIn()
	{
		if (!happened)
		{
			return;
		}
		happened = false;
		LoadFX();
	}

	private void OnAbilityAnimationComplete(BattleAbility ability)
	{
	}

	private void OnVisualImpact(BattleAbility ability, CharacterManager target)
	{
		if (TargetCharacter == null)
		{
			return;
		}
		if (TargetCharacter != target)
		{
			return;
		}
		if (!happened)
		{
			return;
		}
		happened = false;
		LoadFX();
	}

	private void OnStatusEffectAdded(TorlaNex.MightAndMayhem.Client.Models.BattleSystem.BattleStatusEffectModel model, ref bool cancelApplication)
	{
		if (model.Type != Data.Type)
		{
			return;
		}
		if (model.Target != Data.Target)
		{
			return;
		}
		// Any repeat application is cancelled. A non-dispellable effect stops here, and a
		// dispellable one takes on the new data and calls Activate again.
		cancelApplication = true;
		if (!Data.IsDispellable)
		{
			return;
		}
		Data.IconOverride = model.IconOverride;
		Data.FXOverride = model.FXOverride;
		Data.NameId = model.NameId;
		Data.Potency = model.Potency;
		Data.Source = model.Source;
		Data.SourceAbility = model.SourceAbility;
		Data.SourceAccount = model.SourceAccount;
		Data.Stacks = model.Stacks;
		Data.IsNegative = model.IsNegative;
		Data.IsDispellable = model.IsDispellable;
		Activate();
	}

	private void OnCharacterLoaded(CharacterManager character)
	{
		if (TargetCharacter == null)
		{
			return;
		}
		if (TargetCharacter != character)
		{
			return;
		}
		// Abilities are refreshed only when the character's team is the active one.
		if (TargetCharacter.TeamId == BattleSystem.CurrentBattle.BattleData.ActiveTeamId)
		{
			TargetCharacter.SetActiveAbilities();
		}
		UnityEngine.GameObject worldObject = TargetCharacter.GetWorldObject();
		if (worldObject != null)
		{
			// The Animator is looked up on the root object only, not on its children.
			UnityEngine.Animator animator = worldObject.GetComponent<UnityEngine.Animator>();
			if (animator != null)
			{
				animator.Play("Idle");
			}
		}
	}

	private void LoadFX()
	{
		if (TargetCharacter == null)
		{
			return;
		}
		// The character model is reloaded before the prefab is placed at its position.
		BattleManager.LoadCharacter(TargetCharacter, true);
		// Uses the "Transmogrify" prefab when FXOverride is null or empty. If the prefab does not
		// load, no effect spawns and no health event is raised.
		string path = string.Format("Cinematic/Prefabs/{0}", (Data.FXOverride != null && Data.FXOverride.Length > 0) ? Data.FXOverride : "Transmogrify");
		UnityEngine.GameObject prefab = (UnityEngine.GameObject)UnityEngine.Resources.Load(path);
		if (prefab == null)
		{
			return;
		}
		UnityEngine.Object.Instantiate<UnityEngine.GameObject>(prefab, TargetCharacter.GetWorldObject().transform.position, prefab.transform.rotation);
		BattleEvents.VisualHealthModified(TargetCharacter);
	}

	public void SwapCharacterManager(TorlaNex.MightAndMayhem.Client.Models.BattleSystem.BattleCharacterModel data)
	{
		if (TargetCharacter == null)
		{
			return;
		}
		if (data == null)
		{
			return;
		}
		TargetCharacter.CachedCharacter.CharacterID = data.CharacterID;
		TargetCharacter.CachedCharacter.Power = data.Power;
		TargetCharacter.CachedCharacter.Level = data.Level;
		TargetCharacter.CachedCharacter.Evolution = data.Evolution;
		// Keeps the share of health already lost. At a 0.6 health ratio the lost share is 0.4, so
		// a new Health of 500 gives HealthMod floor(500 × -0.4) = -200.
		float lostHealthRatio = 1f - TargetCharacter.CachedCharacter.CurrentHealthRatio;
		TargetCharacter.CachedCharacter.Health = data.Health;
		TargetCharacter.CachedCharacter.HealthMod = UnityEngine.Mathf.FloorToInt(data.Health * -lostHealthRatio);
		// Init runs after every field is copied, so the manager rebuilds from the new character's
		// data before the health event is raised.
		TargetCharacter.Init();
		BattleEvents.CharacterHealthModified(TargetCharacter);
	}
}
