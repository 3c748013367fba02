/*
 * Shows the social screen: a list of friendships filtered by the static SelectedType, the
 * account's friend code, and buttons for adding friends, referrals and binding Steam or Facebook.
 * Show opens it only for registered accounts and otherwise offers registration, reopening the menu
 * afterwards. Awake builds the list, picks a tab from SelectedType and asks the server for the
 * friend list when the local one is empty; later, Account.FriendsListModified re-applies the
 * current tab. Each tab switch goes through ShowFriends, ShowPending or ShowIgnored, which toggle
 * the tab objects and the pending badge and then call RebuildFriendsList. Tap handlers do nothing
 * while isReady is false.
 */
using Facebook.Unity;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.Social.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SocialMenu : UI_Menu
{
  public LocalizedText FriendCap;
  public LocalizedText FriendCode;
  public LocalizedText FacebookText;
  public LocalizedText PendingRequestsText;
  public GameObject FriendTemplate;
  public GameObject FriendsGrid;
  public GameObject FriendsTab;
  public GameObject PendingTab;
  public GameObject IgnoredTab;
  public GameObject PendingRequests;
  public ScrollRect DragPanel;
  /// <summary>
  /// Set in Awake; Show returns early while it is non-null, and Hide closes the menu through it.
  /// </summary>
  public static SocialMenu ActiveInstance;
  /// <summary>
  /// Set at the end of Awake and after a Facebook login result; every tap handler returns early
  /// while it is false.
  /// </summary>
  private bool isReady;
  /// <summary>
  /// Remembers whether Awake removed the quick tab, so OnCloseTapped recreates it only in that
  /// case.
  /// </summary>
  private bool removedQuickTab;
  /// <summary>
  /// Static, so the friend list request in Awake is sent at most once across openings of this menu;
  /// nothing in this class clears it.
  /// </summary>
  private static bool HasRequestedFriends;
  /// <summary>
  /// Static, so the last chosen tab survives closing and reopening the menu.
  /// </summary>
  public static FriendshipTypes SelectedType = FriendshipTypes.Friend;

  public static void Show()
  {
    if (ActiveInstance != null)
      return;
    // Unregistered accounts get an alert instead: one button runs OnRegisterNowPressed, the other
    // has no action and only dismisses.
    if (!AuthManager.IsRegistered)
    {
      Dictionary<string, System.Action> buttons = new Dictionary<string, System.Action>();
      buttons.Add(Localization.GetString(138, new object[0]), OnRegisterNowPressed);
      buttons.Add(Localization.GetString(139, new object[0]), null);
      ModalAlert.ShowAlert(Localization.GetString(140, new object[0]), Localization.GetString(356, new object[0]), buttons);
    }
    else
      Display("SocialMenu", false);
  }

  private static void OnRegisterNowPressed()
  {
    // Show is passed as the completion callback so the menu opens once registration succeeds.
    ModalRegisterAccount.Show(new System.Action(Show), null);
  }

  public static void Hide()
  {
    if (ActiveInstance == null)
      return;
    ActiveInstance.Close();
  }

  protected override void Awake()
  {
    base.Awake();
    SocialMenu.ActiveInstance = this;
    // Remove's result is kept so the tab is restored only if this menu was the one that took it
    // away.
    this.removedQuickTab = ModalQuickTab.Remove();
    this.FriendTemplate.SetActive(false);
    // A new delegate for the same instance method compares equal, so the removal in OnDestroy
    // matches this subscription.
    Account.FriendsListModified += new System.Action(this.OnFriendsListModified);
    this.RebuildFriendsList();
    this.FriendCode.SetText(FriendCodes.Encode(Account.AccountID).ToUpper(), 0);
    if (!Facebook.Unity.FB.IsLoggedIn)
      this.FacebookText.SetText(2725, 0);
    else
      this.FacebookText.SetText(2726, 0);
    // Pending and Requested both open the pending tab; any other value falls back to friends.
    switch (SocialMenu.SelectedType)
    {
      case FriendshipTypes.Friend:
        this.ShowFriends();
        break;
      case FriendshipTypes.Ignoring:
        this.ShowIgnored();
        break;
      case FriendshipTypes.Pending:
      case FriendshipTypes.Requested:
        this.ShowPending();
        break;
      default:
        this.ShowFriends();
        break;
    }
    // A server request is made only when the local list is missing or empty, and at most once per
    // HasRequestedFriends.
    if (Account.FriendList == null || Account.FriendList.Count == 0)
    {
      if (!SocialMenu.HasRequestedFriends)
      {
        SocialMenu.HasRequestedFriends = true;
        GameOperations.RequestFriendList();
      }
    }
    // Taps are accepted only from this point on.
    this.isReady = true;
  }

  protected override void OnDestroy()
  {
    base.OnDestroy();
    Account.FriendsListModified -= new System.Action(this.OnFriendsListModified);
  }

  /// <summary>
  /// Clears the grid and adds one row per friendship matching SelectedType: online rows first, then
  /// offline, each group ordered by Stats.LastUpdate newest first. Example: online A (5), offline B
  /// (9), online C (7) gives C, A, B.
  /// </summary>
  private void RebuildFriendsList()
  {
    // Any open context menu is hidden before the rows are destroyed.
    ModalContextMenu.Hide();
    this.DestroyImmediateChildren(this.FriendsGrid, false);
    // With SelectedType Pending the pending tab shows both sent and received requests; other
    // types match exactly.
    List<Friendship> friends = Account.FriendList.Values.Where<Friendship>(a => a != null && (a.FriendshipType == SocialMenu.SelectedType || (SocialMenu.SelectedType == FriendshipTypes.Pending && (a.FriendshipType == FriendshipTypes.Pending || a.FriendshipType == FriendshipTypes.Requested)))).ToList<Friendship>();
    List<Friendship> onlineFriends = friends.Where<Friendship>(a => a.IsOnline).ToList<Friendship>();
    List<Friendship> offlineFriends = friends.Where<Friendship>(a => !a.IsOnline).ToList<Friendship>();
    // Comparing y against x gives descending order.
    onlineFriends.Sort((x, y) => y.Stats.LastUpdate.CompareTo(x.Stats.LastUpdate));
    offlineFriends.Sort((x, y) => y.Stats.LastUpdate.CompareTo(x.Stats.LastUpdate));
    foreach (Friendship m in onlineFriends)
      this.CreateFriendNode(m);
    foreach (Friendship m in offlineFriends)
      this.CreateFriendNode(m);
  }

  /// <summary>
  /// Clones the inactive template, activates it, places it under the template's parent with the
  /// template's local position and scale, and fills it through SocialMenu_FriendNode.Set.
  /// </summary>
  private Transform CreateFriendNode(Friendship m)
  {
    GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.FriendTemplate);
    gameObject.SetActive(true);
    Transform nodeTransform = gameObject.transform;
    Transform templateTransform = this.FriendTemplate.transform;
    nodeTransform.SetParent(templateTransform.parent);
    nodeTransform.localPosition = templateTransform.localPosition;
    nodeTransform.localScale = templateTransform.localScale;
    nodeTransform.GetComponent<SocialMenu_FriendNode>().Set(m);
    return nodeTransform;
  }

  /// <summary>
  /// Re-applies the current tab after any change to the friend list; SocialFriend maps to the
  /// friends tab, and any other value leaves the view unchanged.
  /// </summary>
  private void OnFriendsListModified()
  {
    switch (SocialMenu.SelectedType)
    {
      case FriendshipTypes.Friend:
        this.ShowFriends();
        break;
      case FriendshipTypes.Ignoring:
        this.ShowIgnored();
        break;
      case FriendshipTypes.Pending:
        this.ShowPending();
        break;
      case FriendshipTypes.Requested:
        this.ShowPending();
        break;
      case FriendshipTypes.SocialFriend:
        this.ShowFriends();
        break;
    }
  }

  /// <summary>
  /// Activates the friends tab, shows the pending badge, updates the cap warning and rebuilds the
  /// rows.
  /// </summary>
  private void ShowFriends()
  {
    this.FriendsTab.SetActive(true);
    this.PendingTab.SetActive(false);
    this.IgnoredTab.SetActive(false);
    // Every tab switch resets the scroll position.
    this.DragPanel.verticalNormalizedPosition = 0.0f;
    this.SetPendingNotification(true);
    // The cap counts both Friend and SocialFriend entries.
    int friendCount = Account.FriendList.Values.Where<Friendship>(a => a != null && (a.FriendshipType == FriendshipTypes.Friend || a.FriendshipType == FriendshipTypes.SocialFriend)).Count<Friendship>();
    // The warning shows only above 95 percent of 100: 95 friends gives 0.95, which is not greater,
    // so the text stays blank; 96 gives 0.96 and the text receives 96 and 100.
    if (friendCount / 100f > 0.95f)
      this.FriendCap.SetText(4976, 0, friendCount, 100);
    else
      this.FriendCap.SetText(" ", 0);
    this.RebuildFriendsList();
  }

  private void ShowPending()
  {
    this.FriendsTab.SetActive(false);
    this.PendingTab.SetActive(true);
    this.IgnoredTab.SetActive(false);
    this.DragPanel.verticalNormalizedPosition = 0.0f;
    // The pending tab hides the badge; the friends and ignored tabs show it.
    this.SetPendingNotification(false);
    this.RebuildFriendsList();
  }

  private void ShowIgnored()
  {
    this.FriendsTab.SetActive(false);
    this.PendingTab.SetActive(false);
    this.IgnoredTab.SetActive(true);
    this.SetPendingNotification(true);
    this.DragPanel.verticalNormalizedPosition = 0.0f;
    this.RebuildFriendsList();
  }

  /// <summary>
  /// With false, the badge is hidden. With true, it counts Pending and Requested entries, shows the
  /// number if it is above zero and hides the badge otherwise.
  /// </summary>
  private void SetPendingNotification(bool enabled)
  {
    if (!enabled)
    {
      this.PendingRequests.SetActive(false);
    }
    else
    {
      int pendingCount = Account.FriendList.Values.Where<Friendship>(a => a != null && (a.FriendshipType == FriendshipTypes.Pending || a.FriendshipType == FriendshipTypes.Requested)).Count<Friendship>();
      if (pendingCount > 0)
      {
        this.PendingRequests.SetActive(true);
        this.PendingRequestsText.SetText(pendingCount.ToString(), 0);
      }
      else
        this.PendingRequests.SetActive(false);
    }
  }

  private void OnFriendRequestSent()
  {
    ModalPushAlert.ShowAlert(Localization.GetString(2727, new object[0]), string.Empty, 0, string.Empty, 0, null);
  }

  /// <summary>
  /// An error logs and alerts, a successful login binds the account, and anything else is treated
  /// as a cancel. The finally block always hides the wait screen and restores isReady, even if a
  /// step throws.
  /// </summary>
  private void OnFBLogin(Facebook.Unity.IResult result)
  {
    try
    {
      // A null and an empty Error are both treated as no error.
      if (result.Error != null && result.Error != string.Empty)
      {
        Debug.Log(result.Error);
        Debug.Log(result.RawResult);
        ModalAlert.ShowAlert(Localization.GetString(3691, new object[0]), result.Error, (System.Action) null);
      }
      else if (Facebook.Unity.FB.IsLoggedIn)
      {
        this.FacebookText.SetText(2729, 0);
        this.BindFacebookAccount();
      }
      else
      {
        Debug.LogWarning("User canceled Facebook login");
      }
    }
    finally
    {
      ModalWaitScreen.Hide();
      this.isReady = true;
    }
  }

  private void BindFacebookAccount()
  {
    GameOperations.BindSocialAccountRequest(SocialNetworkProviders.Facebook);
  }

  public void OnCloseTapped()
  {
    if (!this.isReady)
      return;
    SoundManager.ExecuteSoundEvent("CloseClick");
    if (this.removedQuickTab)
      ModalQuickTab.Create();
    this.Close();
  }

  public void OnAddFriendTapped()
  {
    if (!this.isReady)
      return;
    SoundManager.ExecuteSoundEvent("ModalMenuClick");
    // OnFriendRequestSent is the callback the friend code dialog runs after a request is sent.
    ModalEnterFriendCode.Show(new System.Action(this.OnFriendRequestSent));
  }

  public void OnShowFriendsTapped()
  {
    if (!this.isReady)
      return;
    SoundManager.ExecuteSoundEvent("ModalMenuClick");
    // Storing the tab statically makes a reopened menu return to it.
    SocialMenu.SelectedType = FriendshipTypes.Friend;
    this.ShowFriends();
  }

  public void OnShowPendingTapped()
  {
    if (!this.isReady)
      return;
    SoundManager.ExecuteSoundEvent("ModalMenuClick");
    // Pending here stands for both sent and received requests.
    SocialMenu.SelectedType = FriendshipTypes.Pending;
    this.ShowPending();
  }

  public void OnShowIgnoredTapped()
  {
    if (!this.isReady)
      return;
    SoundManager.ExecuteSoundEvent("ModalMenuClick");
    SocialMenu.SelectedType = FriendshipTypes.Ignoring;
    this.ShowIgnored();
  }

  public void OnReferAFriendTapped()
  {
    if (!this.isReady)
      return;
    SoundManager.ExecuteSoundEvent("ModalMenuClick");
    ModalReferAFriend.Show();
  }

  public void OnSteamConnectTapped()
  {
    if (!this.isReady)
      return;
    SoundManager.ExecuteSoundEvent("ModalMenuClick");
    SteamManager.BindAccount();
  }

  /// <summary>
  /// If already logged in, registered accounts open an external page and others are bound. If not
  /// logged in, a wait screen is shown and a login asking for email permission starts; OnFBLogin
  /// handles the result and hides the wait screen.
  /// </summary>
  public void OnFacebookConnectTapped()
  {
    if (!this.isReady)
      return;
    SoundManager.ExecuteSoundEvent("ModalMenuClick");
    if (Facebook.Unity.FB.IsLoggedIn)
    {
      if (AuthManager.IsRegistered)
        DisplayUtils.OpenURL("http://www.gamestudio.example/game/redirect/like.html");
      else
        this.BindFacebookAccount();
    }
    else
    {
      ModalWaitScreen.Show();
      Facebook.Unity.FB.LogInWithReadPermissions(new List<string>()
      {
        "email"
      }, new Facebook.Unity.FacebookDelegate<Facebook.Unity.ILoginResult>(this.OnFBLogin));
    }
  }
}
