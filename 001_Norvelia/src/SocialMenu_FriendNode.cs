/*
 * Renders one friend-list row from a Friendship and opens a context menu of actions for that
 * friend when the row is tapped. Set keeps only the account id and the friendship type. Each
 * action handler later looks the current Friendship up again in Account.FriendList by that id, and
 * returns silently if the entry is missing or null. OnTapped chooses the menu entries from the
 * stored type, moderator or admin status, gift chest availability, online state and whether a
 * battle is running. It dims the icon while the menu is open, and OnContextMenuDismissed restores
 * it.
 */
using UnityEngine;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.Social.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;

public class SocialMenu_FriendNode : MonoBehaviour {

	public LocalizedText Name;
	public LocalizedText Trophies;
	public LocalizedText StatusText;
	public UnityEngine.UI.Image Status;
	public UnityEngine.UI.Image Icon;
	public UnityEngine.UI.RawImage BattleFlag;

	/// <summary>
	/// Key into Account.FriendList for every handler; it is assigned only in Set, so before Set
	/// runs it is 0.
	/// </summary>
	private int friendId;
	/// <summary>
	/// Captured when Set runs, so the menu follows the type from the last Set call even if the list
	/// entry has changed since.
	/// </summary>
	private FriendshipTypes friendType;

	public void Set(Friendship friend) {
		if (friend == null) return;

		friendId = friend.AccountID;
		friendType = friend.FriendshipType;

		// Only the text before the first '#' is shown, e.g. "Name#1234" shows "Name"; a name with
		// no '#' is shown whole.
		this.Name.SetText( friend.DisplayName.Split('#')[0], friend.DisplayNameLanguageId);
		Status.enabled = friend.IsOnline;

		// Without stats the trophy label shows " --- " and the battle flag image is left as it
		// was.
		if (friend.Stats != null) {
			Trophies.SetText(friend.Stats.Trophies.ToString());

			DisplayUtils.SetBattleFlagIcon(friend.Stats.BattleFlagID, BattleFlag);
		}
		else
			Trophies.SetText(" --- ");

		// Types not listed here leave StatusText unchanged, so it keeps whatever an earlier Set
		// call wrote.
		switch(friend.FriendshipType) {
			default:
				break;

		case FriendshipTypes.Ignoring:
				StatusText.SetText(LocalizationKeys.Ignored);
				break;

			case FriendshipTypes.Unknown:
				StatusText.SetText(LocalizationKeys.Unknown);
				break;

			case FriendshipTypes.Friend:
			case FriendshipTypes.SocialFriend:
				// Moderators and admins see how long ago an offline friend's stats were last
				// updated; everyone else sees only Online or Offline.
				if(AuthManager.IsModOrAdmin) {
					if(friend.IsOnline)
						StatusText.SetText(LocalizationKeys.Online);
					else
						StatusText.SetText(LocalizationKeys.Last_online,
							TorlaNex.MightAndMayhem.Client.Data.DataUtils.DaysElapsedString(friend.Stats.LastUpdate));
				} else {
					if(friend.IsOnline)
						StatusText.SetText(LocalizationKeys.Online);
					else
						StatusText.SetText(LocalizationKeys.Offline);
				}
				break;

			case FriendshipTypes.Requested:
				StatusText.SetText(LocalizationKeys.Pending_request);
				break;
		}
	}

