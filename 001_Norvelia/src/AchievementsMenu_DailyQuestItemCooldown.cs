/*
 * Shows the countdown for a daily quest slot that is waiting to activate, and refreshes it once a
 * second through a coroutine that Set starts. When the cached record is missing or its wait has
 * run out, it asks the achievements menu to rebuild instead of writing the text.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using System.Collections;
using UnityEngine;

public class AchievementsMenu_DailyQuestItemCooldown : MonoBehaviour
{
    public LocalizedText Description;

    private DailyQuestData cachedData;

    //----------------------------------
    public void Set(int questId)
    {
        cachedData = Account.account.DailyQuests.Find(i => i.ID == questId);

        UpdateData();
        StartCoroutine(UpdateDataRoutine());
    }

    //----------------------------------
    public IEnumerator UpdateDataRoutine()
    {
        // A null record stops the loop before it starts. With a record the loop keeps ticking, so
        // an expired timer requests a rebuild every second until this object is gone.
        while (cachedData != null)
        {
            yield return new WaitForSeconds(1f);
            UpdateData();
        }
    }

    //----------------------------------
    private void UpdateData()
    {
        if (cachedData == null || cachedData.TimeRemainingUntilActivated.TotalSeconds <= 0)
        {
            AchievementsMenu.RegisterRebuild();
        }
        else
        {
            Description.SetText(6, DisplayUtils.TimespanToLocalizedString(cachedData.TimeRemainingUntilActivated));
        }
    }
}
