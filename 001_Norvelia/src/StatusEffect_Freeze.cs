/*
 * Freezes a character so it can't attack for a number of rounds, and shows the frozen look on its
 * model. Activate spawns a trail and sets the happened flag. The full frozen visuals are loaded
 * later by LoadFX, the first time the character plays Idle after activation. Remove detaches every
 * handler and undoes those visuals; battle end calls it directly rather than through RemoveEffect.
 * Round ends count stacks down, and defeat removes the effect at once.
 */
using System;
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect_Freeze : StatusEffect
{
    public override void Init()
    {
        base.Init();

        BattleEvents.OnAnimationPlayed += OnAnimationPlayed;
        BattleEvents.OnBattleEndIn += OnBattleEndIn;
        BattleEvents.OnRoundEndIn += OnRoundEndIn;
        BattleEvents.OnCharacterEncumberanceCheck += OnCharacterEncumberanceCheck;
        BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
        BattleEvents.OnCharacterDefeated += OnCharacterDefeated;
    }

    public override void Activate()
    {
        base.Activate();
        happened = true;
        if (TargetCharacter == null) return;
        if (TargetCharacter.GetWorldObject() == null) return;
        // The trail is parented to the character's world object so it follows the model, and no
        // reference to it is kept.
        GameObject fxPrefab = (GameObject)Resources.Load("Cinematic/Prefabs/" + "Freeze_Trail");
        GameObject o = MonoBehaviour.Instantiate(fxPrefab, TargetCharacter.GetWorldObject().transform.position, fxPrefab.transform.rotation);
        o.transform.SetParent(TargetCharacter.GetWorldObject().transform);
    }

    public override void Remove()
    {
        base.Remove();

        BattleEvents.OnAnimationPlayed -= OnAnimationPlayed;
        BattleEvents.OnBattleEndIn -= OnBattleEndIn;
        BattleEvents.OnRoundEndIn -= OnRoundEndIn;
        BattleEvents.OnCharacterEncumberanceCheck -= OnCharacterEncumberanceCheck;
        BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
        BattleEvents.OnCharacterDefeated -= OnCharacterDefeated;

        // Here fx is only set by LoadFX, to the snow effect.
        if (fx != null)
        {
            UnityEngine.Object.Destroy(fx);
        }

        if (TargetCharacter == null) return;
        CharacterShaderSwap.Remove(TargetCharacter, ShaderSwapTypes.Frozen);

        GameObject charPrefabObj = TargetCharacter.GetWorldObject();

        if (charPrefabObj == null) return;

        GameObject unfreezeFXPrefab = (GameObject)Resources.Load("Cinematic/Prefabs/" + "Freeze_Exit");

        GameObject unfreezePOF = MonoBehaviour.Instantiate(unfreezeFXPrefab, charPrefabObj.transform.position, unfreezeFXPrefab.transform.rotation);

        // The exit burst is destroyed after five seconds, since nothing else holds it.
        UnityEngine.Object.Destroy(unfreezePOF, 5.0f);

        Animator anim = TargetCharacter.GetWorldObject().GetComponentInChildren<Animator>();

        if (anim != null)
        {
            // Restores normal playback, undoing the near-zero speed set in LoadFX.
            anim.speed = 1.0f;
        }
    }

    protected override string IconId()
    {
        return "iS23";
    }

    void OnAnimationPlayed(string animName, CharacterManager character, AnimatorStateInfo stateInfo)
    {
        if (TargetCharacter == null) return;
        if (TargetCharacter != character) return;
        if (animName != "Idle") return;
        // Idle can play before activation too, so the visuals wait for the data to show
        // activation. The fx check keeps them from loading twice.
        if (Data.HasActivated == false) return;
        if (fx != null) return;
        LoadFX();
    }

    void OnBattleEndIn()
    {
        Remove();
    }

    void OnRoundEndIn(int activeTeamId)
    {
        Stacks--;
        if (Stacks > 0) return;
        if (TargetCharacter == null) return;
        TargetCharacter.RemoveEffect(this);
    }

    void OnCharacterEncumberanceCheck(CharacterManager character, ref bool canAttack)
    {
        if (TargetCharacter == null) return;
        if (TargetCharacter != character) return;
        // Any encumbrance check for the frozen character comes back with attacking disallowed.
        canAttack = false;
    }

    void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
    {
        if (model.Type != Data.Type) return;
        if (model.Target != Data.Target) return;
        // A repeat freeze is never added as a second effect; it only raises this one to the larger
        // stack count. For example, 1 stack left and 3 incoming gives 3.
        cancelApplication = true;
        Stacks = Math.Max (model.Stacks, Stacks);
    }

    void OnCharacterDefeated(CharacterManager character, BattleAbilityEffect source)
    {
        if (TargetCharacter == null) return;
        if (TargetCharacter != character) return;
        TargetCharacter.RemoveEffect(this);
    }

    void LoadFX()
    {
        if (TargetCharacter == null) return;
        if (TargetCharacter.GetWorldObject() == null) return;

        GameObject fxPrefab = (GameObject)Resources.Load("Cinematic/Prefabs/" + "Freeze_Bang");
        // Spawns a one-off burst at the root bone, then attaches the snow effect to the spine if
        // it isn't there yet.
        GameObject o = MonoBehaviour.Instantiate(fxPrefab, TargetCharacter.GetWorldObject().transform.Find("b_Origin/b_Root").transform.position, fxPrefab.transform.rotation);

        if (fx == null)
        {
            fx = BattleManager.LoadFX("Freeze_Snow", TargetCharacter.GetWorldObject(), "b_Spine_01");
        }

        CharacterShaderSwap.Set(TargetCharacter, ShaderSwapTypes.Frozen);

        Animator anim = TargetCharacter.GetWorldObject().GetComponentInChildren<Animator>();

        if (anim != null)
        {
            // A speed just above zero holds the current pose without turning the animator off.
            anim.speed = 0.0000000000001f;
        }
    }
}
