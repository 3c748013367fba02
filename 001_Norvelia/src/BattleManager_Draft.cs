/*
 * Inherits all behaviour from BattleManager; defines just an empty constructor.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;
using UnityEngine.UI;

public class BattleManager_Draft : BattleManager
{
    #region Main
    public BattleManager_Draft() { }
    #endregion
}
