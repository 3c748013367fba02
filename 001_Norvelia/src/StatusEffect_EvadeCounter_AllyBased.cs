/*
 * Lets a newer copy of the same status replace this one on the same target: the existing copy
 * removes itself and the new application goes ahead.
 */
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect_EvadeCounter_AllyBased : StatusEffect
{
    public StatusEffect_EvadeCounter_AllyBased() : base()
    {
    }

    public override void Init()
    {
        base.Init();

        BattleEvents.OnStatusEffectAdded += OnStatusEffectAdded;
    }

    public override void Remove()
    {
        base.Remove();

        BattleEvents.OnStatusEffectAdded -= OnStatusEffectAdded;
    }

    protected override string IconId()
    {
        return "iS69";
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

        // cancelApplication is not set here, so the new copy is not blocked by this handler.
        TargetCharacter.RemoveEffect(this);
    }
}
