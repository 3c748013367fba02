/*
 * Inherits everything from BattleManager; only an empty constructor is declared.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleManager_Sandbox : BattleManager
{
    #region Main
    public BattleManager_Sandbox() { }
    #endregion
}
