/*
 * Keeps a visual effect on one particular character while this status is on it, and refuses a
 * second copy on the same target. Init hooks three battle events and Remove unhooks them and
 * destroys the effect object. Activate loads the visual and sets addedThisTurn, which the next
 * round end clears.
 */
using UnityEngine;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.MightAndMayhem.Client.Models;

public class StatusEffect_ChargeKill : StatusEffect
{
    public bool addedThisTurn;

    public StatusEffect_ChargeKill() : base()
    {
    }

    public override void Init()
    {
        base.Init();
        BattleEvents.OnBattleStartIn += OnBattleStartIn;
        BattleEvents.OnRoundEndIn += OnRoundEndIn;
        BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
    }

    public override void Activate()
    {
        base.Activate();
        LoadFX();
        addedThisTurn = true;
    }

    public override void Remove()
    {
        base.Remove();
        BattleEvents.OnBattleStartIn -= OnBattleStartIn;
        BattleEvents.OnRoundEndIn -= OnRoundEndIn;
        BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;

        if (fx != null)
        {
            Object.Destroy(fx);
        }
    }

    protected override string IconId()
    {
        return "iS53";
    }

    /// <summary>
    /// Re-creates the visual at battle start, but only for effect data already marked as activated.
    /// </summary>
    void OnBattleStartIn()
    {
        if (!Data.HasActivated)
        {
            return;
        }

        LoadFX();
    }

    void OnRoundEndIn(int teamId)
    {
        addedThisTurn = false;
    }

    void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
    {
        if (model.Type != Data.Type)
        {
            return;
        }

        if (model.Target != Data.Target)
        {
            return;
        }

        // A later copy of the same type aimed at the same target is refused, and this instance
        // stays.
        cancelApplication = true;
    }

    void LoadFX()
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

        // The visual is created only for the character with this ID; for any other target fx stays
        // null.
        if (TargetCharacter.CachedCharacter.CharacterID == 3120)
        {
            fx = BattleManager.LoadFX("ChargeKill", TargetCharacter.GetWorldObject(), "b_L_Revolver");
        }
    }
}