	public void OnTapped () {
		// The icon goes to alpha 0 while the menu is up; OnContextMenuDismissed sets it back to 1.
		DisplayUtils.SetAlpha(Icon, 0);

		if (!Account.FriendList.ContainsKey(friendId))
			return;

		Friendship friend = Account.FriendList[friendId];
		if (friend == null) return;

		var menu_options = new List<iContextMenuData>();

		// Friend and SocialFriend get the same entries, except that only Friend gets Remove
		// Friend.
		if(friendType == FriendshipTypes.Friend) {
			if(AuthManager.IsModOrAdmin)
				menu_options.Add(new iContextMenuData(Localization.GetString(LocalizationKeys.Send_Admin_Gift),
					(target) => SendAdminChest(target)));

			menu_options.Add(new iContextMenuData(Localization.GetString(LocalizationKeys.Send_Message),
				(target) => SendMessagePressed(target)));
			// The gift option is always listed; without an available chest it is shown as Disabled
			// rather than hidden.
			menu_options.Add(new iContextMenuData(Localization.GetString(LocalizationKeys.SEND_GIFT_CHEST),
				(target) => SendGiftChest(target), Account.account.GiftChestAvailable ? iContextMenuData.Types.Positive : iContextMenuData.Types.Disabled));

			// A duel is offered only when the friend is online and no BattleManager instance
			// exists.
			if(friend.IsOnline && BattleManager.Instance == null)
				menu_options.Add(new iContextMenuData(Localization.GetString(LocalizationKeys.Request_Duel),
					(target) => RequestDuelPressed(target)));

			menu_options.Add(new iContextMenuData(Localization.GetString(LocalizationKeys.Remove_Friend),
				(target) => RemoveFriendPressed(target), iContextMenuData.Types.Negative));
		} else if(friendType == FriendshipTypes.SocialFriend) {
			if(AuthManager.IsModOrAdmin)
				menu_options.Add(new iContextMenuData(Localization.GetString(LocalizationKeys.Send_Admin_Gift),
					(target) => SendAdminChest(target)));

			menu_options.Add(new iContextMenuData(Localization.GetString(LocalizationKeys.Send_Message),
				(target) => SendMessagePressed(target)));
			menu_options.Add(new iContextMenuData(Localization.GetString(LocalizationKeys.SEND_GIFT_CHEST),
				(target) => SendGiftChest(target), Account.account.GiftChestAvailable ? iContextMenuData.Types.Positive : iContextMenuData.Types.Disabled));

			if(friend.IsOnline && BattleManager.Instance == null)
				menu_options.Add(new iContextMenuData(Localization.GetString(LocalizationKeys.Request_Duel),
					(target) => RequestDuelPressed(target)));
		} else if(friendType == FriendshipTypes.Ignoring) {
			menu_options.Add(new iContextMenuData(Localization.GetString(LocalizationKeys.Stop_Ignoring),
				(target) => StopIgnoringPressed(target)));
		} else if(friendType == FriendshipTypes.Requested) {
			menu_options.Add(new iContextMenuData(Localization.GetString(LocalizationKeys.Accept_Friend),
				(target) => AcceptPendingRequestPressed(target)));
			menu_options.Add(new iContextMenuData(Localization.GetString(LocalizationKeys.Reject_Friend),
				(target) => RejectPendingRequestPressed(target), iContextMenuData.Types.Negative));
		} else if(friendType == FriendshipTypes.Unknown) {
			// The Unknown type gets a single Cancel entry that withdraws the friend request.
			menu_options.Add(new iContextMenuData(Localization.GetString(Localization.CommonStrings.Cancel),
				CancelPendingRequestPressed, iContextMenuData.Types.Negative));
		}

		// The menu is anchored at the icon's position, and OnContextMenuDismissed is passed as its
		// dismissal callback.
		ModalContextMenu.Show(Icon.rectTransform.position, null,
							  menu_options.ToArray(), OnContextMenuDismissed);
	}

	private void OnContextMenuDismissed() {
		if (Icon != null)
			DisplayUtils.SetAlpha(Icon, 1);
	}

	/// <summary>
	/// Send passes the typed text to PrivateMessageTextSubmitted; Cancel has a null handler, so it
	/// only closes the dialogue.
	/// </summary>
	private void SendMessagePressed(object target) {
		if (!Account.FriendList.ContainsKey(friendId))
			return;

		Friendship friend = Account.FriendList[friendId];
		if (friend == null) return;

		var options = new Dictionary<string, System.Action<string>>();
		options.Add(Localization.GetString(Localization.CommonStrings.Send), PrivateMessageTextSubmitted);
		options.Add(Localization.GetString(Localization.CommonStrings.Cancel), null);

		TextInputDialogue.ShowTextInputDialogue(Localization.GetString(LocalizationKeys.Enter_Message),
			Localization.GetString(LocalizationKeys.unused_213),
			options);
	}

