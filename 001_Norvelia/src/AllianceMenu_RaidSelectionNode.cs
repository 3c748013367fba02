/*
 * Fills one raid entry in a selection list with its name, its banner, and then either a cooldown
 * message or three difficulty badges. The alliance's CompletedRaids count for the raid decides
 * which badges look completed, unlocked or locked. Each badge is restyled by finding its child
 * Graphics by name, so the prefab's children must be named Badge, Level and Lock.
 */
using UnityEngine;
using UnityEngine.UI;

using System;

using TorlaNex.MightAndMayhem.Client.Data;

public class AllianceMenu_RaidSelectionNode : MonoBehaviour
{
    public LocalizedText RaidName;
    public LocalizedText Info;

    public RawImage Banner;
    public Image OnCooldown;

    public GameObject Normal;
    public GameObject Heroic;
    public GameObject Champion;

    public void Set(AllianceRaid raid)
    {
        RaidName.SetText(raid.NameId);
        DisplayUtils.SetRegionBanner(raid.BannerId, Banner);

        // A raid with no entry keeps 0, which falls to the default case: only Normal is unlocked.
        int raidIndex = 0;
        if (Account.Alliance.CompletedRaids.ContainsKey(raid.Id))
        {
            raidIndex = Account.Alliance.CompletedRaids[raid.Id];
        }

        if (Account.Alliance.RaidOnCooldown(raid.Id))
        {
            // This is now minus the stored time, and it is subtracted from the full cooldown
            // below, so the stored time acts as the cooldown's start. Example: an adjusted
            // cooldown of 3600 seconds that started 20 minutes ago shows 40 minutes left.
            TimeSpan remainingCooldown = ServerTime.Now - Account.Alliance.RaidCooldowns[raid.Id];
            // CooldownTime is taken as seconds, since the result goes through
            // TimeSpan.FromSeconds, after the sale-type cost adjustment.
            int adjustedCooldown = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.ALLIANCE_RAID_COOLDOWN, raid.CooldownTime);
            Info.SetText(2379, 0, DisplayUtils.TimespanToLocalizedString(TimeSpan.FromSeconds(adjustedCooldown) - remainingCooldown));

            OnCooldown.enabled = true;
            Normal.SetActive(false);
            Heroic.SetActive(false);
            Champion.SetActive(false);
        }
        else
        {
            Info.SetText(67);
            OnCooldown.enabled = false;
            Normal.SetActive(true);
            Heroic.SetActive(true);
            Champion.SetActive(true);
            Normal.GetComponentInChildren<LocalizedText>().SetText("I");
            Heroic.GetComponentInChildren<LocalizedText>().SetText("II");
            Champion.GetComponentInChildren<LocalizedText>().SetText("III");
            // Example: 2 marks Normal and Heroic completed and unlocks Champion. Any value other
            // than 1, 2 or 3 uses the default case.
            switch (raidIndex)
            {
                case 1:
                    SetCompleted(Normal);
                    SetUnlocked(Heroic);
                    SetLocked(Champion);
                    break;

                case 2:
                    SetCompleted(Normal);
                    SetCompleted(Heroic);
                    SetUnlocked(Champion);
                    break;

                case 3:
                    SetCompleted(Normal);
                    SetCompleted(Heroic);
                    SetCompleted(Champion);
                    break;

                default:
                    SetUnlocked(Normal);
                    SetLocked(Heroic);
                    SetLocked(Champion);
                    break;
                    
            }
        }
    }

    /// <summary>
    /// Children with other names are left as they are. Unlocked means a fully opaque white badge, a
    /// visible level and a hidden lock.
    /// </summary>
    void SetUnlocked(GameObject node)
    {
        foreach (Graphic obj in node.GetComponentsInChildren<Graphic>())
        {
            switch (obj.name)
            {
                case "Badge":
                    obj.color = new Color(1, 1, 1, 1);
                    break;
                case "Level":
                    DisplayUtils.SetAlpha(obj, 1);
                    break;
                case "Lock":
                    DisplayUtils.SetAlpha(obj, 0);
                    break;
            }
        }
    }

    /// <summary>
    /// Locked means a badge at 75% alpha, a hidden level and a visible lock.
    /// </summary>
    void SetLocked(GameObject node)
    {
        foreach (Graphic obj in node.GetComponentsInChildren<Graphic>())
        {
            switch (obj.name)
            {
                case "Badge":
                    obj.color = new Color(1, 1, 1, .75f);
                    break;
                case "Level":
                    DisplayUtils.SetAlpha(obj, 0);
                    break;
                case "Lock":
                    DisplayUtils.SetAlpha(obj, 1);
                    break;
            }
        }
    }

    /// <summary>
    /// The same as unlocked except that the badge is tinted green.
    /// </summary>
    void SetCompleted(GameObject node)
    {
        foreach (Graphic obj in node.GetComponentsInChildren<Graphic>())
        {
            switch (obj.name)
            {
                case "Badge":
                    obj.color = new Color(.4f, 1, .6f, 1);
                    break;
                case "Level":
                    DisplayUtils.SetAlpha(obj, 1);
                    break;
                case "Lock":
                    DisplayUtils.SetAlpha(obj, 0);
                    break;
            }
        }
    }
}
