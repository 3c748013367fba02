/*
 * Shows one alliance in a list of alliances to join, with its name, member status, trophies and
 * flag, and opens a context menu when tapped. Set caches the data that the tap handlers use later.
 * OnTapped offers Cancel whenever the account has any pending request, and otherwise offers Join
 * if the alliance has room. The icon is hidden while the menu is open and shown again when the
 * menu is dismissed.
 */
using UnityEngine;
using UnityEngine.UI;

using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;

public class AllianceSelectionMenu_ListItem : MonoBehaviour
{
    public LocalizedText Name;
    public LocalizedText Members;
    public LocalizedText Trophies;
    public Image Icon;
    
    public RawImage FlagPrimary;
    public RawImage FlagSecondary;
    public RawImage FlagTertiary;

    AllianceListData data;

    public void Set(AllianceListData alliance)
    {
        // A null argument leaves the earlier data and display unchanged.
        if (alliance == null)
            return;

        data = alliance;

        Name.SetText(alliance.Name, alliance.NameLanguageId);

        // The pending request is checked first, so it wins over the full-alliance text.
        if (alliance.AllianceId == Account.account.PendingAllianceId)
        {
            Members.SetText(1005);
        }
        else if(alliance.MemberCount >= AllianceData.MaxMembers)
        {
            Members.SetText(2282);
            // A full alliance keeps its icon hidden, and OnTapped opens no menu for it unless some
            // request is pending.
            if (Icon != null)
                DisplayUtils.SetAlpha(Icon, 0);
        }
        else
        {
            Members.SetText(2283, 0, alliance.MemberCount, AllianceData.MaxMembers);
        }
        
        Trophies.SetText(alliance.Trophies.ToString());
        
        DisplayUtils.SetAllianceFlag(alliance.FlagData, FlagPrimary, FlagSecondary, FlagTertiary);
    }

    public void OnTapped()
    {
        // Restored only through OnContextMenuDismissed, so when no menu opens the icon stays
        // hidden.
        DisplayUtils.SetAlpha(Icon, 0);
        // Any pending id above 0 counts, not only this row's alliance, so every row then offers
        // Cancel.
        if (Account.account.PendingAllianceId > 0)
        {
            ModalContextMenu.Show(Icon.transform.position, null, new iContextMenuData[] { new iContextMenuData(Localization.GetString(Localization.CommonStrings.Cancel),
                                                                                      OnCancelPressed,
                                                                                      iContextMenuData.Types.Negative) },
                                                                 OnContextMenuDismissed);
        }
        else if(data.MemberCount < AllianceData.MaxMembers)
        {
            ModalContextMenu.Show(Icon.transform.position, null, new iContextMenuData[] { new iContextMenuData(Localization.GetString(79),
                                                                                      OnJoinPressed,
                                                                                      iContextMenuData.Types.Positive) },
                                                                 OnContextMenuDismissed);
        }
    }

    void OnContextMenuDismissed()
    {
        if (Icon != null)
            DisplayUtils.SetAlpha(Icon, 1);
    }

    void OnCancelPressed(object target)
    {
        // The target argument is ignored; the request cancelled is the account's pending one,
        // whichever row was tapped.
        GameOperations.RequestCancelAllianceMembershipRequest();
    }

    void OnJoinPressed(object target)
    {
        ModalRequestAllianceMembership.Show(data);
    }
}
