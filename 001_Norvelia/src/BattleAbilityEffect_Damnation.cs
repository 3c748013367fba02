/*
 * Applies a Doom status to a living target by building a complete BattleStatusEffectModel rather
 * than using the shorter ApplyEffect overload. The model gets a fresh Guid, the source character
 * and ability when present, this effect's TeamId as source account and BaseValue as stacks. It is
 * marked dispellable, negative and visible before being handed to the target.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using System;
using TorlaNex.MightAndMayhem.Client.Data;

public class BattleAbilityEffect_Damnation : BattleAbilityEffect
{

    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);

        if (target == null)
        {
            return;
        }

        if (target.CachedCharacter.IsDead == true)
        {
            return;
        }

        BattleStatusEffectModel battleStatusEffectModel = new BattleStatusEffectModel();
        battleStatusEffectModel.Id = Guid.NewGuid();
        battleStatusEffectModel.NameId = 5079;
        // A missing source character or ability falls back to Guid.Empty or 0, so the model can
        // still be built.
        battleStatusEffectModel.Source = SourceCharacter == null ? Guid.Empty : SourceCharacter.BattleCharacterGuid;
        battleStatusEffectModel.SourceAbility = SourceAbility == null ? 0 : SourceAbility.AbilityData.ID;
        battleStatusEffectModel.SourceAccount = TeamId;
        // The stack count is BaseValue converted to int.
        battleStatusEffectModel.Stacks = (int)BaseValue;
        battleStatusEffectModel.Target = target.BattleCharacterGuid;
        battleStatusEffectModel.Type = EffectTypes.Doom;
        battleStatusEffectModel.IsDispellable = true;
        battleStatusEffectModel.IsNegative = true;
        battleStatusEffectModel.IsVisible = true;

        if (SourceCharacter != null)
        {
            // Only this character ID sets FXOverride; for every other source it stays unset.
            if (SourceCharacter.CachedCharacter.CharacterID == 4164) // Doomhell
            {
                battleStatusEffectModel.FXOverride = "DoomHell";
            }
        }

        target.ApplyEffect(battleStatusEffectModel);

    }
}
