/*
 * Renders one public chat line and, when pressed, builds a context menu of social actions aimed at
 * the line's sender. Set fills the labels and keeps only the message id. Every later handler looks
 * the message up again in Account.ChatLog by that id, and does nothing if the entry is missing or
 * null. Which entries the menu offers depends on registration, mod or admin rights, the sender's
 * entry in Account.FriendList and whether BattleManager.Instance exists. The handlers are passed
 * to ModalContextMenu as callbacks, so they run later, when the user picks an entry.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.Social.Models;

public class ChatMenu_ChatMessage : MonoBehaviour {
    public Image Hitbox;
    public LocalizedText User;
    public LocalizedText Message;
    public LocalizedText Timestamp;
    /// <summary>
    /// Only the id is kept, not the ChatMessage, so each action works on whatever the chat log
    /// holds for that id at the moment it runs.
    /// </summary>
    private long messageId;

    /// <summary>
    /// A null message leaves the labels and messageId untouched, so a reused row keeps showing its
    /// previous content.
    /// </summary>
    public void Set(ChatMessage message) {
        if (message == null) {
            return;
        }

        messageId = message.MessageId;

        // The user's own lines get an invisible hitbox and a color-tagged name, and OnPress
        // returns early for them, so no menu opens on the user's own messages.
        if (message.SourceId == Account.AccountID) {
            DisplayUtils.SetAlpha(Hitbox, 0f);
            User.SetText("<color=#ccffccff>{0}</color>:", message.SourceNameLanguageId, message.SourceName);
        } else {
            DisplayUtils.SetAlpha(Hitbox, 1f);
            User.SetText("{0}:", message.SourceNameLanguageId, message.SourceName);
        }

        Timestamp.SetText(DataUtils.AutoConvertTimeToDate(message.Timestamp), 0);
        Message.SetText(message.Message, message.MessageLanguageId);
    }

    /// <summary>
    /// The menu is built at press time, so friendship and rights are read fresh. For example, a
    /// registered viewer who is not a mod, pressing a line from a sender outside their friend list
    /// while no battle instance exists, gets add-friend, duel and report. An unregistered viewer
    /// gets only duel and report.
    /// </summary>
    public void OnPress() {
        if (!Account.ChatLog.ContainsKey(messageId)) {
            return;
        }

        var message = Account.ChatLog[messageId];

        if (message == null) {
            return;
        }

        if (message.SourceId == Account.AccountID) {
            return;
        }

        var menuOptions = new List<iContextMenuData>();

        if (AuthManager.IsRegistered) {
            // The admin chest entry is offered to mods and admins for any sender, whether or not
            // the sender is a friend.
            if (AuthManager.IsModOrAdmin) {
                menuOptions.Add(new iContextMenuData(Localization.GetString(2239), SendAdminChestPressed, iContextMenuData.Types.Positive));
            }

            // Message and gift are offered for Friend or SocialFriend; a pending or ignored entry falls
            // through to nothing unless the viewer is a mod or admin. Add-friend appears only when
            // the sender is not in the friend list at all.
            if (Account.FriendList.ContainsKey(message.SourceId)) {
                var friendStatus = Account.FriendList[message.SourceId];

                // ADMIN & FRIEND OPTIONS
                if (AuthManager.IsModOrAdmin || friendStatus.FriendshipType == FriendshipTypes.Friend || friendStatus.FriendshipType == FriendshipTypes.SocialFriend) {
                    menuOptions.Add(new iContextMenuData(Localization.GetString(2240), SendMessagePressed, iContextMenuData.Types.Positive));
                    // The gift entry is added even when no gift chest is available; in that case
                    // it is only marked Negative, and pressing it still calls
                    // SendGiftChestPressed.
                    menuOptions.Add(new iContextMenuData(Localization.GetString(3678), SendGiftChestPressed, Account.account.GiftChestAvailable ? iContextMenuData.Types.Positive : iContextMenuData.Types.Negative));
                }
            } else {
                // ADMIN OPTIONS
                if (AuthManager.IsModOrAdmin) {
                    menuOptions.Add(new iContextMenuData(Localization.GetString(2240), SendMessagePressed, iContextMenuData.Types.Positive));
                    menuOptions.Add(new iContextMenuData(Localization.GetString(3678), SendGiftChestPressed, Account.account.GiftChestAvailable ? iContextMenuData.Types.Positive : iContextMenuData.Types.Negative));
                }

                menuOptions.Add(new iContextMenuData(Localization.GetString(2242), AddFriendPressed, iContextMenuData.Types.Positive));
            }
        }

        // COMMON OPTIONS
        if (BattleManager.Instance == null) {
            menuOptions.Add(new iContextMenuData(Localization.GetString(2243), RequestDuelPressed, iContextMenuData.Types.Positive));
        }

        menuOptions.Add(new iContextMenuData(Localization.GetString(2244), ReportAbusePressed, iContextMenuData.Types.Negative));

        // The menu is anchored at the message label's world position. The handlers ignore their
        // object argument and rely on messageId.
        ModalContextMenu.Show(Message.cachedTransform.position, null, menuOptions.ToArray(), OnContextMenuDismissed);
    }

    private void OnContextMenuDismissed() {

    }

    private void ViewBarracksPressed(object target) {
        if (!Account.ChatLog.ContainsKey(messageId)) {
            return;
        }

        var message = Account.ChatLog[messageId];

        if (message == null) {
            return;
        }

        GameOperations.RequestBarracksDataForAccount(message.SourceId);
    }

    private void AddFriendPressed(object target) {
        if (!Account.ChatLog.ContainsKey(messageId)) {
            return;
        }

        var message = Account.ChatLog[messageId];

        if (message == null) {
            return;
        }

        // ActiveFriendshipRequestType is set to CONTEXTUAL on the shared Account state before
        // SendFriendRequest. Keep this order so the type is already in place when the request is
        // sent.
        Account.ActiveFriendshipRequestType = Account.FriendRequestTypes.CONTEXTUAL;
        Account.SendFriendRequest(message.SourceId);
    }

    private void RequestDuelPressed(object target) {
        if (!Account.ChatLog.ContainsKey(messageId)) {
            return;
        }

        var message = Account.ChatLog[messageId];

        if (message == null) {
            return;
        }

        // The request names the local account as source and the message sender as target.
        // Afterwards the chat menu is hidden, MenuBarTopMain is set to Default and
        // MenuBarBottomMain to Menu.
        GameOperations.RequestDuel(new DuelRequestModel {
            DuelStatus = DuelStates.Requested,
            SourceID = Account.AccountID,
            SourceName = Account.DisplayName,
            SourceLanguageId = Account.DisplayNameLanguageId,
            TargetID = message.SourceId,
            TargetName = message.SourceName,
            TargetLanguageId = message.SourceNameLanguageId
        });

        ChatMenu.Hide();
        MenuBarTopMain.Set(MenuBarTopMain.State.Default);
        MenuBarBottomMain.Set(MenuBarBottomMain.State.Menu, false);
    }

    private void ReportAbusePressed(object target) {
        if (!Account.ChatLog.ContainsKey(messageId)) {
            return;
        }

        var message = Account.ChatLog[messageId];

        if (message == null) {
            return;
        }

        Account.ReportAbuse(message.SourceId);
    }

    private void SendMessagePressed(object target) {
        if (!Account.ChatLog.ContainsKey(messageId)) {
            return;
        }

        var message = Account.ChatLog[messageId];

        if (message == null) {
            return;
        }

        // This repeats the own-sender check, although OnPress never offers this entry on the
        // user's own lines.
        if (message.SourceId == Account.AccountID) {
            return;
        }

        // Send is bound to PrivateMessageTextSubmitted, which takes the typed text as its string
        // argument; Cancel has no action.
        var options = new Dictionary<string, Action<string>>();
        options.Add(Localization.GetString(Localization.CommonStrings.Send), PrivateMessageTextSubmitted);
        options.Add(Localization.GetString(Localization.CommonStrings.Cancel), null);

        TextInputDialogue.ShowTextInputDialogue(Localization.GetString(2247), Localization.GetString(2248), options);
    }

    /// <summary>
    /// This runs after the text dialogue, so it repeats the log lookup and the own-sender check
    /// before sending to the sender's id.
    /// </summary>
    private void PrivateMessageTextSubmitted(string messageText) {
        if (!Account.ChatLog.ContainsKey(messageId)) {
            return;
        }

        var message = Account.ChatLog[messageId];

        if (message == null) {
            return;
        }

        if (message.SourceId == Account.AccountID) {
            return;
        }

        Account.SendPrivateMessage(message.SourceId, messageText);
    }

    private void SendGiftChestPressed(object target) {
        if (!Account.ChatLog.ContainsKey(messageId)) {
            return;
        }

        var message = Account.ChatLog[messageId];

        if (message == null) {
            return;
        }

        // Availability of a gift chest is not checked here; OnPress only reflects it in the
        // entry's type.
        Account.SendGiftChest(message.SourceId);
    }

    /// <summary>
    /// This is reached only through the entry that OnPress adds for mods and admins; the rights
    /// check is not repeated here.
    /// </summary>
    private void SendAdminChestPressed(object target) {
        if (!Account.ChatLog.ContainsKey(messageId)) {
            return;
        }

        var message = Account.ChatLog[messageId];

        if (message == null) {
            return;
        }

        Account.SendAdminChest(message.SourceId);
    }

}
