/*
 * Shows the icon of an active alliance boost and a countdown that updates once a second. Set
 * caches the boost id and starts the timer coroutine. When the boost is no longer active the loop
 * ends, and the open alliance menu is told to rebuild its list of active boosts.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class AllianceMenu_ActiveBoostNode : MonoBehaviour
{
    public RawImage Graphic;
    public LocalizedText Timer;

    private int cachedBoostId;

    //----------------------------------
    public void Set(int boostId)
    {
        if (!GameMetadata.AllianceBoosts.ContainsKey(boostId))
            return;

        AllianceBoost boost = GameMetadata.AllianceBoosts[boostId];

        DisplayUtils.SetAllianceBoostIcon(boost, Graphic);
        // A single space holds the label until the coroutine writes the time on its first pass.
        Timer.SetText(" ");

        this.cachedBoostId = boostId;
        StartCoroutine(UpdateTimer());
    }

    //----------------------------------
    private IEnumerator UpdateTimer()
    {
        while (true)
        {
            if (Account.HasActiveAllianceBoost(cachedBoostId))
            {
                AllianceBoost boost = GameMetadata.AllianceBoosts[cachedBoostId];
                AllianceBoostData boostData = Account.Alliance.Boosts[cachedBoostId];

                // The remaining seconds are the boost duration minus the whole seconds since it
                // started, measured on server time: 3600 - 1200 gives 2400.
                int timeRemaining = boost.Duration - (int)(ServerTime.Now - boostData.StartTime).TotalSeconds;

                Timer.SetText("<color=#99ff99ff>{0}</color>", DisplayUtils.ConvertSecondsToTimeString(timeRemaining));
                yield return new WaitForSeconds(1f);
            }
            else
                break;
        }

        // Reached only after the boost has stopped being active. The null check covers an alliance
        // menu that is already closed.
        if (AllianceMenu.ActiveInstance != null)
            AllianceMenu.ActiveInstance.RebuildActiveBoosts();
    }
}
