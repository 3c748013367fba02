/*
 * Subclasses BattleManager with an empty constructor and no overrides.
 */
using UnityEngine;

public class BattleManager_WorldEvent : BattleManager
{
    #region Main
    public BattleManager_WorldEvent() { }
    #endregion
}
