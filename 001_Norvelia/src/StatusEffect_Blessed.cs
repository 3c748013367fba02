/*
 * Blessed turns its target into another character, chosen from GameMetadata.Characters by the
 * floor of Potency. Before the change it stores a copy of the original model in the team's
 * Transforms list under the character's guid. Activate only raises the happened flag. The first of
 * a round end, turn end, turn start, or visual impact on the target then clears the flag and runs
 * Trigger followed by LoadFX, so each activation transforms the target once. Remove finds the
 * stored copy, swaps its stats back, deletes the entry and negates Health into HealthMod. Battle
 * end and unloading of the target set HealthMod to the negated Health.
 */
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.MightAndMayhem.Client.Data;

public class StatusEffect_Blessed : StatusEffect
{
    public override void Init()
    {
        base.Init();
        BattleEvents.OnBattleEndIn += OnBattleEndIn;
        BattleEvents.OnCharacterUnloaded += OnCharacterUnloaded;
        BattleEvents.OnRoundEndOut += OnRoundEndOut;
        BattleEvents.OnTurnEndOut += OnTurnEndOut;
        BattleEvents.OnTurnStartIn += OnTurnStartIn;
        BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
        BattleEvents.OnVisualImpact += OnVisualImpact;
        BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
        BattleEvents.OnCharacterLoaded += OnCharacterLoaded;
    }

    public override void Activate()
    {
        base.Activate();
        // Any of the four trigger handlers may pick this up. Each clears the flag before calling
        // Trigger, so the ones that run later do nothing.
        happened = true;
    }

    public override void Remove()
    {
        base.Remove();
        BattleEvents.OnBattleEndIn -= OnBattleEndIn;
        BattleEvents.OnCharacterUnloaded -= OnCharacterUnloaded;
        BattleEvents.OnRoundEndOut -= OnRoundEndOut;
        BattleEvents.OnTurnEndOut -= OnTurnEndOut;
        BattleEvents.OnTurnStartIn -= OnTurnStartIn;
        BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
        BattleEvents.OnVisualImpact -= OnVisualImpact;
        BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
        BattleEvents.OnCharacterLoaded -= OnCharacterLoaded;
        // The restore path needs the account and team. Without them the target keeps its
        // transformed stats.
        if (TargetCharacter == null) return;
        if (TargetCharacter.CachedAccount == null) return;
        if (TargetCharacter.CachedAccount.Team == null) return;
        if (TargetCharacter.CachedAccount.Team.Transforms == null)
            TargetCharacter.CachedAccount.Team.Transforms = new System.Collections.Generic.List<BattleCharacterModel>();
        BattleCharacterModel memory = null;
        // The first entry whose guid matches is taken as the saved original.
        foreach (var ghost in TargetCharacter.CachedAccount.Team.Transforms)
        {
            if (ghost.BattleCharacterGuid == TargetCharacter.BattleCharacterGuid)
            {
                memory = ghost;
                break;
            }
        }
        // No saved entry means Trigger never stored one, for example when the effect is removed
        // before any trigger event. In that case nothing is restored.
        if (memory == null) return;
        BattleManager.DelayProcessing(0.5f);
        SwapCharacterManager(memory);
        TargetCharacter.CachedAccount.Team.Transforms.Remove(memory);
        // This runs after the swap, so the negated Health is the restored character's and not the
        // transformed one's.
        TargetCharacter.CachedCharacter.HealthMod = -TargetCharacter.CachedCharacter.Health;
    }

    private void OnBattleEndIn()
    {
        if (TargetCharacter == null) return;
        if (TargetCharacter.CachedCharacter == null) return;
        TargetCharacter.CachedCharacter.HealthMod = -TargetCharacter.CachedCharacter.Health;
    }

    private void OnCharacterUnloaded(CharacterManager character)
    {
        if (TargetCharacter == null) return;
        if (TargetCharacter != character) return;
        if (TargetCharacter.CachedCharacter == null) return;
        TargetCharacter.CachedCharacter.HealthMod = -TargetCharacter.CachedCharacter.Health;
    }

    private void OnRoundEndOut(int activeTeamId)
    {
        // Round end, turn end and turn start share this pattern and differ only in which event
        // consumes the flag.
        if (happened == false) return;
        happened = false;
        Trigger();
        LoadFX();
    }

    private void OnTurnEndOut()
    {
        if (happened == false) return;
        happened = false;
        Trigger();
        LoadFX();
    }

    private void OnTurnStartIn()
    {
        if (happened == false) return;
        happened = false;
        Trigger();
        LoadFX();
    }

    private void OnAbilityAnimationComplete(BattleAbility ability)
    {
    }

    private void OnVisualImpact(BattleAbility ability, CharacterManager target)
    {
        if (TargetCharacter == null) return;
        if (TargetCharacter != target) return;
        if (happened == false) return;
        happened = false;
        Trigger();
        LoadFX();
    }

    private void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
    {
        // A second copy on this target is refused while this one is held.
        if (model.Type != Data.Type) return;
        if (model.Target != Data.Target) return;
        // We should only be able to Have One Ghost Per Character
        cancelApplication = true;
    }

