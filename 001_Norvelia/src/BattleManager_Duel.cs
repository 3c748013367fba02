/*
 * Subclasses BattleManager with nothing but an empty constructor declared.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;
using UnityEngine.UI;

public class BattleManager_Duel : BattleManager
{
    #region Main
    public BattleManager_Duel() { }
    #endregion
}
