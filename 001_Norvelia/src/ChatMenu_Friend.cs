/*
 * Renders one friend-list entry and opens a context menu of actions for it. Set records the
 * friend's account id and the friendship type as a string, sets the name and status labels, and
 * toggles the online indicator. OnPress chooses entries by that recorded type string, not by the
 * current FriendList entry. Each handler, however, fetches the entry again by id and does nothing
 * if it is missing or null. Removal first goes through a yes/no alert before RemoveFriendConfirmed
 * runs; the other handlers act at once.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.Social.Models;

public class ChatMenu_Friend : MonoBehaviour {
    public LocalizedText Name;
    public LocalizedText Info;
    public Image Status;
    public Transform ContextMenu;
    private int friendId;
    /// <summary>
    /// This holds FriendshipType.ToString() from the last Set call. OnPress compares it against the
    /// enum names, so a change of type shows in the menu only after Set runs again.
    /// </summary>
    private string friendType;

    /// <summary>
    /// A null friend leaves all fields and labels as they were.
    /// </summary>
    public void Set(Friendship friend) {
        if (friend == null) {
            return;
        }

        friendId = friend.AccountID;
        friendType = friend.FriendshipType.ToString();

        // Only the part before the first '#' is shown. A name like abc#12 appears as abc, and a
        // name without '#' appears whole.
        Name.SetText(friend.DisplayName.Split('#')[0], friend.DisplayNameLanguageId);

        // Each listed type picks a fixed localized string by id. A type outside these cases leaves
        // Info unchanged.
        switch (friend.FriendshipType) {
        case FriendshipTypes.Requested:
            Info.SetText(1004);
            break;
        case FriendshipTypes.Pending:
            Info.SetText(1005);
            break;
        case FriendshipTypes.Friend:
        case FriendshipTypes.SocialFriend:
            // For offline friends, mods and admins see the string DataUtils.DaysElapsedString
            // builds from friend.Stats.LastUpdate, inside a color tag. Everyone else sees a
            // generic offline string.
            if (AuthManager.IsModOrAdmin) {
                if (friend.IsOnline) {
                    Info.SetText(1006);
                } else {
                    Info.SetText(string.Format("<color=#bbbbbbff>{0}</color>", DataUtils.DaysElapsedString(friend.Stats.LastUpdate)));
                }
            } else if (friend.IsOnline) {
                Info.SetText(1006);
            } else {
                Info.SetText(1007);
            }
            // The online indicator is set only for Friend and SocialFriend; for other states it keeps
            // whatever value it had before.
            Status.enabled = friend.IsOnline;
            break;
        case FriendshipTypes.Ignoring:
            Info.SetText(1008);
            break;
        }

    }

    /// <summary>
    /// The friend must still be in Account.FriendList for any menu to open. For example, a recorded
    /// type of Requested gives accept and reject, Pending gives only cancel, and Ignoring gives
    /// only stop ignoring.
    /// </summary>
    public void OnPress() {
        if (!Account.FriendList.ContainsKey(friendId)) {
            return;
        }

        var friend = Account.FriendList[friendId];

        if (friend == null) {
            return;
        }

        var menuOptions = new List<iContextMenuData>();

        // Friend and SocialFriend get the same entries, except that only Friend can be removed.
        if (friendType == FriendshipTypes.Friend.ToString()) {
            // Mods and admins get the admin chest first, then message and gift. The gift entry is
            // present even when no chest is available, marked Negative.
            if (AuthManager.IsModOrAdmin) {
                menuOptions.Add(new iContextMenuData(Localization.GetString(2239), SendAdminChest, iContextMenuData.Types.Positive));
            }

            menuOptions.Add(new iContextMenuData(Localization.GetString(2240), SendMessagePressed, iContextMenuData.Types.Positive));
            menuOptions.Add(new iContextMenuData(Localization.GetString(3678), SendGiftChest, Account.account.GiftChestAvailable ? iContextMenuData.Types.Positive : iContextMenuData.Types.Negative));

            // Duel needs the friend to be online and no BattleManager instance. The online flag
            // comes from the freshly fetched FriendList entry, not from Set.
            if (friend.IsOnline && BattleManager.Instance == null) {
                menuOptions.Add(new iContextMenuData(Localization.GetString(2243), RequestDuelPressed, iContextMenuData.Types.Positive));
            }

            menuOptions.Add(new iContextMenuData(Localization.GetString(1013), RemoveFriendPressed, iContextMenuData.Types.Negative));
        } else if (friendType == FriendshipTypes.SocialFriend.ToString()) {
            if (AuthManager.IsModOrAdmin) {
                menuOptions.Add(new iContextMenuData(Localization.GetString(2239), SendAdminChest, iContextMenuData.Types.Positive));
            }

            menuOptions.Add(new iContextMenuData(Localization.GetString(2240), SendMessagePressed, iContextMenuData.Types.Positive));
            menuOptions.Add(new iContextMenuData(Localization.GetString(3678), SendGiftChest, Account.account.GiftChestAvailable ? iContextMenuData.Types.Positive : iContextMenuData.Types.Negative));

            if (friend.IsOnline && BattleManager.Instance == null) {
                menuOptions.Add(new iContextMenuData(Localization.GetString(2243), RequestDuelPressed, iContextMenuData.Types.Positive));
            }
        } else if (friendType == FriendshipTypes.Ignoring.ToString()) {
            menuOptions.Add(new iContextMenuData(Localization.GetString(1014), StopIgnoringPressed, iContextMenuData.Types.Positive));
        } else if (friendType == FriendshipTypes.Requested.ToString()) {
            menuOptions.Add(new iContextMenuData(Localization.GetString(3946), AcceptPendingRequestPressed, iContextMenuData.Types.Positive));
            menuOptions.Add(new iContextMenuData(Localization.GetString(1016), RejectPendingRequestPressed, iContextMenuData.Types.Negative));
        } else if (friendType == FriendshipTypes.Pending.ToString()) {
            menuOptions.Add(new iContextMenuData(Localization.GetString(Localization.CommonStrings.Cancel), CancelPendingRequestPressed, iContextMenuData.Types.Negative));
        }

        // The menu is placed at the ContextMenu anchor's world position. The handlers ignore their
        // object argument and use friendId.
        ModalContextMenu.Show(ContextMenu.position, null, menuOptions.ToArray(), OnContextMenuDismissed);
    }

    private void OnContextMenuDismissed() {

    }

    private void SendMessagePressed(object target) {
        if (!Account.FriendList.ContainsKey(friendId)) {
            return;
        }

        var friend = Account.FriendList[friendId];

        if (friend == null) {
            return;
        }

        // Send is bound to PrivateMessageTextSubmitted, which receives the typed text; Cancel has
        // no action.
        var options = new Dictionary<string, System.Action<string>>();
        options.Add(Localization.GetString(Localization.CommonStrings.Send), PrivateMessageTextSubmitted);
        options.Add(Localization.GetString(Localization.CommonStrings.Cancel), null);

        TextInputDialogue.ShowTextInputDialogue(Localization.GetString(2247), Localization.GetString(2248), options);
    }

    /// <summary>
    /// This runs after the dialogue closes, so it looks the friend up again and sends to that
    /// entry's AccountID.
    /// </summary>
    private void PrivateMessageTextSubmitted(string messageText) {
        if (!Account.FriendList.ContainsKey(friendId)) {
            return;
        }

        var friend = Account.FriendList[friendId];

        if (friend == null) {
            return;
        }

        Account.SendPrivateMessage(friend.AccountID, messageText);
    }

    private void RequestDuelPressed(object target) {
        if (!Account.FriendList.ContainsKey(friendId)) {
            return;
        }

        var friend = Account.FriendList[friendId];

        if (friend == null) {
            return;
        }

        // The target name is the full DisplayName, not the '#'-trimmed form shown by Set.
        // Afterwards the chat menu is hidden and both menu bars are reset.
        GameOperations.RequestDuel(new DuelRequestModel {
            DuelStatus = DuelStates.Requested,
            SourceID = Account.AccountID,
            SourceName = Account.DisplayName,
            SourceLanguageId = Account.DisplayNameLanguageId,
            TargetID = friend.AccountID,
            TargetName = friend.DisplayName,
            TargetLanguageId = friend.DisplayNameLanguageId
        });

        ChatMenu.Hide();
        MenuBarTopMain.Set(MenuBarTopMain.State.Default);
        MenuBarBottomMain.Set(MenuBarBottomMain.State.Menu, false);
    }

    private void RemoveFriendPressed(object target) {
        if (!Account.FriendList.ContainsKey(friendId)) {
            return;
        }

        var friend = Account.FriendList[friendId];

        if (friend == null) {
            return;
        }

        // This only asks for confirmation: Yes is bound to RemoveFriendConfirmed and No has no
        // action, so nothing is removed until Yes is chosen.
        var options = new Dictionary<string, System.Action>();

        options.Add(Localization.GetString(Localization.CommonStrings.Yes), RemoveFriendConfirmed);
        options.Add(Localization.GetString(Localization.CommonStrings.No), null);

        ModalAlert.ShowAlert(Localization.GetString(Localization.CommonStrings.Are_you_sure), Localization.GetString(2251), options);
    }

    /// <summary>
    /// The friend is looked up again because the list can change while the alert is open.
    /// </summary>
    private void RemoveFriendConfirmed() {
        if (!Account.FriendList.ContainsKey(friendId)) {
            return;
        }

        var friend = Account.FriendList[friendId];

        if (friend == null) {
            return;
        }

        Account.RemoveFriend(friend.AccountID);
    }

    /// <summary>
    /// This is offered only when the recorded type is Pending.
    /// </summary>
    private void CancelPendingRequestPressed(object target) {
        if (!Account.FriendList.ContainsKey(friendId)) {
            return;
        }

        var friend = Account.FriendList[friendId];

        if (friend == null) {
            return;
        }

        Account.CancelFriendRequest(friend.AccountID);
    }

    private void AcceptPendingRequestPressed(object target) {
        if (!Account.FriendList.ContainsKey(friendId)) {
            return;
        }

        var friend = Account.FriendList[friendId];

        if (friend == null) {
            return;
        }

        // SocialMenu.SelectedType is set to Friend before AcceptFriendRequest is called, so that
        // selection is already in place when the accept goes out.
        SocialMenu.SelectedType = FriendshipTypes.Friend;
        Account.AcceptFriendRequest(friend.AccountID);
    }

    /// <summary>
    /// This is offered only when the recorded type is Requested, next to accept.
    /// </summary>
    private void RejectPendingRequestPressed(object target) {
        if (!Account.FriendList.ContainsKey(friendId)) {
            return;
        }

        var friend = Account.FriendList[friendId];

        if (friend == null) {
            return;
        }

        Account.RejectFriendRequest(friend.AccountID);
    }

    /// <summary>
    /// This is offered only when the recorded type is Ignoring.
    /// </summary>
    private void StopIgnoringPressed(object target) {
        if (!Account.FriendList.ContainsKey(friendId)) {
            return;
        }

        var friend = Account.FriendList[friendId];

        if (friend == null) {
            return;
        }

        Account.StopIgnoringAccount(friend.AccountID);
    }

    private void SendGiftChest(object target) {
        if (!Account.FriendList.ContainsKey(friendId)) {
            return;
        }

        var friend = Account.FriendList[friendId];

        if (friend == null) {
            return;
        }

        // The chest is sent whether or not one is available; availability only sets the entry's
        // type in OnPress.
        Account.SendGiftChest(friend.AccountID);
    }

    /// <summary>
    /// This is reached through the entry added for mods and admins on Friend and SocialFriend rows;
    /// the rights check is not repeated.
    /// </summary>
    private void SendAdminChest(object target) {
        if (!Account.FriendList.ContainsKey(friendId)) {
            return;
        }

        var friend = Account.FriendList[friendId];

        if (friend == null) {
            return;
        }

        Account.SendAdminChest(friend.AccountID);
    }

}
