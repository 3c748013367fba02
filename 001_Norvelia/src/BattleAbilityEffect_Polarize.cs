/*
 * Once per round, when a round starts for this effect's TeamId, activates itself on its own source
 * character, giving it a DarknessLightness status effect in one of two randomly chosen forms and a
 * burst visual on its spine bone.
 */
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;

public class BattleAbilityEffect_Polarize : BattleAbilityEffect
{
    public BattleAbilityEffect_Polarize() { }

    public override void Init(BattleAbility ability, AbilityEffect abilityEffect)
    {
        base.Init(ability, abilityEffect);
        BattleEvents.OnRoundStartIn += OnRoundStartIn;
    }

    public override void Remove()
    {
        base.Remove();
        BattleEvents.OnRoundStartIn -= OnRoundStartIn;
    }

    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);
        if (SourceCharacter == null)
            return;

        // Floor of the roll times 2 gives 0 below 0.5 and 1 from 0.5 up, for a roll under 1; the
        // same value picks which string is passed below.
        int Debuff = Mathf.FloorToInt(BattleManager.Instance.GetRandomFloat() * 2);

        SourceCharacter.ApplyEffect(this, EffectTypes.DarknessLightness, 5123, Debuff, 1, false, false, true, Debuff == 1 ? "iS50" : "iS61");

        BattleManager.LoadFX("Polarize_Bang", SourceCharacter.GetWorldObject(), "b_Spine_01", string.Empty);
    }

    private void OnRoundStartIn(int teamId)
    {
        if (teamId != TeamId)
            return;

        Activate(SourceCharacter);
    }
}