	/// <summary>
	/// The friend is looked up again because the list may have changed while the dialogue was open.
	/// </summary>
	private void PrivateMessageTextSubmitted(string messageText) {
		if (!Account.FriendList.ContainsKey(friendId))
			return;

		Friendship friend = Account.FriendList[friendId];
		if (friend == null) return;

		Account.SendPrivateMessage(friend.AccountID, messageText);
	}

	private void RequestDuelPressed(object target) {
		if (!Account.FriendList.ContainsKey(friendId))
			return;

		Friendship friend = Account.FriendList[friendId];
		if (friend == null) return;

		// The request starts as PENDING, from the local account to the friend; the target name is
		// sent in full, not cut at '#'.
		GameOperations.RequestDuel(new DuelRequestModel {
			DuelStatus = DuelStates.PENDING,
			SourceID = Account.AccountID,
			SourceName = Account.DisplayName,
			SourceLanguageId = Account.DisplayNameLanguageId,
			TargetID = friend.AccountID,
			TargetName = friend.DisplayName,
			TargetLanguageId = friend.DisplayNameLanguageId
		});
	}

	/// <summary>
	/// Nothing is removed here; only the Yes option calls RemoveFriendConfirmed.
	/// </summary>
	private void RemoveFriendPressed(object target) {
		if (!Account.FriendList.ContainsKey(friendId))
			return;

		Friendship friend = Account.FriendList[friendId];
		if (friend == null) return;

		var options = new Dictionary<string, System.Action>();
		options.Add(Localization.GetString(Localization.CommonStrings.Yes), RemoveFriendConfirmed);
		options.Add(Localization.GetString(Localization.CommonStrings.No), null);

		ModalAlert.ShowAlert(Localization.GetString(Localization.CommonStrings.Are_you_sure),
			Localization.GetString(LocalizationKeys.Are_you_sure_REMOVE_FRIEND),
							 options);
	}

	private void RemoveFriendConfirmed() {
		if (!Account.FriendList.ContainsKey(friendId))
			return;

		Friendship friend = Account.FriendList[friendId];
		if (friend == null) return;

		Account.RemoveFriend(friend.AccountID);
	}

	private void CancelPendingRequestPressed(object target) {
		if (!Account.FriendList.ContainsKey(friendId))
			return;

		Friendship friend = Account.FriendList[friendId];
		if (friend == null) return;

		Account.CancelFriendRequest(friend.AccountID);
	}

	private void AcceptPendingRequestPressed(object target) {
		if (!Account.FriendList.ContainsKey(friendId))
			return;

		Friendship friend = Account.FriendList[friendId];
		if (friend == null) return;

		// The social menu's selected type is switched to Friend before the accept call is made.
		SocialMenu.SelectedType = TorlaNex.Social.Models.FriendshipTypes.Friend;
		Account.AcceptFriendRequest(friend.AccountID);
	}

	private void RejectPendingRequestPressed (object target) {
		if (!Account.FriendList.ContainsKey(friendId))
			return;

		Friendship friend = Account.FriendList[friendId];
		if (friend == null) return;

		Account.RejectFriendRequest(friend.AccountID);
	}

	/// <summary>
	/// This and the remaining handlers re-check the list, then pass the friend's AccountID to the
	/// matching Account call.
	/// </summary>
	private void StopIgnoringPressed(object target) {
		if (!Account.FriendList.ContainsKey(friendId))
			return;

		Friendship friend = Account.FriendList[friendId];
		if (friend == null) return;

		Account.StopIgnoringAccount(friend.AccountID);
	}

	private void SendGiftChest(object target) {
		if (!Account.FriendList.ContainsKey(friendId))
			return;

		Friendship friend = Account.FriendList[friendId];
		if (friend == null) return;

		Account.SendGiftChest(friend.AccountID);
	}

	private void SendAdminChest(object target) {
		if (!Account.FriendList.ContainsKey(friendId))
			return;

		Friendship friend = Account.FriendList[friendId];
		if (friend == null) return;

		Account.SendAdminChest(friend.AccountID);
	}
}
