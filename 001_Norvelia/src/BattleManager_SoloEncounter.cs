using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem.Operations;
using TorlaNex.MightAndMayhem.Data;
using UnityEngine;
using UnityEngine.UI;

public class BattleManager_SoloEncounter : BattleManager
{
    #region Main
    public BattleManager_SoloEncounter() { }
    #endregion
}
