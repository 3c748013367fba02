/*
 * On execution, gives the caster's account one stored AP and queues floating text over the caster
 * to show when the ability completes; the target argument is ignored.
 */
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

public class BattleAbilityEffect_Amp : BattleAbilityEffect
{
    public override void ExecuteLogic(CharacterManager target)
    {
        base.ExecuteLogic(target);

        if (SourceCharacter == null)
        {
            return;
        }

        SourceCharacter.CachedAccount.StoredAP += 1;
        BattleHUD.ShowFloatingText(SourceCharacter, Localization.GetString(4812, 1), QueuedTextTriggers.OnAbilityComplete);
    }
}
