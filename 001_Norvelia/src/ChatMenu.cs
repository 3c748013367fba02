/*
 * Drives the in-game chat window. It has a global chat tab, an alliance tab that exists only while
 * the account has an alliance, and a private tab for friend conversations and gift chests. The
 * current tab is a short string ("c", "a", or one starting with "p"). RebuildTabs redraws the tab
 * strip when that string changes, then rebuilds the index panel and message log for the tab.
 * Account, alliance and battle events either trigger a rebuild or insert one live message,
 * deduplicated by message id and trimmed to 50 rows, and every row is a clone of a hidden
 * template. PlayerPrefs keep the last tab and selected conversation, and per-partner "lpm" profile
 * items hold the last-read timestamps behind the unread counts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Facebook.Unity;
using TorlaNex.Authentication.Client.Models;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.Network.Models;
using TorlaNex.Social.Models;
using UnityEngine;
using UnityEngine.UI;

public class ChatMenu : UI_Menu 
{
	// Grid Transforms.
	public RectTransform IndexDragPanelContent;
	public RectTransform LogDragPanelContent;

	// Game Object Wrappers.
	public LocalizedText IndexTitle;
	public LocalizedText IndexEmpty;
	public InputField ChatInput;
	public GameObject TabsGrid;
	public GameObject IndexGrid;
	public GameObject ChatGrid;

	// Templates.
	public GameObject ActiveTabTemplate;
	public GameObject InactiveTabTemplate;
	public GameObject ChatMessageTemplate;
	public GameObject AllianceMessageTemplate;
	public GameObject GameMessageTemplate;
	public GameObject SystemMessageTemplate;
	public GameObject SaleMessageTemplate;
	public GameObject ItemLinkMessageTemplate;
	public GameObject CharacterLinkMessageTemplate;
	public GameObject AccountEventMessageTemplate;
	public GameObject FriendTemplate;
	public GameObject PendingFriendTemplate;
	public GameObject AllyTemplate;
	public GameObject BattleAllyTemplate;
	public GameObject PendingAllyTemplate;
	public GameObject PrivateChatTemplate;
	public GameObject GiftTemplate;
	public GameObject IgnoredTemplate;

	// Ads.
	public RawImage AdBanner;

	/// <summary>
	/// The last banner returned by AdManager. A poll that returns nothing keeps it, and OnAdTapped
	/// reads it to decide what a tap opens.
	/// </summary>
	private AdManager.AdData AdBannerData;

	// State.
	private List<string> cachedPrivateMessages;
	/// <summary>
	/// Ids of messages already shown in the global or alliance log. The insert methods skip ids
	/// found here, and the rebuild loops stop once it holds 50. ClearPanel replaces it with an
	/// empty list.
	/// </summary>
	private List<long> cachedChatLog;
	/// <summary>
	/// The sibling index in ChatGrid where live messages are inserted. ClearPanel resets it to 8,
	/// and each system, sale or announcement node a rebuild adds raises it by one. A new message
	/// therefore lands after those nodes and ahead of the older, newest-first history.
	/// </summary>
	private int logInsertionPoint = 8;
	/// <summary>
	/// The tab the strip was last drawn for. RebuildTabs recreates the tab nodes only when this
	/// differs from currentActiveTab, and because it starts empty the first call always draws them.
	/// </summary>
	private string lastActiveTab = string.Empty;
	/// <summary>
	/// "c" selects global chat, "a" the alliance tab, and any value starting with 'p' the private
	/// tab. Only the first character picks the panel; PrivateMessageReceived compares the full
	/// string.
	/// </summary>
	private string currentActiveTab = "c";
	/// <summary>
	/// Guards the friend-list request in Awake so it is sent at most once per menu instance.
	/// </summary>
	private bool HasRequestedFriends;

	/// <summary>
	/// Set in Awake. While it is non-null, Show will not open a second menu, and Hide uses it to
	/// close the open one.
	/// </summary>
	public static ChatMenu ActiveInstance;
	
	/// <summary>
	/// Opens the chat menu for registered accounts only. An unregistered account gets an alert
	/// instead: its first button starts registration and its second only dismisses the alert.
	/// </summary>
	public static void Show()
	{
		if (!AuthManager.IsRegistered)
		{
			var buttons = new Dictionary<string, Action>
			{
				{ Localization.GetString(138), OnRegisterNowPressed },
				{ Localization.GetString(139), null}
			};
			ModalAlert.ShowAlert(Localization.GetString(140), Localization.GetString(356), buttons);
			return;
		}

		if (ActiveInstance != null) return;

		Display("ChatMenu");
	}

	/// <summary>
	/// Hands Show to the registration modal as its callback, so the chat menu can be reopened from
	/// there.
	/// </summary>
	private static void OnRegisterNowPressed()
	{
		ModalRegisterAccount.Show(Show, null);
		SoundManager.ExecuteSoundEvent("OnMenuToggled");
	}

	/// <summary>
	/// Returns false when no menu is open. Otherwise it closes the menu and asks the top menu bar
	/// to refresh its chat notification.
	/// </summary>
	public static bool Hide()
	{
		if (ActiveInstance == null) return false;

		ActiveInstance.Close();
		if (MenuBarTopMain.instance != null)
			MenuBarTopMain.instance.UpdateChatNotification();

		return true;
	}

	/// <summary>
	/// Hides every template so only clones are visible, subscribes to data events, and requests any
	/// chat data not yet received. It then restores the saved tab before the first RebuildTabs.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		
		ActiveInstance = this;
		// The templates stay in the scene as inactive clone sources; each Create method activates
		// its own copy.
		ActiveTabTemplate.SetActive(false);
		InactiveTabTemplate.SetActive(false);
		ChatMessageTemplate.SetActive(false);
		AllianceMessageTemplate.SetActive(false);
		GameMessageTemplate.SetActive(false);
		GiftTemplate.SetActive(false);
		SystemMessageTemplate.SetActive(false);
		SaleMessageTemplate.SetActive(false);
		ItemLinkMessageTemplate.SetActive(false);
		CharacterLinkMessageTemplate.SetActive(false);
		AccountEventMessageTemplate.SetActive(false);
		FriendTemplate.SetActive(false);
		PendingFriendTemplate.SetActive(false);
		AllyTemplate.SetActive(false);
		BattleAllyTemplate.SetActive(false);
		PendingAllyTemplate.SetActive(false);
		PrivateChatTemplate.SetActive(false);
		IgnoredTemplate.SetActive(false);

		cachedPrivateMessages = new List<string>();
		cachedChatLog = new List<long>();

		// Every subscription here has a matching removal in OnDestroy. Adding one without the
		// other leaves a handler bound to a destroyed menu.
		Account.ChatInboxReceived += ChatInboxReceived;
		Account.ChatLogReceived += ChatLogReceived;
		Account.ChatMessageReceived += ChatMessageReceived;
		Account.PrivateMessageReceived += PrivateMessageReceived;
		Account.PendingGiftChestsReceived += PendingGiftChestsReceived;
		Account.PendingGiftChestReceived += PendingGiftChestReceived;
		Account.FriendsListModified += FriendsListModified;
		GameOperations.OnAllianceChatLogModified += OnAllianceChatLogModified;
		GameOperations.OnAllianceMemberLoggedIn += OnAllianceMemberLoggedIn;
		GameOperations.OnAllianceMemberLoggedOff += OnAllianceMemberLoggedOff;
		GameOperations.OnAllianceMemberAdded += OnAllianceMemberAdded;
		GameOperations.OnAllianceMembershipRequested += OnAllianceMembershipRequested;
		GameOperations.OnAllianceMembershipRequestAccepted += OnAllianceMembershipRequestAccepted;
		GameOperations.OnAllianceMembershipRequestRejected += OnAllianceMembershipRequestRejected;
		GameOperations.OnAllianceMemberLeftAlliance += OnAllianceMemberLeftAlliance;
		GameOperations.OnAllianceMemberPromoted += OnAllianceMemberPromoted;
		GameOperations.OnAllianceMemberDemoted += OnAllianceMemberDemoted;
		BattleEvents.OnRemotePlayerDataUpdated += OnRemoteAccountDataUpdated;

		// A missing or empty friend list triggers one request; FriendsListModified rebuilds the
		// tabs when the list changes.
		if (Account.FriendList == null || Account.FriendList.Count == 0)
		{
			if (!HasRequestedFriends)
			{
				HasRequestedFriends = true;
				GameOperations.RequestFriendList();
			}
		}

		// The chat log and inbox are requested only if the account has not received them yet;
		// their received events then refresh the view.
		if (!Account.HasReceivedChatLog)
			GameOperations.RequestChatLog();
		if (!Account.HasReceivedChatInbox)
			GameOperations.RequestChatInbox();

		// Seeds defaults so the reads below always find a key: "c" under "lcto" and 0 under
		// "lpmo". A value of 0 lets the private index open its first conversation.
		if (!PlayerPrefs.HasKey("lcto"))
			PlayerPrefs.SetString("lcto", "c");
		if (!PlayerPrefs.HasKey("lpmo"))
			PlayerPrefs.SetInt("lpmo", 0);
		
		currentActiveTab = PlayerPrefs.GetString("lcto");
		// A saved alliance tab falls back to global chat when the account has no alliance, because
		// no alliance tab node is created then.
		if (currentActiveTab == "a" && Account.Alliance == null)
			currentActiveTab = "c";

		RebuildTabs();
		// Starts the banner poll, which runs for the life of this component.
		StartCoroutine(UpdateAdBannerRoutine());
		// Forces a canvas layout pass so the freshly built nodes are laid out before the first
		// frame.
		Canvas.ForceUpdateCanvases();
	}

	/// <summary>
	/// Saves the current tab under "lcto" for the next Awake and removes every handler added in
	/// Awake. It then lets the top menu bar refresh its state.
	/// </summary>
	protected override void OnDestroy()
	{
		base.OnDestroy();

		PlayerPrefs.SetString("lcto", currentActiveTab);

		Account.ChatInboxReceived -= ChatInboxReceived;
		Account.ChatLogReceived -= ChatLogReceived;
		Account.ChatMessageReceived -= ChatMessageReceived;
		Account.PrivateMessageReceived -= PrivateMessageReceived;
		Account.PendingGiftChestsReceived -= PendingGiftChestsReceived;
		Account.PendingGiftChestReceived -= PendingGiftChestReceived;
		Account.FriendsListModified -= FriendsListModified;
		GameOperations.OnAllianceChatLogModified -= OnAllianceChatLogModified;
		GameOperations.OnAllianceMemberLoggedIn -= OnAllianceMemberLoggedIn;
		GameOperations.OnAllianceMemberLoggedOff -= OnAllianceMemberLoggedOff;
		GameOperations.OnAllianceMemberAdded -= OnAllianceMemberAdded;
		GameOperations.OnAllianceMembershipRequested -= OnAllianceMembershipRequested;
		GameOperations.OnAllianceMembershipRequestAccepted -= OnAllianceMembershipRequestAccepted;
		GameOperations.OnAllianceMembershipRequestRejected -= OnAllianceMembershipRequestRejected;
		GameOperations.OnAllianceMemberLeftAlliance -= OnAllianceMemberLeftAlliance;
		GameOperations.OnAllianceMemberPromoted -= OnAllianceMemberPromoted;
		GameOperations.OnAllianceMemberDemoted -= OnAllianceMemberDemoted;
		BattleEvents.OnRemotePlayerDataUpdated -= OnRemoteAccountDataUpdated;
		if (MenuBarTopMain.instance != null)
			MenuBarTopMain.instance.UpdateState();
	}

	/// <summary>
	/// The central refresh. When the tab has changed, it rebuilds the tab strip, including the
	/// unread count on the private tab. It always rebuilds the panels for the current tab, and
	/// after a tab change it resets the index scroll and the input field.
	/// </summary>
	private void RebuildTabs()
	{
		if (lastActiveTab != currentActiveTab)
		{
			DestroyImmediateChildren(TabsGrid);
			CreateTabNode(Localization.GetString(357), "chattab", 0, currentActiveTab == "c");

			if (Account.Alliance != null)
				CreateTabNode(Localization.GetString(295), "alliancetab", 0, currentActiveTab == "a");

			// The private tab is created when the inbox exists or at least one gift chest is
			// pending.
			if (Account.ChatInbox != null && Account.ChatInbox.Count >= 0 || Account.GiftChests != null && Account.GiftChests.Count > 0)
			{
				List<GameMessage> chatList = new List<GameMessage>();
				// Keeps messages the player sent and messages from accounts listed as Friend or
				// System. Messages from any other sender, including ignored accounts, are left
				// out.
				chatList = Account.ChatInbox.Values.Where(m =>
				{
					return m.SourceId == Account.AccountID || Account.FriendList.ContainsKey(m.SourceId) &&
						   (Account.FriendList[m.SourceId].FriendshipType == FriendshipTypes.Friend ||
							Account.FriendList[m.SourceId].FriendshipType == FriendshipTypes.System);
				}).ToList();

				int notifications = 0;
				List<int> privateChatIndex = new List<int>();

				foreach (GameMessage message in chatList)
				{
					int messageSourceId = message.SourceId;
					// For the player's own messages the conversation partner is the destination.
					// When the friend list has entries, an own message to an account absent from
					// it is not counted.
					if (message.SourceId == Account.AccountID)
					{
						messageSourceId = message.DestinationId;
						if (Account.FriendList != null && Account.FriendList.Count > 0)
						{
							bool skip = false;
							foreach (Friendship friend in Account.FriendList.Values)
							{
								if (friend.AccountID == message.DestinationId)
								{
									skip = true;
									break;
								}
							}
							if (!skip) continue;
						}
					}

					if (messageSourceId == Account.AccountID) continue;
					if (privateChatIndex.Contains(messageSourceId)) continue;

					// The partner's "lpm" profile item stores a round-trip ("O") timestamp of the
					// last read message, and only messages newer than it count as unread. For
					// example, with a stored 10:00 and messages at 09:50, 10:05 and 10:07, two are
					// counted. With no stored item, DateTime.MinValue makes every message count.
					DateTime cacheLastMessage = DateTime.MinValue;
					if (Account.HasProfileItem(string.Format("lpm{0}", messageSourceId)))
						cacheLastMessage = DateTime.ParseExact(
							Account.GetProfileItem(string.Format("lpm{0}", messageSourceId)),
							"O", CultureInfo.InvariantCulture,
							DateTimeStyles.RoundtripKind);

					if (cacheLastMessage >= message.Timestamp)
						continue;

					notifications++;
				}

				// Each pending gift chest adds one to the private tab counter.
				foreach (DailyGiftItem gift in Account.GiftChests.Values)
				{
					notifications++;
				}
					
				// The private tab is drawn as active for any tab string that starts with 'p',
				// whatever id follows.
				CreateTabNode(Localization.GetString(359), "privatetab", notifications, currentActiveTab.Length > 0 && currentActiveTab[0] == 'p');
			}
		}

		// The first character alone picks the panels. Global chat rebuilds the log and then the
		// friends index, and alliance rebuilds the index and then the log. Private rebuilds its
		// index, which also builds the selected conversation's log.
		if (currentActiveTab.Length > 0)
		{
			switch (currentActiveTab[0])
			{
				case 'c':
					RebuildChatLog();
					RebuildFriendsIndex();
					break;
				case 'a':
					RebuildAllianceIndex();
					RebuildAllianceChatLog();
					break;
				case 'p':
					RebuildPrivateChatIndex();
					break;
			}
		}

		// lastActiveTab is updated only after the panels are rebuilt. The coroutine then resets
		// scrolling and input one frame later.
		if (lastActiveTab != currentActiveTab)
		{
			lastActiveTab = currentActiveTab;
			StartCoroutine(UpdateIndexDragPanelPosition());
		}
	}

	/// <summary>
	/// Waits one frame, then scrolls the index panel back to its origin and clears any text typed
	/// on the previous tab.
	/// </summary>
	private IEnumerator UpdateIndexDragPanelPosition()
	{
		yield return null;

		if (IndexDragPanelContent != null)
			IndexDragPanelContent.anchoredPosition = Vector2.zero;

		if (ChatInput != null)
			ChatInput.text = string.Empty;
	}

	/// <summary>
	/// The same one-frame delay, used after each log rebuild to reset the log panel's scroll
	/// position.
	/// </summary>
	private IEnumerator UpdateLogDragPanelPosition()
	{
		yield return null;

		if (LogDragPanelContent != null)
			LogDragPanelContent.anchoredPosition = Vector2.zero;
	}

	/// <summary>
	/// Clones the active or inactive tab template under that template's parent, copying its local
	/// position and scale. Only inactive tabs get a sid naming their type, which OnTabTapped maps
	/// back to a tab string. The counter shows the given number, and the badge appears only when it
	/// is above zero.
	/// </summary>
	private Transform CreateTabNode(string title, string type, int notifications, bool active)
	{
		GameObject newTab = Instantiate(active ? ActiveTabTemplate : InactiveTabTemplate);
		newTab.SetActive(true);

		Transform transform = newTab.transform;
		Transform template = active ? ActiveTabTemplate.transform : InactiveTabTemplate.transform;
		transform.SetParent(template.parent);
		transform.localPosition = template.localPosition;
		transform.localScale = template.localScale;

		ChatMenu_Tab tab = newTab.GetComponent<ChatMenu_Tab>();
		if (tab != null)
		{
			if (!active) 
				newTab.SetSid(type);

			tab.Title.SetText(title);
			tab.Counter.SetText(notifications.ToString());
			tab.Notification.SetActive(notifications > 0);
		}

		return transform;
	}

	/// <summary>
	/// Lists entries in this order: online friends, offline friends, outgoing pending requests,
	/// then ignored accounts. Online and offline are each sorted by newest Stats.LastUpdate first.
	/// The first two groups hold every entry that is neither Ignoring nor Pending, so Requested
	/// entries are listed among them.
	/// </summary>
	private void RebuildFriendsIndex()
	{
		IndexTitle.SetText(360);
		DestroyImmediateChildren(IndexGrid);

		List<Friendship> friends = Account.FriendList.Values.Where((a) => a != null &&
			a.FriendshipType != FriendshipTypes.Ignoring &&
			a.FriendshipType != FriendshipTypes.Pending).ToList();

		Debug.LogFormat("All friends [{0}]", friends.Count);

		List<Friendship> friendsOnline = friends.Where(a => a.IsOnline).ToList();
		List<Friendship> friendsOffline = friends.Where(a => !a.IsOnline).ToList();
		List<Friendship> pendingFriendedList = Account.FriendList.Values.Where((a) => a != null && a.FriendshipType == FriendshipTypes.Pending).ToList();

		if (pendingFriendedList != null)
			Debug.LogFormat("Pending source [{0}]", pendingFriendedList.Count);

		List<Friendship> ignoredList = Account.FriendList.Values.Where((a) => a != null && a.FriendshipType == FriendshipTypes.Ignoring).ToList();

		friendsOnline.Sort((x, y) => y.Stats.LastUpdate.CompareTo(x.Stats.LastUpdate));
		friendsOffline.Sort((x, y) => y.Stats.LastUpdate.CompareTo(x.Stats.LastUpdate));

		foreach (Friendship friend in friendsOnline)
		{
			CreateFriendNode(friend);
		}

		foreach (Friendship friend in friendsOffline)
		{
			CreateFriendNode(friend);
		}

		foreach (Friendship friend in pendingFriendedList)
		{
			CreateFriendNode(friend);
		}

		foreach (Friendship friend in ignoredList)
		{
			CreateIgnoredNode(friend);
		}

		// The empty-list text appears only when there are no friends and no pending requests;
		// ignored entries alone still show it.
		if (friends.Count == 0 && pendingFriendedList.Count == 0)
		{
			IndexEmpty.SetText(4902);
		}
		else
		{
			IndexEmpty.SetText(" ");
		}
	}

	/// <summary>
	/// During an active raid encounter, the battle-aware index takes over and keeps its existing
	/// nodes. Otherwise the index is cleared and members are listed highest rank first, online
	/// before offline, followed by pending applicants.
	/// </summary>
	private void RebuildAllianceIndex()
	{
		if (Account.Alliance == null) return;

		if (Account.Alliance.ActiveRaid != null && Account.Alliance.ActiveRaid.ActiveEncounter != null)
		{
			RebuildBattleAllyIndex();
			return;
		}

		IndexTitle.SetText(362);
		DestroyImmediateChildren(IndexGrid);

		List<Transform> tiles = new List<Transform>();

		if (Account.Alliance.Members != null)
		{
			List<AllianceMemberData> members = Account.Alliance.Members.Values.ToList();
			members.Sort((x, y) => y.Rank.CompareTo(x.Rank));

			foreach (AllianceMemberData allyMember in members)
			{
				if (allyMember.IsOnline)
					tiles.Add(CreateAllyNode(allyMember));
			}

			foreach (AllianceMemberData allyMember in members)
			{
				if (!allyMember.IsOnline)
					tiles.Add(CreateAllyNode(allyMember));
			}
		}


		int pendingCounter = 0;
		if (Account.Alliance.PendingMembers != null)
		{
			foreach (AlliancePendingMemberData pendingMember in Account.Alliance.PendingMembers.Values)
			{
				tiles.Add(CreatePendingAllyNode(pendingMember));
				pendingCounter++;
				if (pendingCounter >= 5) //Only show 5 pending alliance members
				{
					break;
				}
			}
		}
		IndexEmpty.SetText(" ");
	}

	/// <summary>
	/// Updates the index in place during a raid encounter instead of clearing it. indexedAllies
	/// collects the account ids already shown, so each account appears at most once across
	/// battle-ally nodes, member nodes and the player's own node.
	/// </summary>
	private void RebuildBattleAllyIndex()
	{
		IndexTitle.SetText(362);

		List<int> indexedAllies = new List<int>();
		// Children without a battle-ally component are destroyed. A battle-ally node survives if
		// it shows the player or an account still in BattleManager.RemoteAccountData, and is
		// destroyed otherwise. A node with no cached data is kept but not indexed.
		foreach (Transform child in GetImmediateChildren(IndexGrid))
		{
			if (child == null) continue;

			ChatMenu_BattleAlly allyNode = child.GetComponent<ChatMenu_BattleAlly>();
			if (allyNode == null)
			{
				Destroy(child.gameObject);
				continue;
			}

			if (allyNode.cachedData != null)
			{
				if (allyNode.cachedData.ID == Account.AccountID)
				{
					indexedAllies.Add(allyNode.cachedData.ID);
					continue;
				}

				bool found = false;
				foreach (RemoteAccountStatusModel remoteAccount in BattleManager.RemoteAccountData.Values)
				{
					if (remoteAccount.AccountData.ID == allyNode.cachedData.ID)
					{
						found = true;
						break;
					}
				}

				if (found) indexedAllies.Add(allyNode.cachedData.ID);
				else Destroy(child.gameObject);
			}
		}

		// In alliance and raid battles, the player's own node is built from the battle's account
		// model, wrapped in a new status model marked as connected.
		if (!indexedAllies.Contains(Account.AccountID) && BattleManager.Instance != null && BattleSystem.CurrentBattle != null && BattleSystem.CurrentBattle.BattleData != null)
		{
			if (BattleSystem.CurrentBattle.BattleData.BattleType == BattleTypes.AllianceBattle ||
				BattleSystem.CurrentBattle.BattleData.BattleType == BattleTypes.RaidBattle)
			{
				BattleAccountModel accountModel = BattleSystem.CurrentBattle.BattleData.GetAccountModel(Account.AccountID);
				RemoteAccountStatusModel remoteAccountModel = new RemoteAccountStatusModel();

				remoteAccountModel.AccountData = accountModel;
				remoteAccountModel.IsConnected = true;

				CreateBattleAllyNode(remoteAccountModel);
				indexedAllies.Add(Account.AccountID);
			}
		}

		// Remote battle participants from the same alliance get battle-ally nodes; all other
		// participants are skipped.
		foreach (RemoteAccountStatusModel remoteAccount in BattleManager.RemoteAccountData.Values)
		{
			if (remoteAccount.AccountData.ID == Account.AccountID) continue;

			if (Account.Alliance.AllianceId != remoteAccount.AccountData.AllyId)
				continue;

			if (!indexedAllies.Contains(remoteAccount.AccountData.ID))
			{
				CreateBattleAllyNode(remoteAccount);
				indexedAllies.Add(remoteAccount.AccountData.ID);
			}
		}

		// Members not already shown follow as ordinary ally nodes, highest rank first and online
		// before offline.
		if (Account.Alliance.Members != null)
		{
			List<AllianceMemberData> members = Account.Alliance.Members.Values.ToList();
			members.Sort((x, y) => y.Rank.CompareTo(x.Rank));

			foreach (AllianceMemberData allyMember in members)
			{
				if (allyMember.IsOnline && !indexedAllies.Contains(allyMember.AccountId))
				{
					CreateAllyNode(allyMember);
					indexedAllies.Add(allyMember.AccountId);
				}
			}

			foreach (AllianceMemberData allyMember in members)
			{
				if (!allyMember.IsOnline && !indexedAllies.Contains(allyMember.AccountId))
				{
					CreateAllyNode(allyMember);
					indexedAllies.Add(allyMember.AccountId);
				}
			}
		}

		int pendingCounter = 0;
		if (Account.Alliance.PendingMembers != null)
		{
			foreach (AlliancePendingMemberData pendingMember in Account.Alliance.PendingMembers.Values)
			{
				CreatePendingAllyNode(pendingMember);
				pendingCounter++;
				if (pendingCounter >= 5) //Only show 5 pending alliance members
				{
					break;
				}
			}
		}
		IndexEmpty.SetText(" ");
	}

	/// <summary>
	/// Builds the private index: gift chests first, then one entry per conversation partner, newest
	/// conversation first. The conversation selected for display also has its log built and its
	/// last-read timestamp advanced.
	/// </summary>
	private void RebuildPrivateChatIndex()
	{
		IndexTitle.SetText(363);
		DestroyImmediateChildren(IndexGrid);

		if (Account.GiftChests != null && Account.GiftChests.Count > 0)
		{
			foreach (DailyGiftItem chest in Account.GiftChests.Values)
			{
				CreateGiftNode(chest.DailyGiftID, true);
			}
		}

		bool selectionSet = false;
		List<GameMessage> chatList = new List<GameMessage>();
		List<int> privateChatIndex = new List<int>();

		if (Account.ChatInbox != null && Account.ChatInbox.Count >= 0)
		{
			// The same sender filter that RebuildTabs uses for the private counter.
			chatList = Account.ChatInbox.Values.Where(m =>
			{
				return m.SourceId == Account.AccountID ||
					Account.FriendList.ContainsKey(m.SourceId) &&
					(Account.FriendList[m.SourceId].FriendshipType == FriendshipTypes.Friend ||
					Account.FriendList[m.SourceId].FriendshipType == FriendshipTypes.System);
			}).ToList();

			chatList.Sort((x, y) => y.Timestamp.CompareTo(x.Timestamp));

			foreach (GameMessage message in chatList)
			{
				int messageSourceId = message.SourceId;
				string messageSourceName = message.SourceName;
				int messageSourceNameLanguageId = message.SourceNameLanguageId;

				// For the player's own messages the partner is the destination, and the partner's
				// name comes from the friend list. With a non-empty friend list, a partner missing
				// from it is skipped.
				if (message.SourceId == Account.AccountID)
				{
					messageSourceId = message.DestinationId;
					if (Account.FriendList != null && Account.FriendList.Count > 0)
					{
						bool found = false;
						foreach (Friendship friend in Account.FriendList.Values)
						{
							if (friend.AccountID == message.DestinationId)
							{
								found = true;
								messageSourceName = friend.DisplayName;
								messageSourceNameLanguageId = friend.DisplayNameLanguageId;
								break;
							}
						}

						if (!found)
							continue;
					}
				}

				if (messageSourceId == Account.AccountID) continue;
				// privateChatIndex keeps one entry per partner. Because the list is newest first,
				// the first message seen from a partner is the most recent one.
				if (privateChatIndex.Contains(messageSourceId)) continue;

				DateTime cacheLastMessage = DateTime.MinValue;

				if (Account.HasProfileItem(string.Format("lpm{0}", messageSourceId)))
					cacheLastMessage = DateTime.ParseExact(
						Account.GetProfileItem(string.Format("lpm{0}", messageSourceId)), "O",
						CultureInfo.InvariantCulture,
						DateTimeStyles.RoundtripKind);

				DateTime lastMessage = cacheLastMessage;
				int notifications = 0;

				// Counts the partner's messages in either direction that are newer than the
				// last-read timestamp, and tracks the newest such timestamp. For example, a last
				// read of 10:00 with messages at 10:05 and 10:07 gives 2 notifications and a
				// lastMessage of 10:07. With nothing newer, lastMessage stays at the stored time.
				foreach (GameMessage m in chatList)
				{
					if (m.SourceId == messageSourceId || m.DestinationId == messageSourceId)
					{
						if (m.Timestamp > cacheLastMessage)
						{
							notifications++;

							if (m.Timestamp > lastMessage)
								lastMessage = m.Timestamp;
						}
					}
				}

				bool highlight = false;
				// A conversation opens when "lpmo" holds its partner id or is 0.
				// RebuildPrivateChatLog writes the partner id into "lpmo", so later partners stop
				// matching. For example, with "lpmo" at 0 and partners 42 then 17, only 42 is
				// opened and highlighted. Its stored timestamp is then set to lastMessage in "O"
				// format, marking it read.
				if (!selectionSet)
				{
					if (PlayerPrefs.GetInt("lpmo") == messageSourceId || PlayerPrefs.GetInt("lpmo") == 0)
					{
						highlight = true;
						RebuildPrivateChatLog(messageSourceId);
						Account.AddOrUpdateProfileItem(string.Format("lpm{0}", messageSourceId), lastMessage.ToString("O"));
					}
				}

				CreatePrivateChatNode(messageSourceId, messageSourceName, messageSourceNameLanguageId, string.Empty, notifications, highlight);
				privateChatIndex.Add(messageSourceId);
			}
		}

		// With no conversations and no gifts, the empty text appears and the log panel is cleared,
		// so no earlier conversation stays on screen.
		if (privateChatIndex.Count == 0 && Account.GiftChests.Count == 0)
		{
			IndexEmpty.SetText(364);
			ClearPanel();
		}
		else
		{
			IndexEmpty.SetText(" ");
		}

		// The input field is cleared on every private index rebuild, including a switch of
		// conversation.
		ChatInput.text = string.Empty;
	}

	private Transform CreateFriendNode(Friendship m)
	{
		// Both outgoing (Pending) and incoming (Requested) requests use the pending template.
		GameObject template = m.FriendshipType == FriendshipTypes.Pending ||
						   m.FriendshipType == FriendshipTypes.Requested ? PendingFriendTemplate : FriendTemplate;
		GameObject newIndexEntry = Instantiate(template);
		newIndexEntry.SetActive(true);

		Transform transform = newIndexEntry.transform;
		Transform indexTemplate = template.transform;
		transform.SetParent(indexTemplate.parent);
		transform.localPosition = indexTemplate.localPosition;
		transform.localScale = indexTemplate.localScale;

		ChatMenu_Friend script = transform.GetComponent<ChatMenu_Friend>();
		if (script != null)
		{
			script.Set(m);
		}

		return transform;
	}

	/// <summary>
	/// Clones the ally template and fills it through ChatMenu_Ally. Both the normal and the battle
	/// index use it.
	/// </summary>
	private Transform CreateAllyNode(AllianceMemberData data)
	{
		GameObject newIndexEntry = Instantiate(AllyTemplate);
		newIndexEntry.SetActive(true);

		Transform transform = newIndexEntry.transform;
		Transform indexTemplate = AllyTemplate.transform;
		transform.SetParent(indexTemplate.parent);
		transform.localPosition = indexTemplate.localPosition;
		transform.localScale = indexTemplate.localScale;

		ChatMenu_Ally script = newIndexEntry.GetComponent<ChatMenu_Ally>();
		if (script != null)
		{
			script.Set(data);
		}

		return transform;
	}

	private Transform CreateBattleAllyNode(RemoteAccountStatusModel data)
	{
		GameObject newIndexEntry = Instantiate(BattleAllyTemplate);
		newIndexEntry.SetActive(true);

		Transform transform = newIndexEntry.transform;
		Transform indexTemplate = BattleAllyTemplate.transform;
		transform.SetParent(indexTemplate.parent);
		transform.localPosition = indexTemplate.localPosition;
		transform.localScale = indexTemplate.localScale;

		ChatMenu_BattleAlly script = newIndexEntry.GetComponent<ChatMenu_BattleAlly>();
		if (script != null)
		{
			script.Set(data);
		}

		return transform;
	}

	private Transform CreatePendingAllyNode(AlliancePendingMemberData data)
	{
		GameObject newIndexEntry = Instantiate(PendingAllyTemplate);
		newIndexEntry.SetActive(true);

		Transform transform = newIndexEntry.transform;
		Transform indexTemplate = PendingAllyTemplate.transform;
		transform.SetParent(indexTemplate.parent);
		transform.localPosition = indexTemplate.localPosition;
		transform.localScale = indexTemplate.localScale;

		ChatMenu_PendingAlly script = newIndexEntry.GetComponent<ChatMenu_PendingAlly>();
		if (script != null)
		{
			script.Set(data);
		}

		return transform;
	}

	/// <summary>
	/// Clones a conversation row with sid "privatechat" and the partner's id, which
	/// OnPrivateChatTapped reads back with GetId. The name keeps only the text before the first
	/// '#', so "abc#12" shows as "abc". An empty info or a zero counter is shown as a single space.
	/// </summary>
	private Transform CreatePrivateChatNode(int sourceId, string sourceName, int sourceNameLanguageId, string info, int newMessages, bool highlight = false)
	{
		GameObject newIndexEntry = Instantiate(PrivateChatTemplate);
		newIndexEntry.SetActive(true);

		Transform transform = newIndexEntry.transform;
		Transform indexTemplate = PrivateChatTemplate.transform;
		transform.SetParent(indexTemplate.parent);
		transform.localPosition = indexTemplate.localPosition;
		transform.localScale = indexTemplate.localScale;

		newIndexEntry.SetSid("privatechat");
		newIndexEntry.SetId(sourceId);

		ChatMenu_PrivateChat script = transform.GetComponentInChildren<ChatMenu_PrivateChat>();
		if (script != null)
		{
			script.Name.SetText(sourceName.Split('#')[0], sourceNameLanguageId);
			script.Info.SetText(info.Length == 0 ? " " : info);
			script.Counter.SetText(newMessages > 0 ? newMessages.ToString() : " ");
			script.Highlight.enabled = highlight;
		}

		return transform;
	}

	/// <summary>
	/// Clones a gift row with sid "gift" and fills it from the chest whose DailyGiftID matches. The
	/// sender name is cut at the first '#', as in conversation rows. If no chest matches, the row
	/// keeps the template's contents.
	/// </summary>
	private Transform CreateGiftNode(long giftId, bool highlight = false)
	{
		GameObject newIndexEntry = Instantiate(GiftTemplate);
		newIndexEntry.SetActive(true);

		Transform transform = newIndexEntry.transform;
		Transform indexTemplate = GiftTemplate.transform;
		transform.SetParent(indexTemplate.parent);
		transform.localPosition = indexTemplate.localPosition;
		transform.localScale = indexTemplate.localScale;

		newIndexEntry.SetSid("gift");

		ChatMenu_GiftNode script = transform.GetComponentInChildren<ChatMenu_GiftNode>();

		foreach (DailyGiftItem chest in Account.GiftChests.Values)
		{
			if (chest.DailyGiftID == giftId)
			{
				if (script != null)
				{
					script.GiftId = giftId;
					script.Name.SetText(chest.SenderName.Split('#')[0], chest.SenderNameLanguageId);
					script.Highlight.enabled = highlight;
				}
			}
		}

		return transform;
	}

	/// <summary>
	/// Ignored accounts use their own template but the same ChatMenu_Friend component as friend
	/// rows.
	/// </summary>
	private Transform CreateIgnoredNode(Friendship m)
	{
		var template = IgnoredTemplate;
		GameObject newIndexEntry = Instantiate(template);
		newIndexEntry.SetActive(true);

		Transform transform = newIndexEntry.transform;
		Transform indexTemplate = template.transform;
		transform.SetParent(indexTemplate.parent);
		transform.localPosition = indexTemplate.localPosition;
		transform.localScale = indexTemplate.localScale;

		ChatMenu_Friend script = transform.GetComponent<ChatMenu_Friend>();
		if (script != null)
		{
			script.Set(m);
		}

		return transform;
	}

	/// <summary>
	/// Rebuilds the global log from scratch. It adds system messages in the current language
	/// (oldest first), then sales, then up to 50 chat entries newest first. Each system or sale
	/// node advances logInsertionPoint, so later live inserts land below them.
	/// </summary>
	private void RebuildChatLog()
	{
		ClearPanel();

		List<SystemMessage> systemMessages = Account.SystemMailbox.ToList();
		systemMessages.Sort((x, y) => x.Timestamp.CompareTo(y.Timestamp));

		foreach (SystemMessage systemMessage in systemMessages)
		{
			if (systemMessage.LanguageId != Localization.CurrentLanguage)
				continue;

			logInsertionPoint++;
			CreateSystemMessageNode(systemMessage);
		}

		//Sale Event
		List<Sale> sales = new List<Sale>(GameMetadata.Sales);
		sales.Sort((x, y) => x.EndDate.CompareTo(y.EndDate));

		foreach (Sale sale in sales)
		{
			// A sale is shown when it starts within the next three days or has already started,
			// and has not yet ended. Shown sales are ordered by end date, soonest first.
			if (sale.StartDate < ServerTime.Now.AddDays(3) && sale.EndDate > ServerTime.Now)
			{
				logInsertionPoint++;
				CreateSaleMessageNode(sale);
			}
		}

		List<ChatMessage> chatList = new List<ChatMessage>();
		if (Account.ChatLog != null && Account.ChatLog.Count >= 0)
		{
			// Drops messages from accounts the player ignores; senders absent from the friend list
			// are kept.
			chatList =
				Account.ChatLog.Values.Where(m => !Account.FriendList.ContainsKey(m.SourceId) || (Account.FriendList[m.SourceId].FriendshipType != FriendshipTypes.Ignoring)).ToList();
			chatList.Sort((x, y) => y.Timestamp.CompareTo(x.Timestamp));

		}

		foreach (ChatMessage m in chatList)
		{
			// Message types not listed here produce no node and are not recorded. Player messages
			// from ignored accounts are skipped here as well, and the loop stops once 50 messages
			// are recorded.
			switch (m.MessageType)
			{
				default:
					break;
				case ChatMessageTypes.Itemlink:
					cachedChatLog.Add(m.MessageId);
					CreateItemLinkMessageNode(m);
					break;
				case ChatMessageTypes.Characterlink:
					cachedChatLog.Add(m.MessageId);
					CreateCharacterLinkMessageNode(m);
					break;
				case ChatMessageTypes.System:
					cachedChatLog.Add(m.MessageId);
					CreateAccountEventMessageNode(m);
					break;
				case ChatMessageTypes.Player:
					if (Account.FriendList.ContainsKey(m.SourceId) && Account.FriendList[m.SourceId].FriendshipType == FriendshipTypes.Ignoring)
						continue;

					cachedChatLog.Add(m.MessageId);
					CreateChatMessageNode(m);
					break;
			}

			if (cachedChatLog.Count >= 50)
				break;
		}

		StartCoroutine(UpdateLogDragPanelPosition());
	}

	/// <summary>
	/// Rebuilds the alliance log. An announcement node comes first when the alliance has
	/// announcement text, then up to 50 messages newest first, skipping Unknown types. The sort
	/// reorders the alliance's own ChatLog list in place.
	/// </summary>
	private void RebuildAllianceChatLog()
	{
		ClearPanel();

		if (Account.Alliance == null) return;

		if (Account.Alliance.AnnouncementMessage != null && Account.Alliance.AnnouncementMessage.Length > 0)
		{
			logInsertionPoint++;
			// The announcement is wrapped in a new GameMessage so the system message row can show
			// it together with its language id.
			GameMessage message = new GameMessage();
			message.Message = Account.Alliance.AnnouncementMessage;
			message.MessageLanguageId = Account.Alliance.AnnouncementMessageLanguageId;
			CreateAllianceAnnouncementNode(message);
		}
		
		Account.Alliance.ChatLog.Sort((x, y) => y.Timestamp.CompareTo(x.Timestamp));

		foreach (ChatMessage m in Account.Alliance.ChatLog)
		{
			if (m.MessageType == ChatMessageTypes.Unknown) continue;

			cachedChatLog.Add(m.MessageId);
			CreateAllianceMessageNode(m);

			if (cachedChatLog.Count >= 50)
				break;
		}

		StartCoroutine(UpdateLogDragPanelPosition());
	}

	/// <summary>
	/// Shows one conversation and stores its partner id under "lpmo", which SubmitChatMessage uses
	/// as the recipient. It keeps messages where the partner is the source or the destination,
	/// excluding ignored senders, newest first.
	/// </summary>
	private void RebuildPrivateChatLog(int sourceId)
	{
		ClearPanel();

		PlayerPrefs.SetInt("lpmo", sourceId);

		List<GameMessage> chatList = new List<GameMessage>();
		if (Account.ChatInbox != null && Account.ChatInbox.Count >= 0)
		{
			chatList = Account.ChatInbox.Values.Where((m =>
			{
				return (sourceId == m.SourceId || sourceId == m.DestinationId) && (!Account.FriendList.ContainsKey(m.SourceId) || Account.FriendList[m.SourceId].FriendshipType != FriendshipTypes.Ignoring);
			})).ToList();

			chatList.Sort((x, y) => y.Timestamp.CompareTo(x.Timestamp));
		}

		foreach (GameMessage m in chatList)
		{
			cachedPrivateMessages.Add(m.MessageId);
			CreatePrivateMessageNode(m);

			if (cachedChatLog.Count >= 50)
				break;
		}

		StartCoroutine(UpdateLogDragPanelPosition());
	}

	#region Insert Methods

	/// <summary>
	/// Adds one live message to the global log at logInsertionPoint, then trims the log. It applies
	/// the same duplicate, type and ignore checks as RebuildChatLog.
	/// </summary>
	private void InsertChatMessage(ChatMessage message)
	{
		if (message == null) return;
		if (cachedChatLog.Contains(message.MessageId)) return;

		switch (message.MessageType)
		{
			case ChatMessageTypes.Unknown:
				return;
			case ChatMessageTypes.Itemlink:
				cachedChatLog.Add(message.MessageId);
				CreateItemLinkMessageNode(message, logInsertionPoint);
				break;
			case ChatMessageTypes.Characterlink:
				cachedChatLog.Add(message.MessageId);
				CreateCharacterLinkMessageNode(message, logInsertionPoint);
				break;
			case ChatMessageTypes.System:
				cachedChatLog.Add(message.MessageId);
				CreateAccountEventMessageNode(message, logInsertionPoint);
				break;
			case ChatMessageTypes.Player:
				if (Account.FriendList.ContainsKey(message.SourceId) && Account.FriendList[message.SourceId].FriendshipType == FriendshipTypes.Ignoring)
					return;

				cachedChatLog.Add(message.MessageId);
				CreateChatMessageNode(message, logInsertionPoint);
				break;
		}

		ReduceChildren(ChatGrid);
	}

	/// <summary>
	/// The alliance counterpart: duplicate and Unknown messages are dropped, and any other message
	/// is inserted at logInsertionPoint.
	/// </summary>
	private void InsertAllianceMessage(ChatMessage message)
	{
		if (message == null) return;
		if (cachedChatLog.Contains(message.MessageId)) return;

		if (message.MessageType == ChatMessageTypes.Unknown) return;

		cachedChatLog.Add(message.MessageId);
		CreateAllianceMessageNode(message, logInsertionPoint);

		ReduceChildren(ChatGrid);
	}

	/// <summary>
	/// Inserts a live private message at logInsertionPoint, unless its id is among those loaded by
	/// RebuildPrivateChatLog.
	/// </summary>
	private void InsertGameMessage(GameMessage message)
	{
		if (cachedPrivateMessages.Contains(message.MessageId)) return;

		CreatePrivateMessageNode(message, logInsertionPoint);

		ReduceChildren(ChatGrid);
	}

	/// <summary>
	/// Destroys children from the end of the list until 50 remain; in the newest-first logs, the
	/// end holds the oldest rows. For example, 53 children lose the last three. RemoveAt keeps the
	/// local count in step even when a slot is already null.
	/// </summary>
	private void ReduceChildren(GameObject obj, int limit = 50)
	{
		List<Transform> children = obj.GetImmediateChildren();
		while (children.Count > 50)
		{
			if (children[children.Count - 1] != null)
				Destroy(children[children.Count - 1].gameObject);
			children.RemoveAt(children.Count - 1);
		}
	}

	#endregion

	/// <summary>
	/// Clones the plain chat row. An index of 0 or more places it at that sibling position, while
	/// the default -1 appends it at the end. The other message builders follow the same pattern
	/// with their own template and component.
	/// </summary>
	private Transform CreateChatMessageNode(ChatMessage message, int index = -1)
	{
		GameObject newMessageEntry = Instantiate(ChatMessageTemplate);
		newMessageEntry.SetActive(true);

		Transform transform = newMessageEntry.transform;
		Transform messageTemplate = ChatMessageTemplate.transform;
		transform.SetParent(messageTemplate.parent);
		transform.localPosition = messageTemplate.localPosition;
		transform.localScale = messageTemplate.localScale;

		if (index >= 0)
			transform.SetSiblingIndex(index);

		ChatMenu_ChatMessage script = transform.GetComponentInChildren<ChatMenu_ChatMessage>();
		if (script != null)
		{
			script.Set(message);
		}

		return transform;
	}

	private Transform CreateAllianceMessageNode(ChatMessage message, int index = -1)
	{
		GameObject newMessageEntry = Instantiate(AllianceMessageTemplate);
		newMessageEntry.SetActive(true);

		Transform transform = newMessageEntry.transform;
		Transform messageTemplate = AllianceMessageTemplate.transform;
		transform.SetParent(messageTemplate.parent);
		transform.localPosition = messageTemplate.localPosition;
		transform.localScale = messageTemplate.localScale;

		if (index >= 0)
			transform.SetSiblingIndex(index);

		ChatMenu_AllianceMessage script = transform.GetComponentInChildren<ChatMenu_AllianceMessage>();
		if (script != null)
		{
			script.Set(message);
		}

		return transform;
	}

	private Transform CreatePrivateMessageNode(GameMessage message, int index = -1)
	{
		GameObject newMessageEntry = Instantiate(GameMessageTemplate);
		newMessageEntry.SetActive(true);

		Transform transform = newMessageEntry.transform;
		Transform messageTemplate = GameMessageTemplate.transform;
		transform.SetParent(messageTemplate.parent);
		transform.localPosition = messageTemplate.localPosition;
		transform.localScale = messageTemplate.localScale;

		if (index >= 0)
			transform.SetSiblingIndex(index);

		ChatMenu_PrivateMessage script = transform.GetComponentInChildren<ChatMenu_PrivateMessage>();
		if (script != null)
		{
			script.Set(message);
		}

		return transform;
	}

	/// <summary>
	/// Announcements reuse the system message template and component.
	/// </summary>
	private Transform CreateAllianceAnnouncementNode(GameMessage message, int index = -1)
	{
		GameObject newMessageEntry = Instantiate(SystemMessageTemplate);
		newMessageEntry.SetActive(true);

		Transform transform = newMessageEntry.transform;
		Transform messageTemplate = SystemMessageTemplate.transform;
		transform.SetParent(messageTemplate.parent);
		transform.localPosition = messageTemplate.localPosition;
		transform.localScale = messageTemplate.localScale;

		if (index >= 0)
			transform.SetSiblingIndex(index);

		ChatMenu_SystemMessage script = transform.GetComponentInChildren<ChatMenu_SystemMessage>();
		if (script != null)
		{
			script.Set(message);
		}

		return transform;
	}

	private Transform CreateSystemMessageNode(SystemMessage message, int index = -1)
	{
		GameObject newMessageEntry = Instantiate(SystemMessageTemplate);
		newMessageEntry.SetActive(true);

		Transform transform = newMessageEntry.transform;
		Transform messageTemplate = SystemMessageTemplate.transform;
		transform.SetParent(messageTemplate.parent);
		transform.localPosition = messageTemplate.localPosition;
		transform.localScale = messageTemplate.localScale;

		if (index >= 0)
			transform.SetSiblingIndex(index);

		ChatMenu_SystemMessage script = transform.GetComponentInChildren<ChatMenu_SystemMessage>();
		if (script != null)
		{
			script.Set(message);
		}

		return transform;
	}

	private Transform CreateSaleMessageNode(Sale sale, int index = -1)
	{
		GameObject newMessageEntry = Instantiate(SaleMessageTemplate);
		newMessageEntry.SetActive(true);

		Transform transform = newMessageEntry.transform;
		Transform messageTemplate = SaleMessageTemplate.transform;
		transform.SetParent(messageTemplate.parent);
		transform.localPosition = messageTemplate.localPosition;
		transform.localScale = messageTemplate.localScale;

		if (index >= 0)
			transform.SetSiblingIndex(index);

		ChatMenu_SaleMessage script = transform.GetComponentInChildren<ChatMenu_SaleMessage>();
		if (script != null)
		{
			script.Set(sale);
		}

		return transform;
	}

	private Transform CreateItemLinkMessageNode(ChatMessage message, int index = -1)
	{
		GameObject newMessageEntry = Instantiate(ItemLinkMessageTemplate);
		newMessageEntry.SetActive(true);

		Transform transform = newMessageEntry.transform;
		Transform messageTemplate = ItemLinkMessageTemplate.transform;
		transform.SetParent(messageTemplate.parent);
		transform.localPosition = messageTemplate.localPosition;
		transform.localScale = messageTemplate.localScale;

		if (index >= 0)
			transform.SetSiblingIndex(index);

		ChatMenu_ItemLinkMessage script = transform.GetComponentInChildren<ChatMenu_ItemLinkMessage>();
		if (script != null)
		{
			script.Set(message);
		}

		return transform;
	}

	private Transform CreateCharacterLinkMessageNode(ChatMessage message, int index = -1)
	{
		GameObject newMessageEntry = Instantiate(CharacterLinkMessageTemplate);
		newMessageEntry.SetActive(true);

		Transform transform = newMessageEntry.transform;
		Transform messageTemplate = CharacterLinkMessageTemplate.transform;
		transform.SetParent(messageTemplate.parent);
		transform.localPosition = messageTemplate.localPosition;
		transform.localScale = messageTemplate.localScale;

		if (index >= 0)
			transform.SetSiblingIndex(index);

		ChatMenu_CharacterLinkMessage script = transform.GetComponentInChildren<ChatMenu_CharacterLinkMessage>();
		if (script != null)
		{
			script.Set(message);
		}

		return transform;
	}

	private Transform CreateAccountEventMessageNode(ChatMessage message, int index = -1)
	{
		GameObject newMessageEntry = Instantiate(AccountEventMessageTemplate);
		newMessageEntry.SetActive(true);

		Transform transform = newMessageEntry.transform;
		Transform messageTemplate = AccountEventMessageTemplate.transform;
		transform.SetParent(messageTemplate.parent);
		transform.localPosition = messageTemplate.localPosition;
		transform.localScale = messageTemplate.localScale;

		if (index >= 0)
			transform.SetSiblingIndex(index);

		ChatMenu_AccountEventMessage script = transform.GetComponentInChildren<ChatMenu_AccountEventMessage>();
		if (script != null)
		{
			script.Set(message);
		}

		return transform;
	}

	/// <summary>
	/// Empties the log panel and resets the dedupe list and insertion point, so every rebuild
	/// starts from index 8 with no recorded ids.
	/// </summary>
	private void ClearPanel()
	{
		cachedChatLog = new List<long>();
		logInsertionPoint = 8;
		DestroyImmediateChildren(ChatGrid);
	}

	#region Ad Banner Methods
	/// <summary>
	/// Polls for a banner every ten seconds, starting immediately. The loop ends only when the
	/// component is destroyed or its coroutines are stopped.
	/// </summary>
	private IEnumerator UpdateAdBannerRoutine()
	{
		while (true)
		{
			UpdateAdBanner();
			yield return new WaitForSeconds(10);
		}
	}

	/// <summary>
	/// A null result keeps the current banner image and its data.
	/// </summary>
	private void UpdateAdBanner()
	{
		var adData = AdManager.RequestAdBanner();
		if (adData == null) return;

		AdBannerData = adData;
		AdBanner.texture = AdBannerData.Image;
	}
	#endregion

	#region Event-Based Methods

	/// <summary>
	/// Global log events are ignored unless the global tab is open; that tab rebuilds from Account
	/// data whenever it is opened.
	/// </summary>
	private void ChatLogReceived()
	{
		if (currentActiveTab != "c") return;
		RebuildChatLog();
	}

	private void ChatMessageReceived(ChatMessage message)
	{
		if (currentActiveTab != "c") return;
		InsertChatMessage(message);
	}

	private void ChatInboxReceived()
	{
		RebuildTabs();
	}

	/// <summary>
	/// When the open tab string is "p" followed by the sender's or receiver's id, the message is
	/// inserted live. Otherwise the tabs are rebuilt so the private unread counter updates.
	/// </summary>
	private void PrivateMessageReceived(GameMessage message)
	{
		Debug.Log("Private Message received");
		if (currentActiveTab == string.Format("p{0}", message.SourceId) || currentActiveTab == string.Format("p{0}", message.DestinationId))
		{
			InsertGameMessage(message);
			return;
		}

		RebuildTabs();
	}

	private void PendingGiftChestsReceived()
	{
		if (Account.GiftChests == null || Account.GiftChests.Count == 0)
			return;
	}

	private void PendingGiftChestReceived(DailyGiftItem chest)
	{
		PendingGiftChestsReceived();
	}

	private void FriendsListModified()
	{
		RebuildTabs();
	}

	/// <summary>
	/// Alliance events change the view only while the alliance tab is open. Each member change
	/// rebuilds the index, which during a raid is updated in place.
	/// </summary>
	private void OnAllianceChatLogModified(ChatMessage message)
	{
		if (currentActiveTab != "a") return;
		InsertAllianceMessage(message);
	}

	private void OnAllianceMemberLoggedIn(AllianceMemberData data)
	{
		if (currentActiveTab != "a") return;
		RebuildAllianceIndex();
	}

	private void OnAllianceMemberLoggedOff(AllianceMemberData data)
	{
		if (currentActiveTab != "a") return;
		RebuildAllianceIndex();
	}

	private void OnAllianceMemberAdded(AllianceMemberData data)
	{
		if (currentActiveTab != "a") return;
		RebuildAllianceIndex();
	}

	private void OnAllianceMembershipRequested(AlliancePendingMemberData data)
	{
		if (currentActiveTab != "a") return;
		RebuildAllianceIndex();
	}

	private void OnAllianceMembershipRequestAccepted(AllianceMembershipAcceptanceModel data)
	{
		if (currentActiveTab != "a") return;
		RebuildAllianceIndex();
	}

	private void OnAllianceMembershipRequestRejected(int accountId)
	{
		if (currentActiveTab != "a") return;
		RebuildAllianceIndex();
	}

	private void OnAllianceMemberLeftAlliance(int accountId)
	{
		if (currentActiveTab != "a") return;
		RebuildAllianceIndex();
	}

	private void OnAllianceMemberPromoted(int accountId)
	{
		if (currentActiveTab != "a") return;
		RebuildAllianceIndex();
	}

	private void OnAllianceMemberDemoted(int accountId)
	{
		if (currentActiveTab != "a") return;
		RebuildAllianceIndex();
	}

	/// <summary>
	/// Battle status changes refresh the alliance index so the battle-ally nodes match the current
	/// participants.
	/// </summary>
	private void OnRemoteAccountDataUpdated(RemoteAccountStatusModel data)
	{
		if (currentActiveTab != "a") return;
		RebuildAllianceIndex();
	}

	#endregion

	#region Helper-Based Methods
	/// <summary>
	/// Sends the input text on the current tab's channel: global chat, alliance chat after
	/// DisplayUtils.CensorMessage, or a private message to the partner stored under "lpmo". Empty
	/// input returns before the click sound plays, and a sent message clears the field.
	/// </summary>
	private void SubmitChatMessage()
	{
		var messageText = ChatInput.text;
		if (messageText.Length == 0) return;

		SoundManager.ExecuteSoundEvent("ModalMenuClick");

		if (currentActiveTab.Length <= 0) return;

		switch (currentActiveTab[0])
		{
			case 'c':
				Account.SubmitChatMessage(messageText);
				break;
			case 'a':
				GameOperations.SubmitAllianceChatMessage(DisplayUtils.CensorMessage(messageText));
				break;
			case 'p':
				Account.SendPrivateMessage(PlayerPrefs.GetInt("lpmo"), messageText);
				break;
		}

		ChatInput.text = string.Empty;
	}

	/// <summary>
	/// Maps a tapped tab's sid to a tab string; the private tab becomes "p" followed by the node's
	/// id. Any other sid leaves the tab unchanged, so RebuildTabs then only refreshes the content
	/// panels.
	/// </summary>
	public void OnTabTapped(GameObject obj)
	{
		switch (obj.GetSid())
		{
			case "chattab":
				currentActiveTab = "c";
				break;
			case "alliancetab":
				currentActiveTab = "a";
				break;
			case "privatetab":
				currentActiveTab = string.Format("p{0}", obj.GetId());
				break;
		}

		SoundManager.ExecuteSoundEvent("ModalMenuClick");
		RebuildTabs();
	}

	/// <summary>
	/// Stores the tapped partner id under "lpmo" and rebuilds the private index. The index's
	/// selection check then opens that conversation and marks it read.
	/// </summary>
	public void OnPrivateChatTapped(GameObject obj)
	{
		SoundManager.ExecuteSoundEvent("ModalMenuClick");
		PlayerPrefs.SetInt("lpmo", obj.GetId());
		RebuildPrivateChatIndex();
	}

	/// <summary>
	/// Rebuilds the tabs so the private counter and index reflect the gift chests that remain.
	/// </summary>
	public void OnGiftCollected()
	{
		RebuildTabs();
	}

	public void OnSubmitTapped()
	{
		SubmitChatMessage();
		SoundManager.ExecuteSoundEvent("ModalMenuClick");
	}

	/// <summary>
	/// Opens the friend-code entry modal, with OnFriendRequestSent as its callback to show a push
	/// alert.
	/// </summary>
	public void OnAddFriendTapped()
	{
		SoundManager.ExecuteSoundEvent("ModalMenuClick");
		ModalEnterFriendCode.Show(OnFriendRequestSent);
	}

	private void OnFriendRequestSent()
	{
		ModalPushAlert.ShowAlert(Localization.GetString(2727), string.Empty);
	}

	/// <summary>
	/// Opens a fixed external page in the browser.
	/// </summary>
	public void OnForumsTapped()
	{
		DisplayUtils.OpenURL("http://www.studio-portal.example/mightandmayhem/redirect/forum.php");
		SoundManager.ExecuteSoundEvent("ModalMenuClick");
	}

	/// <summary>
	/// A tap does nothing when there is no banner data. A banner without a link opens the
	/// refer-a-friend modal when its filename contains "refer"; otherwise it opens a fixed page
	/// with the current language and account id as query parameters. A banner with a link opens
	/// that link, and one specific banner filename first requests the gem reward if the account has
	/// not yet received it.
	/// </summary>
	public void OnAdTapped()
	{
		if (AdBannerData == null) return;

		if (AdBannerData.LinkURL == null || AdBannerData.LinkURL.Length == 0)
		{
			if (AdBannerData.Filename.Contains("refer"))
			{
				ModalReferAFriend.Show();
				return;
			}

			DisplayUtils.OpenURL(string.Format("http://www.studio-portal.example/mightandmayhem/redirect/bugreport.php?lang={0}&user={1}", Localization.CurrentLanguage, Account.AccountID));
			return;
		}

		if (AdBannerData.Filename == "ad_facebook.png")
		{
			if(!Account.account.ReceivedFacebookGems)
				GameOperations.RedeemFacebookGems();
		}
			// The link opens for every banner that has one, not only the specific banner checked
			// above.
			DisplayUtils.OpenURL(AdBannerData.LinkURL);
	}

	/// <summary>
	/// Closes the menu and plays the toggle sound.
	/// </summary>
	public void OnCloseTapped()
	{
		Close();
		SoundManager.ExecuteSoundEvent("OnMenuToggled");
	}
	#endregion
}
