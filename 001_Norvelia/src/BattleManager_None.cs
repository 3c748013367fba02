/*
 * Subclasses BattleManager, declaring only an empty constructor and no overrides.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;
using UnityEngine.UI;

public class BattleManager_None : BattleManager
{
    #region Main
    public BattleManager_None() { }
    #endregion
}
