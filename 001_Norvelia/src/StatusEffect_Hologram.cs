/*
 * Turns the afflicted character into another character for a while, then turns it back. Activate
 * stores a copy of the character's model in its team's Transforms list, keyed by
 * BattleCharacterGuid, and rewrites the live model from the character picked by potency. Remove
 * finds that copy, writes it back and drops it from the list. Reloading the model waits on the
 * happened flag for the first of round end, turn start or end, ability animation end or visual
 * impact. OnCharacterLoaded then gives each loaded model the hologram shader and the Idle pose.
 */
using System.Collections.Generic;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect_Hologram : StatusEffect
{
    public override void Init()
    {
        base.Init();

        BattleEvents.OnBattleEndIn += OnBattleEndIn;
        BattleEvents.OnRoundEndIn += OnRoundEndIn;
        BattleEvents.OnRoundEndOut += OnRoundEndOut;
        BattleEvents.OnTurnEndIn += OnTurnEndIn;
        BattleEvents.OnTurnStartIn += OnTurnStartIn;
        BattleEvents.OnAbilityAnimationComplete += OnAbilityAnimationComplete;
        BattleEvents.OnVisualImpact += OnVisualImpact;
        BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
        BattleEvents.OnCharacterLoaded += OnCharacterLoaded;
    }

    public override void Activate()
    {
        base.Activate();
        if (TargetCharacter == null) return;
        if (TargetCharacter.CachedAccount == null) return;
        if (TargetCharacter.CachedAccount.Team == null) return;
        if (TargetCharacter.CachedAccount.Team.Transforms == null) TargetCharacter.CachedAccount.Team.Transforms = new List<BattleCharacterModel>();

        happened = true;
        BattleEvents.CharacterUnloaded(TargetCharacter);
        // The copy is taken before the swap, so it holds the form the character had on entry.
        BattleCharacterModel duplicate = TargetCharacter.CachedCharacter.Duplicate();

        // Potency, rounded down, picks the character to become from the metadata.
        Character cachedCharacter = GameMetadata.Characters[Mathf.FloorToInt(Potency)];
        int evolution = 1;

        // The current evolution carries over when the new character has one under that key;
        // otherwise evolution 1 is used.
        if (cachedCharacter.Evolutions.ContainsKey(TargetCharacter.CachedCharacter.Evolution))
        {
            evolution = TargetCharacter.CachedCharacter.Evolution;
        }

        SwapCharacterManager(cachedCharacter.BuildBattleCharacter(TargetCharacter.CachedCharacter.Level, evolution, 1, (int)TargetCharacter.CachedCharacter.BaseStatMultiplier, null) );

        //CHECK IF THE ORIGINAL CHARACTER IS ALREADY STORED
        foreach (BattleCharacterModel b in TargetCharacter.CachedAccount.Team.Transforms)
        {
            // If a copy for this guid is already stored, as when a Transform re-runs Activate, the
            // first copy stays. Remove then restores the form from before any hologram.
            if (b.BattleCharacterGuid == TargetCharacter.BattleCharacterGuid) return;
        } // if not - then push


        duplicate.StatusEffects.Clear();
        TargetCharacter.CachedAccount.Team.Transforms.Add(duplicate);
    }

    public override void Remove()
    {
        base.Remove();
        BattleEvents.OnBattleEndIn -= OnBattleEndIn;
        BattleEvents.OnRoundEndIn -= OnRoundEndIn;
        BattleEvents.OnRoundEndOut -= OnRoundEndOut;
        BattleEvents.OnTurnEndIn -= OnTurnEndIn;
        BattleEvents.OnTurnStartIn -= OnTurnStartIn;
        BattleEvents.OnAbilityAnimationComplete -= OnAbilityAnimationComplete;
        BattleEvents.OnVisualImpact -= OnVisualImpact;
        BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
        BattleEvents.OnCharacterLoaded -= OnCharacterLoaded;
        if (TargetCharacter == null) return;
        // The handlers are already detached, so the reload at the end no longer reaches this
        // effect's OnCharacterLoaded, and the shader removed here isn't set again.
        CharacterShaderSwap.Remove(TargetCharacter, ShaderSwapTypes.Hologram);
        if (TargetCharacter.CachedAccount == null) return;
        if (TargetCharacter.CachedAccount.Team == null) return;
        if (TargetCharacter.CachedAccount.Team.Transforms == null) TargetCharacter.CachedAccount.Team.Transforms = new List<BattleCharacterModel>();

        BattleCharacterModel original = null;
        foreach (BattleCharacterModel b in TargetCharacter.CachedAccount.Team.Transforms)
        {
            if (b.BattleCharacterGuid == TargetCharacter.BattleCharacterGuid)
            {
                original = b;
                break;
            }
        }

        //IF HOLOGRAM ALREADY EXPIRED
        if( original == null ){ return; };

        // Without a stored copy, as when the hologram was already undone, nothing is swapped back.
        // Otherwise processing pauses half a second while the original form is written back and
        // reloaded.
        BattleManager.DelayProcessing(0.5f);
        SwapCharacterManager(original);

        // Dropping the copy lets a later hologram store a fresh one.
        TargetCharacter.CachedAccount.Team.Transforms.Remove (original); //REMOVE IT FROM THE CHARACTER LIST LEAVING THE ORIGINAL IN IT'S PLACE IN THE ITERATION

        LoadFX();
    }

    protected override string IconId()
    {
        return "iS52";
    }

    void OnBattleEndIn()
    {
        // Battle end calls Remove directly, so the original character data is written back before
        // the battle closes.
        Remove();
    }

    void OnRoundEndIn(int activeTeamId)
    {
        if (happened == true)
        {
            happened = false;
            LoadFX();
        }
        // Negative stacks never count down, so such a hologram lasts until battle end or until
        // something else removes it.
        if (Stacks < 0)
        {
            return;
        }
        Stacks--;
        if (Stacks > 0) return;
        if (TargetCharacter == null) return;
        TargetCharacter.RemoveEffect(this);
    }

    void OnRoundEndOut(int activeTeamId)
    {
    }

    void OnTurnEndIn()
    {
        // Each of these hooks runs the pending reload once: the first one to fire clears happened,
        // and the rest skip it.
        if (happened == false) return;
        happened = false;
        LoadFX();
    }

    void OnTurnStartIn()
    {
        if (happened == false) return;
        happened = false;
        LoadFX();
    }

    void OnAbilityAnimationComplete(BattleAbility ability)
    {
        if (happened == false) return;
        happened = false;
        LoadFX();
    }

    void OnVisualImpact(BattleAbility ability, CharacterManager target)
    {
        if (happened == false) return;
        happened = false;
        LoadFX();
    }

    void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
    {
        if (model.Target != Data.Target) return;
        if (TargetCharacter == null) return;
        // While this effect is on, another hologram on the same target is refused outright.
        if (model.Type == EffectTypes.Hologram)
        {
            cancelApplication = true;
            return;
        }
        if (model.Type == EffectTypes.Transform)
        {
            // A Transform never lands as an effect of its own. When this hologram is dispellable,
            // the Transform's data is copied in and Activate runs again to switch forms, keeping
            // the copy stored the first time.
            cancelApplication = true;
            if (Data.IsDispellable == false) return;
            if ((int)Data.Potency == TargetCharacter.CachedCharacter.CharacterID) return;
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
    }

    void OnCharacterLoaded(CharacterManager character)
    {
        if (TargetCharacter == null) return;
        if (TargetCharacter != character) return;
        // Active abilities are rebuilt for the loaded form only while its team is the active team.
        if (TargetCharacter.TeamId == BattleSystem.CurrentBattle.BattleData.ActiveTeamId)
        {
            TargetCharacter.SetActiveAbilities();
        }
        CharacterShaderSwap.Set(TargetCharacter, ShaderSwapTypes.Hologram);
        GameObject worldObj = TargetCharacter.GetWorldObject();
        if (worldObj != null)
        {
            Animator anim = worldObj.GetComponent<Animator>();
            if (anim != null)
            {
                anim.Play("Idle");
            }
        }
    }

    void LoadFX()
    {
        if (TargetCharacter == null) return;
        // Reloads the model from the current data. The poof then plays at the new world object,
        // and the health display is refreshed.
        BattleManager.LoadCharacter(TargetCharacter, true);

        GameObject prefab = (GameObject)Resources.Load("Cinematic/Prefabs/" + string.Format("Hologram_Poof"));
        if (prefab == null) return;
        UnityEngine.Object.Instantiate(prefab, TargetCharacter.GetWorldObject().transform.position, prefab.transform.rotation);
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

        // Keeps the share of missing health across forms: at 75% health with a new Health of 200,
        // p is 0.25 and HealthMod becomes -50. The ratio is read before Health changes, so this
        // line must stay first. FloorToInt rounds toward more loss, so -50.5 becomes -51.
        float p = 1.0f - TargetCharacter.CachedCharacter.CurrentHealthRatio;
        TargetCharacter.CachedCharacter.Health = data.Health;
        TargetCharacter.CachedCharacter.HealthMod = Mathf.FloorToInt(data.Health * -p);

        TargetCharacter.Init();
        BattleEvents.CharacterHealthModified(TargetCharacter);
    }
}
