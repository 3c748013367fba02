/*
 * Subclasses BattleManager, adding only an empty constructor and no overrides.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;
using UnityEngine.UI;

public class BattleManager_Custom : BattleManager
{
    #region Main
    public BattleManager_Custom() { }
    #endregion
}