    private void OnCharacterLoaded(CharacterManager character)
    {
        if (TargetCharacter == null) return;
        if (TargetCharacter != character) return;
        // Abilities are refreshed only when the reloaded target belongs to the team whose turn it
        // currently is.
        if (TargetCharacter.TeamId == BattleSystem.CurrentBattle.BattleData.ActiveTeamId)
            TargetCharacter.SetActiveAbilities();
        var world = TargetCharacter.GetWorldObject();
        if (world != null)
        {
            var animator = world.GetComponent<Animator>();
            if (animator != null)
            {
                // The animator of the reloaded world object is reset to the "Idle" state when it
                // has one.
                animator.Play("Idle");
            }
        }
    }

    private void Trigger()
    {
        if (TargetCharacter == null) return;
        if (TargetCharacter.CachedAccount == null) return;
        if (TargetCharacter.CachedAccount.Team == null) return;
        if (TargetCharacter.CachedAccount.Team.Transforms == null)
            TargetCharacter.CachedAccount.Team.Transforms = new System.Collections.Generic.List<BattleCharacterModel>();

        // The unload event fires and the snapshot is taken before any effect is cleared or stat
        // changed, so the copy holds the pre-transform character.
        BattleEvents.CharacterUnloaded(TargetCharacter);
        var memory = TargetCharacter.CachedCharacter.Duplicate(false);
        TargetCharacter.RemoveAllEffectsExceptType(EffectTypes.Transform);
        // Potency is floored to pick the new character, so 12.9 selects entry 12.
        var newData = GameMetadata.Characters[Mathf.FloorToInt(Potency)];
        var evo = 1;
        // The current evolution carries over only if the new character defines it; otherwise
        // evolution 1 is used.
        if (newData.Evolutions.ContainsKey(TargetCharacter.CachedCharacter.Evolution))
            evo = TargetCharacter.CachedCharacter.Evolution;
        // The health modifier is cleared and the character reanimated before the swap, so
        // SwapCharacterManager computes its health ratio from this reset state.
        TargetCharacter.CachedCharacter.HealthMod = 0;
        TargetCharacter.Reanimate();
        this.SwapCharacterManager(newData.BuildBattleCharacter(TargetCharacter.CachedCharacter.Level, evo, 1, TargetCharacter.CachedCharacter.BaseStatMultiplier, null));
        // Only the first snapshot per guid is stored. A later Trigger on an already-transformed
        // target still swaps the stats but keeps the earlier entry.
        foreach (var ghost in TargetCharacter.CachedAccount.Team.Transforms)
        {
            if (ghost.BattleCharacterGuid == TargetCharacter.BattleCharacterGuid)
            {
                return; // if we already have a memory entry for the character, we must exit early to prevent infinite loops
            }
        }
        // The stored copy carries no status effects.
        memory.StatusEffects.Clear();
        TargetCharacter.CachedAccount.Team.Transforms.Add(memory);
    }

    private void LoadFX()
    {
        if (TargetCharacter == null) return;
        Debug.Log("Loading Ghost FX");
        // Processing is held for two seconds while the character reloads. The prefab path is
        // "Cinematic/Prefabs/" plus FXOverride, or plus "Transmogrify" when FXOverride is null or
        // empty.
        BattleManager.DelayProcessing(2.0f);
        BattleManager.LoadCharacter(TargetCharacter, true);
        var prefab = (GameObject)Resources.Load(string.Format("Cinematic/Prefabs/{0}", (Data.FXOverride != null && Data.FXOverride.Length > 0) ? Data.FXOverride : "Transmogrify"));
        // If the prefab does not load, VisualHealthModified is not raised either.
        if (prefab == null) return;
        GameObject.Instantiate(prefab, TargetCharacter.GetWorldObject().transform.position, prefab.transform.rotation);
        BattleEvents.VisualHealthModified(TargetCharacter);
    }

    public void SwapCharacterManager(BattleCharacterModel data)
    {
        if (TargetCharacter == null) return;
        if (data == null) return;
        TargetCharacter.CachedCharacter.CharacterID = data.CharacterID;
        TargetCharacter.CachedCharacter.Power = data.Power;
        TargetCharacter.CachedCharacter.Level = data.Level;
        TargetCharacter.CachedCharacter.Evolution = data.Evolution;
        // The missing share of health carries over to the new stats. With CurrentHealthRatio 0.75
        // and a new Health of 200, currentRatio is 0.25 and HealthMod becomes floor(-50) = -50.
        // With a new Health of 133 the product is -33.25, which floors to -34.
        float currentRatio = 1.0f - TargetCharacter.CachedCharacter.CurrentHealthRatio;
        TargetCharacter.CachedCharacter.Health = data.Health;
        TargetCharacter.CachedCharacter.HealthMod = Mathf.FloorToInt(data.Health * -currentRatio);
        // The manager is re-initialised only after every field is copied, so it sees the new
        // identity, power and health together.
        TargetCharacter.Init();
        BattleEvents.CharacterHealthModified(TargetCharacter);
    }
}
