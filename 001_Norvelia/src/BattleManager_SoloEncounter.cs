/*
 * Subclasses BattleManager with only an empty constructor, so all battle behaviour comes from the
 * base class.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;
using UnityEngine.UI;

public class BattleManager_SoloEncounter : BattleManager
{
    #region Main
    public BattleManager_SoloEncounter() { }
    #endregion
}
