/*
 * Subclasses BattleManager with only an empty constructor and no overrides.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleManager_Arena : BattleManager
{
    #region Main
    public BattleManager_Arena() { }
    #endregion
}
