/*
 * Fills the locked daily quest slot with text built from the quest limit and with the early unlock
 * cost. SetTapped hides the unlock button after a tap.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;

public class AchievementsMenu_DailyQuestItemLocked : MonoBehaviour
{
    public LocalizedText Description;
    public LocalizedText UnlockCost;
    public GameObject UnlockNow;

    //----------------------------------
    public void Set()
    {
        // The value is ten times one more than the current limit, so a limit of 2 gives 30.
        Description.SetText(5, 0, (Account.account.DailyQuestLimit + 1) * 10);
        UnlockCost.SetText(DailyQuest.EarlyUnlockSlotCost.ToString());
    }

    //----------------------------------
    public void SetTapped()
    {
        UnlockNow.gameObject.SetActive(false);
    }
}
