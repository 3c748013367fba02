/*
 * Renders one alliance member row in the chat menu and, when pressed, builds a context menu of
 * actions that depend on how the member relates to the local account. Set stores the member and
 * fills in the name, the rank text and the online marker. OnPress reads that stored member
 * together with the shared Account state to choose its entries. Each entry's handler either sends
 * a request through GameOperations or Account directly, or first opens a confirmation or
 * text-input dialog whose callback sends it. Set must have run with a non-null member before
 * OnPress, which reads the member without a check.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChatMenu_Ally : MonoBehaviour
{
  public LocalizedText Name;
  public LocalizedText Info;
  public Image Status;
  public Transform ContextMenu;
  /// <summary>
  /// Assigned only from a non-null argument in Set; every press and confirm handler reads it to
  /// address its request.
  /// </summary>
  private AllianceMemberData member;

  public ChatMenu_Ally()
  {
  }

  /// <summary>
  /// Null input is ignored, so any earlier member and labels stay in place. The name uses the
  /// member's own language id, the rank text is looked up with 0, and the status image shows only
  /// while the member is online.
  /// </summary>
  public void Set(AllianceMemberData data)
  {
    if (data == null)
      return;
    this.member = data;
    this.Name.SetText(this.member.Name, this.member.NameLanguageId, Array.Empty<object>());
    this.Info.SetText(this.member.GetLocalizationKeyForRank(), 0, Array.Empty<object>());
    this.Status.enabled = data.IsOnline;
  }

  public void OnPress()
  {
    List<iContextMenuData> contextMenuDataList = new List<iContextMenuData>();
    // The local player's own row offers only the leave entry, because the friend and message block
    // below also skips self.
    if (this.member.AccountId == Account.AccountID)
      contextMenuDataList.Add(new iContextMenuData(Localization.GetString(2226, Array.Empty<object>()), new Action<object>(this.LeaveAlliancePressed), iContextMenuData.Types.Negative));
    else
    {
      // A duel entry is added only while BattleManager.Instance is null.
      if (BattleManager.Instance == null)
        contextMenuDataList.Add(new iContextMenuData(Localization.GetString(2227, Array.Empty<object>()), new Action<object>(this.RequestDuelPressed), iContextMenuData.Types.Positive));
      // Management entries appear only when the member's rank value is strictly below the
      // viewer's, so equal ranks get none. The viewer must be present in Account.Alliance.Members
      // for this lookup.
      if ((int) this.member.Rank < (int) Account.Alliance.Members[Account.AccountID].Rank)
      {
        contextMenuDataList.Add(new iContextMenuData(Localization.GetString(2228, Array.Empty<object>()), new Action<object>(this.PromoteMemberPressed), iContextMenuData.Types.Positive));
        // Demote is offered only for Captains, while promote and kick are offered for any
        // lower-ranked member.
        if (this.member.Rank == AllianceRanks.Captain)
          contextMenuDataList.Add(new iContextMenuData(Localization.GetString(2229, Array.Empty<object>()), new Action<object>(this.DemoteMemberPressed), iContextMenuData.Types.Negative));
        contextMenuDataList.Add(new iContextMenuData(Localization.GetString(2230, Array.Empty<object>()), new Action<object>(this.KickMemberPressed), iContextMenuData.Types.Negative));
      }
    }
    if (this.member.AccountId != Account.AccountID)
    {
      // Members in the friend list are judged by friendship type; members not in it get an
      // add-friend entry instead.
      if (Account.FriendList.ContainsKey(this.member.AccountId))
      {
        Friendship friend = Account.FriendList[this.member.AccountId];
        // Messaging and gifting need a Friend or SocialFriend entry, or mod/admin rights. Any other
        // friendship type adds no entries here.
        if (AuthManager.IsModOrAdmin || friend.FriendshipType == TorlaNex.Social.Models.FriendshipTypes.Friend || friend.FriendshipType == TorlaNex.Social.Models.FriendshipTypes.SocialFriend)
        {
          contextMenuDataList.Add(new iContextMenuData(Localization.GetString(2240, Array.Empty<object>()), new Action<object>(this.SendMessagePressed), iContextMenuData.Types.Positive));
          // The gift entry stays in the list but is typed Disabled when no gift chest is
          // available.
          contextMenuDataList.Add(new iContextMenuData(Localization.GetString(3678, Array.Empty<object>()), new Action<object>(this.SendGiftChestPressed), Account.account.GiftChestAvailable ? iContextMenuData.Types.Positive : iContextMenuData.Types.Disabled));
        }
      }
      else
      {
        // Without a friendship, only mods or admins get the message and gift entries, and every
        // viewer gets add friend.
        if (AuthManager.IsModOrAdmin)
        {
          contextMenuDataList.Add(new iContextMenuData(Localization.GetString(2240, Array.Empty<object>()), new Action<object>(this.SendMessagePressed), iContextMenuData.Types.Positive));
          contextMenuDataList.Add(new iContextMenuData(Localization.GetString(3678, Array.Empty<object>()), new Action<object>(this.SendGiftChestPressed), Account.account.GiftChestAvailable ? iContextMenuData.Types.Positive : iContextMenuData.Types.Disabled));
        }
        contextMenuDataList.Add(new iContextMenuData(Localization.GetString(2242, Array.Empty<object>()), new Action<object>(this.AddFriendPressed), iContextMenuData.Types.Positive));
      }
    }
    // The list can be empty, for example for a friend of another friendship type, viewed while a
    // battle manager exists by someone not outranking them; then no menu opens.
    if (contextMenuDataList.Count <= 0)
      return;
    // The menu is anchored at the ContextMenu transform's position, and dismissing it runs
    // OnContextMenuDismissed, which has an empty body.
    ModalContextMenu.Show((Vector2) this.ContextMenu.position, null, contextMenuDataList.ToArray(), new Action(this.OnContextMenuDismissed));
  }

  private void RequestDuelPressed(object target)
  {
    if (this.member == null)
      return;
    // An offline member gets an alert instead of a duel request.
    if (!this.member.IsOnline)
    {
      ModalAlert.ShowAlert(Localization.GetString(3325, Array.Empty<object>()), Localization.GetString(3324, Array.Empty<object>()), (Action) null);
    }
    else
    {
      // The request starts in the Approaching state, with the local account's id, name and
      // language as source and this member's as target. The chat menu is hidden only after the
      // request is sent.
      GameOperations.RequestDuel(new TorlaNex.MightAndMayhem.Client.Models.BattleSystem.DuelRequestModel()
      {
        DuelStatus = DuelStates.Approaching,
        SourceID = Account.AccountID,
        SourceName = Account.DisplayName,
        SourceLanguageId = Account.DisplayNameLanguageId,
        TargetID = this.member.AccountId,
        TargetName = this.member.Name,
        TargetLanguageId = this.member.NameLanguageId
      });
      ChatMenu.Hide();
    }
  }

  private void OnContextMenuDismissed()
  {
  }

  private void LeaveAlliancePressed(object target)
  {
    // The dictionary keys are the button labels; Confirm maps to the follow-up action and Cancel
    // maps to no action.
    Dictionary<string, Action> buttons = new Dictionary<string, Action>();
    buttons.Add(Localization.GetString(Localization.CommonStrings.Confirm), new Action(this.OnLeaveAllianceConfirmed));
    buttons.Add(Localization.GetString(Localization.CommonStrings.Cancel), null);
    ModalAlert.ShowAlert(Localization.GetString(Localization.CommonStrings.Are_you_sure), Localization.GetString(2234, Array.Empty<object>()), buttons);
  }

  /// <summary>
  /// Sends the leave request without naming a member.
  /// </summary>
  private void OnLeaveAllianceConfirmed() => GameOperations.RequestLeaveAlliance();

  private void PromoteMemberPressed(object target)
  {
    if (this.member == null)
      return;
    Dictionary<string, Action> buttons = new Dictionary<string, Action>();
    buttons.Add(Localization.GetString(Localization.CommonStrings.Confirm), new Action(this.OnPromoteConfirmed));
    buttons.Add(Localization.GetString(Localization.CommonStrings.Cancel), null);
    // A Leader promoting a Captain gets a different prompt text from every other promotion.
    if (Account.Alliance.Members[Account.AccountID].Rank == AllianceRanks.Leader && this.member.Rank == AllianceRanks.Captain)
      ModalAlert.ShowAlert(Localization.GetString(Localization.CommonStrings.Are_you_sure), Localization.GetString(2235, Array.Empty<object>()), buttons);
    else
      ModalAlert.ShowAlert(Localization.GetString(Localization.CommonStrings.Are_you_sure), Localization.GetString(2236, Array.Empty<object>()), buttons);
  }

  /// <summary>
  /// Runs only after the dialog is confirmed. It checks for a member again and sends the promotion
  /// by account id.
  /// </summary>
  private void OnPromoteConfirmed()
  {
    if (this.member == null)
      return;
    GameOperations.RequestPromoteAllianceMember(this.member.AccountId);
  }

  /// <summary>
  /// Uses the same confirm pattern as promote, with a single prompt text.
  /// </summary>
  private void DemoteMemberPressed(object target)
  {
    if (this.member == null)
      return;
    Dictionary<string, Action> buttons = new Dictionary<string, Action>();
    buttons.Add(Localization.GetString(Localization.CommonStrings.Confirm), new Action(this.OnDemoteConfirmed));
    buttons.Add(Localization.GetString(Localization.CommonStrings.Cancel), null);
    ModalAlert.ShowAlert(Localization.GetString(Localization.CommonStrings.Are_you_sure), Localization.GetString(2237, Array.Empty<object>()), buttons);
  }

  private void OnDemoteConfirmed()
  {
    if (this.member == null)
      return;
    GameOperations.RequestDemoteAllianceMember(this.member.AccountId);
  }

  /// <summary>
  /// Uses the same confirm pattern, and the confirm callback sends the kick by account id.
  /// </summary>
  private void KickMemberPressed(object target)
  {
    if (this.member == null)
      return;
    Dictionary<string, Action> buttons = new Dictionary<string, Action>();
    buttons.Add(Localization.GetString(Localization.CommonStrings.Confirm), new Action(this.OnKickConfirmed));
    buttons.Add(Localization.GetString(Localization.CommonStrings.Cancel), null);
    ModalAlert.ShowAlert(Localization.GetString(Localization.CommonStrings.Are_you_sure), Localization.GetString(2238, Array.Empty<object>()), buttons);
  }

  private void OnKickConfirmed()
  {
    if (this.member == null)
      return;
    GameOperations.RequestKickAllianceMember(this.member.AccountId);
  }

  private void AddFriendPressed(object target)
  {
    if (this.member == null)
      return;
    // The shared request type is set first, so that it is already in place when SendFriendRequest
    // runs.
    Account.ActiveFriendshipRequestType = Account.FriendRequestTypes.CONTEXTUAL;
    Account.SendFriendRequest(this.member.AccountId);
  }

  /// <summary>
  /// Opens a text input dialog whose Send button passes the typed text to
  /// PrivateMessageTextSubmitted.
  /// </summary>
  private void SendMessagePressed(object target)
  {
    if (this.member == null)
      return;
    Dictionary<string, Action<string>> buttons = new Dictionary<string, Action<string>>();
    buttons.Add(Localization.GetString(Localization.CommonStrings.Send), new Action<string>(this.PrivateMessageTextSubmitted));
    buttons.Add(Localization.GetString(Localization.CommonStrings.Cancel), null);
    TextInputDialogue.ShowTextInputDialogue(Localization.GetString(2247, Array.Empty<object>()), Localization.GetString(2248, Array.Empty<object>()), buttons);
  }

  private void PrivateMessageTextSubmitted(string messageText)
  {
    // Drops the message when there is no member or when the member is the local account.
    if (this.member == null || this.member.AccountId == Account.AccountID)
      return;
    Account.SendPrivateMessage(this.member.AccountId, messageText);
  }

  private void SendGiftChestPressed(object target)
  {
    // Applies the same self and null guard as private messages before sending the gift chest.
    if (this.member == null || this.member.AccountId == Account.AccountID)
      return;
    Account.SendGiftChest(this.member.AccountId);
  }
}
