using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using System.Collections.Generic;
using UnityEngine;


public static class BattleSystem
{
    /// <summary>
    /// Holds the battle in progress; code here reads its BattleData for player and opponent
    /// lookups.
    /// </summary>
    public static BattleState CurrentBattle = null; // reference to our current battle info
    public static List<int> BoostsConsumedLocally = new List<int>();
    
}
