/*
 * After base initialisation, adds the watchtower tutorial component to this game object, but only
 * when the current battle's difficulty is exactly 1.
 */
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;
using UnityEngine.UI;

public class BattleManager_Campaign : BattleManager
{
    #region Main
    public BattleManager_Campaign() { }
    #endregion

    protected override void OnInit()
    {
        base.OnInit();

        if (BattleSystem.CurrentBattle.BattleData.Difficulty == 1)
            gameObject.AddComponent<BattleTutorials_Watchtower>();
    }
}
