/*
 * Charge gathers Stacks up to a cap of 5. Adding another Charge to the same target is refused, and
 * its stacks are added to this one's instead, so holding 4 and receiving 3 leaves 5. Charge sets
 * no removal condition of its own; it ends only when removed by other code or when its component
 * is destroyed.
 */
using System;
using System.Security.Cryptography;
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class StatusEffect_Charge : StatusEffect
{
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
        return "iS43";
    }

    private void OnStatusEffectAdded(BattleStatusEffectModel model, ref bool cancelApplication)
    {
        if(model.Type != Data.Type) return;
        if (model.Target != Data.Target) return;
        cancelApplication = true;
        Stacks = Math.Min(5, Stacks + model.Stacks);
    }
}
