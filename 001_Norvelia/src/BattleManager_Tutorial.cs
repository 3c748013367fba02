/*
 * Subclasses BattleManager, declaring only an empty constructor and overriding nothing from the
 * base.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using UnityEngine;
using UnityEngine.UI;

public class BattleManager_Tutorial : BattleManager
{
    #region Main
    public BattleManager_Tutorial() { }
    #endregion
}
