/*
 * Loads a signed-in player's account into the static client state and serves the arena,
 * leaderboard and battle boost features that read from it. LoadAccountData replaces any loaded
 * account, fills missing dates and lists with defaults, hands the server clock offset to
 * ServerTime, and schedules alerts before raising AccountDataChanged. Leaderboard getters return
 * cached lists held on the singleton. When a list is empty they ask GameOperations for data, and
 * OnLeaderboardDataReceived fills the cache and raises OnLeaderboardUpdated. Init_PvP and
 * Reset_PvP attach and detach those server handlers as a pair. Battle boost purchases pass through
 * a confirmation dialog and keep the pending request in static fields until it is answered.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorlaNex.AppUtilities;
using TorlaNex.MightAndMayhem.Client;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.Social.Models;
using UnityEngine;
using UnityEngine.Advertisements;
using CharacterData = TorlaNex.MightAndMayhem.Client.Data.CharacterData;
using Random = UnityEngine.Random;
using ServerTime = TorlaNex.MightAndMayhem.Client.Data.ServerTime;
using ChatMessage = TorlaNex.MightAndMayhem.Client.Data.ChatMessage;
using DataUtils = TorlaNex.MightAndMayhem.Client.Data.DataUtils;
using AccountData = TorlaNex.MightAndMayhem.Client.Data.AccountData;
using Friendship = TorlaNex.MightAndMayhem.Client.Data.Friendship;

public partial class Account
{
	public static void LoadAccountData(FullAccountData acctData)
	{
		// With no payload the call is logged and ignored, so any account already loaded stays in
		// place.
		if(acctData == null || acctData.account == null)
		{
			SystemLogger.LogError("LoadAccountData called with no data to load", "ACCOUNT");
			return;
		}

		// A second load clears the previous account first, so the new data does not mix with the
		// old.
		if(account != null)
			Reset();

		if(!PlayerPrefs.HasKey("tip"))
			PlayerPrefs.SetInt("tip", 0);

		account = acctData.account;
		account.ProfileData = acctData.profile;
		account.AccountStats = acctData.stats != null ? acctData.stats : new Dictionary<AccountStatistics, int>();

		// The singleton is created only after the static account fields are assigned.
		_singleton = new Account();

		Analytics.StartSession();

		if(account.CurrentServerTime == DateTime.MinValue)
		{
			Debug.Log("Setting _acctData.CurrentServerTime to DateTime.UtcNow");
			account.CurrentServerTime = DateTime.UtcNow;
		}

		// The offset is the local clock minus the server stamp, in ticks. For example, a local
		// time of 10:00:05 against a stamp of 10:00:00 gives 5 s, which is 50,000,000 ticks. A
		// stamp stuck at either DateTime extreme gives an offset of 0.
		DateTime ctsp = account.CurrentServerTime;

		if(ctsp == DateTime.MaxValue)
		{
			Debug.LogError("Server Error: TimeStamp not set properly. Currently DateTime.MaxValue.");
			ServerTimeOffset = 0;
		}
		else if(ctsp == DateTime.MinValue)
		{
			Debug.LogError("Server Error: TimeStamp not set properly. Currently DateTime.MinValue.");
			ServerTimeOffset = 0;
		}
		else ServerTimeOffset = (ServerTime.Now - ctsp).Ticks;

		// The offset is handed over before the training alerts and date defaults below, since all
		// of them read ServerTime.Now.
		ServerTime.SetServerTimeOffset(ServerTimeOffset);

		// A character whose CompletionTime is neither sentinel is still training. An alert is
		// registered only if more than one second remains: 30 s left registers an alert keyed by
		// CharacterGuid, while 0.5 s left does not.
		foreach(var character in account.CHaracters)
		{
			if(character.CompletionTime != DateTime.MinValue && character.CompletionTime != DataUtils.MaxValue)
			{
				TimeSpan timeUntilCompletion = character.CompletionTime - ServerTime.Now;
				if(timeUntilCompletion.TotalSeconds > 1)
				{
					ins.TrainingLog.Add(character.CharacterGuid,
						AlertManager.RegisterEvent(character.CompletionTime,
							Localization.GetString(2382,
								character.GetName()), ins.TrainingCompleted, character.CharacterGuid));
				}
			}
		}

		if(account.ActiveLanguageId > 0 && account.ActiveLanguageId != Localization.CurrentLanguage)
			Localization.SetLanguage(account.ActiveLanguageId);

		// Dates the server left at MinValue count from now. The map chest is the exception and is
		// set four hours ahead.
		if(account.LastDailyQuest == DateTime.MinValue)
			account.LastDailyQuest = ServerTime.Now;

		if(account.LastDailyReward == DateTime.MinValue)
			account.LastDailyReward = ServerTime.Now;

		if(account.NextMapChest == DateTime.MinValue)
			account.NextMapChest = ServerTime.Now.AddHours(4);

		if(account.LastDailyGiftSent == DateTime.MinValue)
			account.LastDailyGiftSent = ServerTime.Now;

		if(account.ArenaTournamentRewardsClaimed == null)
			account.ArenaTournamentRewardsClaimed = new List<int>();

		if(account.DailyRewardOptions == null)
			account.DailyRewardOptions = new List<int>();

		// A last-ad time more than a day old is pulled forward to exactly one day ago. For
		// example, an ad watched five days ago is stored as now minus one day.
		if((ServerTime.Now - account.LastAdWatched).TotalDays > 1)
			account.LastAdWatched = ServerTime.Now.AddDays(-1);


		AlertManager.RegisterEvent(AccountData.ArenaTournamentSeasonEndDate.AddHours(6), Localization.GetString(5339), null);
		if (WorldEventsAccessible)
			AlertManager.RegisterEvent(GameMetadata.CurrentWorldEventEnd.AddHours(6), String.Format("{0} {1}", Localization.GetString(314), Localization.GetString(5340, Localization.GetString(NextWorldEvent.TitleId))), null);
		// The metadata sales are copied into a list and sorted by EndDate, oldest end first. An
		// alert is registered only for a sale starting within the next month on today's date or
		// later. A sale that started yesterday is skipped, one starting in 10 days is registered,
		// and one starting in 40 days is skipped.
		List<Sale> sales = GameMetadata.Sales.ToList();
		sales.Sort((x, y) => x.EndDate.CompareTo(y.EndDate));
		foreach(Sale s in sales)
		{
			if(s.StartDate < ServerTime.Now.AddMonths(1))
			{
				if(s.StartDate.Date >= ServerTime.Now.Date)
					AlertManager.RegisterEvent(s.StartDate, String.Format("{0}: {1}", Localization.GetString(s.TitleId), Localization.GetString(s.DescriptionId)), null);
			}
		}

		AlertManager.RegisterEvent(ServerTime.Now.AddDays(3), Localization.GetString(5421), null);
		AlertManager.RegisterEvent(ServerTime.Now.AddDays(7), Localization.GetString(5422), null);

		StartupScreen.TargetProgressValue = 0.5f;

		// Raised last, so listeners see the account with every default filled in.
		if(AccountDataChanged != null)
			AccountDataChanged();
	}

	public static event Action OnTrophiesModified;
	public static event Action<LeaderboardTypes> OnLeaderboardUpdated;
	public static event Action OnArenaTournamentSeasonEnded;

	/// <summary>
	/// True from player level 5 upward.
	/// </summary>
	public static bool ArenaAccessible
	{
		get { return account.PlayerLevel >= 5; }
	}

	public static int Trophies
	{
		get { return account.Trophies; }
		set
		{
			// Negative values are stored as 0, so -3 becomes 0. Every cached leaderboard is then
			// emptied, and the next getter call finds a count of 0 and requests fresh data.
			account.Trophies = Math.Max(0, value);
			if(ins.cachedLeaderboardData_Account_AllTime != null)
				ins.cachedLeaderboardData_Account_AllTime.Clear();
			if(ins.cachedLeaderboardData_Account_Now != null)
				ins.cachedLeaderboardData_Account_Now.Clear();
			if(ins.cachedLeaderboardData_Account_Recent != null)
				ins.cachedLeaderboardData_Account_Recent.Clear();

			if(ins.cachedLeaderboardData_Alliance_AllTime != null)
				ins.cachedLeaderboardData_Alliance_AllTime.Clear();
			if(ins.cachedLeaderboardData_Alliance_Now != null)
				ins.cachedLeaderboardData_Alliance_Now.Clear();
			if(ins.cachedLeaderboardData_Alliance_Recent != null)
				ins.cachedLeaderboardData_Alliance_Recent.Clear();
			// Unlike the lists above, the tournament dictionary is cleared without a null check.
			ins.cachedLeaderboardData_Tournament.Clear();

			if(OnTrophiesModified != null)
				OnTrophiesModified();
		}
	}

	/// <summary>
	/// Returns true only when the rank carries a reward, has not yet been claimed and the trophy
	/// requirement is met. The rank is recorded as claimed locally before the server request is
	/// sent, so a second call shows the "already claimed" alert. The claimed list always exists
	/// after LoadAccountData.
	/// </summary>
	public static bool ClaimArenaTournamentReward(int rank)
	{
		if(ArenaTournament.GetTrophyRankReward(rank) == ArenaTournamentRewardTypes.NONE)
			return false;

		if(!account.ArenaTournamentRewardsClaimed.Contains(rank))
		{
			if(Trophies < ArenaTournament.GetTrophyRankRequirement(rank))
			{
				ModalAlert.ShowAlert(Localization.GetString(2385, LogCharacters.Trophy), Localization.GetString(3273, LogCharacters.Trophy));
				return false;
			}
			account.ArenaTournamentRewardsClaimed.Add(rank);
			GameOperations.ClaimArenaTournamentReward(rank);
			return true;
		}

		ModalAlert.ShowAlert(Localization.GetString(3274), Localization.GetString(3275));
		return false;
	}

	public static bool ClaimArenaTournamentSeasonReward()
	{
		if(account.UnclaimedArenaSeasonRewards <= 0)
			return false;

		// UnclaimedArenaSeasonRewards serves as the rank key for both reward and requirement. A
		// requirement of 90 is shown to the player as 10.
		int reward = ArenaTournament.GetSeasonRankReward(account.UnclaimedArenaSeasonRewards);
		if(reward <= 0)
			return false;

		int rankPercentage = 100 - ArenaTournament.GetSeasonRankRequirement(account.UnclaimedArenaSeasonRewards);

		// Returning true means only that the alert was shown. The server claim and the reset
		// happen in OnRewardVisuallyClaimed when the alert invokes its callback.
		ModalAlert.ShowAlert(Localization.GetString(163), Localization.GetString(3277, rankPercentage, LogCharacters.Gem, reward), OnRewardVisuallyClaimed);
		return true;
	}

	private static void OnRewardVisuallyClaimed()
	{
		GameOperations.ClaimArenaTournamentSeasonReward();
		account.UnclaimedArenaSeasonRewards = 0;
	}

	/// <summary>
	/// The getters for the account and alliance lists share one pattern. Each creates an empty list
	/// on first use and requests data while the list is empty, so repeated calls before a reply
	/// send repeated requests. Each returns the cached list itself. A reply replaces the field with
	/// a new list, so a caller must fetch again after OnLeaderboardUpdated rather than keep the old
	/// reference.
	/// </summary>
	private static List<LeaderboardAccountDataModel> GetLeaderboardData_Account_AllTime()
	{
		if(ins.cachedLeaderboardData_Account_AllTime == null)
			ins.cachedLeaderboardData_Account_AllTime = new List<LeaderboardAccountDataModel>();

		if(ins.cachedLeaderboardData_Account_AllTime.Count == 0)
			GameOperations.RequestLeaderboardData(LeaderboardTypes.AccountPvpAllTime);
		return ins.cachedLeaderboardData_Account_AllTime;
	}

	private static List<LeaderboardAccountDataModel> GetLeaderboardData_Account_Friends()
	{
		// With no friend list the result is null, not a list holding only the player.
		if (FriendList == null || FriendList.Count == 0)
			return null;
		List<LeaderboardAccountDataModel> mockLeaderboardData = new List<LeaderboardAccountDataModel>();
		// Only Friend and Following entries are included, and the player is then appended. The
		// list is built fresh on every call and is never cached.
		foreach (var friend in FriendList.Values.Where(f => f.FriendshipType == FriendshipTypes.Friend || f.FriendshipType == FriendshipTypes.Following))
		{
				LeaderboardAccountDataModel tempAccountData = new LeaderboardAccountDataModel();
				tempAccountData.AccountID = friend.AccountID;
				tempAccountData.ActiveBattleFlag = friend.Stats.BattleFlagID;
				tempAccountData.DisplayName = friend.DisplayName;
				tempAccountData.DisplayNameLanguageId = friend.DisplayNameLanguageId;
				tempAccountData.Rank = 0;
				tempAccountData.Trophies = friend.Stats.Trophies;
				mockLeaderboardData.Add(tempAccountData);
		}
		
		LeaderboardAccountDataModel userAccountData = new LeaderboardAccountDataModel();
		userAccountData.AccountID = AccountID;
		userAccountData.ActiveBattleFlag = account.ActiveBattleFlagID;
		userAccountData.DisplayName = DisplayName;
		userAccountData.DisplayNameLanguageId = DisplayNameLanguageId;
		userAccountData.Rank = 0;
		userAccountData.Trophies = Trophies;
		mockLeaderboardData.Add(userAccountData);

		// Sorted by trophies in descending order, then ranked from 1. Friends with 120 and 300
		// trophies and a player with 200 give 300 rank 1, the player rank 2 and 120 rank 3.
		// List.Sort is not stable, so the order of equal counts is not fixed.
		mockLeaderboardData.Sort((x, y) => y.Trophies.CompareTo(x.Trophies));

		for (int i = 0; i < mockLeaderboardData.Count; i++)
		{
			mockLeaderboardData[i].Rank = i + 1;
		}

		return mockLeaderboardData;
	}
	
	private static List<LeaderboardAccountDataModel> GetLeaderboardData_Account_Now()
	{
		if(ins.cachedLeaderboardData_Account_Now == null)
			ins.cachedLeaderboardData_Account_Now = new List<LeaderboardAccountDataModel>();

		if(ins.cachedLeaderboardData_Account_Now.Count == 0)
			GameOperations.RequestLeaderboardData(LeaderboardTypes.AccountPvpNow);
		return ins.cachedLeaderboardData_Account_Now;
	}

	private static List<LeaderboardAccountDataModel> GetLeaderboardData_Account_Recent()
	{
		if(ins.cachedLeaderboardData_Account_Recent == null)
			ins.cachedLeaderboardData_Account_Recent = new List<LeaderboardAccountDataModel>();

		if(ins.cachedLeaderboardData_Account_Recent.Count == 0)
			GameOperations.RequestLeaderboardData(LeaderboardTypes.AccountPvpRecent);
		return ins.cachedLeaderboardData_Account_Recent;
	}

	private static List<AllianceListData> GetLeaderboardData_Alliance_AllTime()
	{
		if(ins.cachedLeaderboardData_Alliance_AllTime == null)
			ins.cachedLeaderboardData_Alliance_AllTime = new List<AllianceListData>();

		if(ins.cachedLeaderboardData_Alliance_AllTime.Count == 0)
			GameOperations.RequestLeaderboardData(LeaderboardTypes.AlliancePvpAllTime);
		return ins.cachedLeaderboardData_Alliance_AllTime;
	}

	private static List<AllianceListData> GetLeaderboardData_Alliance_Now()
	{
		if(ins.cachedLeaderboardData_Alliance_Now == null)
			ins.cachedLeaderboardData_Alliance_Now = new List<AllianceListData>();

		if(ins.cachedLeaderboardData_Alliance_Now.Count == 0)
			GameOperations.RequestLeaderboardData(LeaderboardTypes.AlliancePvpNow);
		return ins.cachedLeaderboardData_Alliance_Now;
	}

	private static List<AllianceListData> GetLeaderboardData_Alliance_Recent()
	{
		if(ins.cachedLeaderboardData_Alliance_Recent == null)
			ins.cachedLeaderboardData_Alliance_Recent = new List<AllianceListData>();

		if(ins.cachedLeaderboardData_Alliance_Recent.Count == 0)
			GameOperations.RequestLeaderboardData(LeaderboardTypes.AlliancePvpRecent);
		return ins.cachedLeaderboardData_Alliance_Recent;
	}

	/// <summary>
	/// The leaderboards menu's ranked and ladder boards share one cache by type. A missing entry
	/// requests it and reads as empty until the reply arrives.
	/// </summary>
	private static LeaderboardDataModel GetLeaderboardData_Tournament(LeaderboardTypes type)
	{
		LeaderboardDataModel data;
		if(ins.cachedLeaderboardData_Tournament.TryGetValue(type, out data))
			return data;

		// The empty model is not cached, so each call made before the reply sends another request.
		GameOperations.RequestLeaderboardData(type);
		return new LeaderboardDataModel();
	}

	/// <summary>
	/// Types not handled here return null, including every alliance type.
	/// </summary>
	public static List<LeaderboardAccountDataModel> GetAccountLeaderboardData(LeaderboardTypes type)
	{
		switch(type)
		{
			case LeaderboardTypes.AccountPvpAllTime:
				return GetLeaderboardData_Account_AllTime();

			case LeaderboardTypes.AccountFriends:
				return GetLeaderboardData_Account_Friends();

			case LeaderboardTypes.AccountPvpNow:
				return GetLeaderboardData_Account_Now();

			case LeaderboardTypes.AccountPvpRecent:
				return GetLeaderboardData_Account_Recent();

			case LeaderboardTypes.RankedRegional:
			case LeaderboardTypes.RankedAlliance:
				return GetLeaderboardData_Tournament(type).LeaderboardAccounts;
		}
		return null;
	}

	/// <summary>
	/// Account types return null here.
	/// </summary>
	public static List<AllianceListData> GetAllianceLeaderboardData(LeaderboardTypes type)
	{
		switch(type)
		{
			case LeaderboardTypes.AlliancePvpAllTime:
				return GetLeaderboardData_Alliance_AllTime();

			case LeaderboardTypes.AlliancePvpNow:
				return GetLeaderboardData_Alliance_Now();

			case LeaderboardTypes.AlliancePvpRecent:
				return GetLeaderboardData_Alliance_Recent();

			case LeaderboardTypes.LadderRegional:
			case LeaderboardTypes.LadderAlliance:
				return GetLeaderboardData_Tournament(type).LeaderboardAlliances;
		}
		return null;
	}

	/// <summary>
	/// Determines whether the current arena tournament season has ended.
	/// </summary>
	public static bool HasArenaTournamentSeasonEnded()
	{
		// Strictly after the end date. At the exact end instant the season still counts as
		// running.
		return ServerTime.Now > AccountData.ArenaTournamentSeasonEndDate;
	}

	/// <summary>
	/// The argument is ignored. The alert is shown before listeners are notified.
	/// </summary>
	private static void ArenaTournamentSeasonEnded(object obj)
	{
		ModalAlert.ShowAlert(Localization.GetString(3278),
				Localization.GetString(3279));

		if(OnArenaTournamentSeasonEnded != null)
			OnArenaTournamentSeasonEnded();
	}

	#region Static Event Handlers

	/// <summary>
	/// The server value is stored as given, with no clamp and no cache clearing, unlike the
	/// Trophies setter.
	/// </summary>
	private void OnTrophiesModifiedHandler(int newValue)
	{
		account.Trophies = newValue;
		if (OnTrophiesModified != null)
			OnTrophiesModified();
	}

	private void OnLeaderboardDataReceived(LeaderboardDataModel data)
	{
		// A null reply changes nothing and raises no event.
		if (data == null)
			return;

		switch (data.LeaderboardType)
		{
			// A reply whose list is null leaves the cache as it was, but OnLeaderboardUpdated is
			// still raised for that type.
			case LeaderboardTypes.AccountPvpAllTime:
				if (data.LeaderboardAccounts != null)
					ins.cachedLeaderboardData_Account_AllTime = data.LeaderboardAccounts.ToList();
				break;

			case LeaderboardTypes.AccountPvpNow:
				if (data.LeaderboardAccounts != null)
					ins.cachedLeaderboardData_Account_Now = data.LeaderboardAccounts.ToList();
				break;

			case LeaderboardTypes.AccountPvpRecent:
				if (data.LeaderboardAccounts != null)
					ins.cachedLeaderboardData_Account_Recent = data.LeaderboardAccounts.ToList();
				break;

			case LeaderboardTypes.AlliancePvpAllTime:
				if (data.LeaderboardAlliances != null)
					ins.cachedLeaderboardData_Alliance_AllTime = data.LeaderboardAlliances.ToList();
				break;

			case LeaderboardTypes.AlliancePvpNow:
				if (data.LeaderboardAlliances != null)
					ins.cachedLeaderboardData_Alliance_Now = data.LeaderboardAlliances.ToList();
				break;

			case LeaderboardTypes.AlliancePvpRecent:
				if (data.LeaderboardAlliances != null)
					ins.cachedLeaderboardData_Alliance_Recent = data.LeaderboardAlliances.ToList();
				break;

			// Tournament types keep the whole model by type, since those boards read either
			// accounts or alliances from it.
			case LeaderboardTypes.RankedRegional:
			case LeaderboardTypes.RankedAlliance:
			case LeaderboardTypes.LadderRegional:
			case LeaderboardTypes.LadderAlliance:
				ins.cachedLeaderboardData_Tournament[data.LeaderboardType] = data;
				break;

			// Unknown types are logged and return before the event, so listeners are not told.
			default:
				UnityEngine.Debug.LogError(string.Format("Unrecognized LeaderboardType [{0}] received.", data.LeaderboardType));
				return;
		}

		if (OnLeaderboardUpdated != null)
			OnLeaderboardUpdated(data.LeaderboardType);
	}

	#endregion Static Event Handlers

	#region Initialization and Reset

	/// <summary>
	/// Both leaderboard events feed one handler that branches on LeaderboardType. The handlers are
	/// instance methods, so Reset_PvP removes them only when it is called on the same instance that
	/// called Init_PvP.
	/// </summary>
	void Init_PvP()
	{
		GameOperations.OnTrophiesModified += OnTrophiesModifiedHandler;
		GameOperations.OnLeaderboardDataReceived += OnLeaderboardDataReceived;
		GameOperations.OnAllianceLeaderboardReceived += OnLeaderboardDataReceived;
	}

	void Reset_PvP()
	{
		GameOperations.OnTrophiesModified -= OnTrophiesModifiedHandler;
		GameOperations.OnLeaderboardDataReceived -= OnLeaderboardDataReceived;
		GameOperations.OnAllianceLeaderboardReceived -= OnLeaderboardDataReceived;
	}

	#endregion Initialization and Reset

	/// <summary>
	/// These inject a message through the same handlers that live messages use.
	/// </summary>
	public static void SimulateLocalChatMessageReceived(ChatMessage message)
	{
		ins.OnChatMessageReceived(message);
	}

	public static void SimulatePrivateMessageReceived(GameMessage message)
	{
		ins.OnPrivateMessageReceived(message);
	}

	#region BattleBoosts

	public static event Action<int> BattleBoostModified;
	public static event Action<int> BattleBoostAdded;
	public static event Action<int> BattleBoostRemoved;

	public static event Action<int> BattleFlagAdded;
	public static event Action BattleFlagActivated;
	public static event Action BattleFlagDeactivated; 

	public static Dictionary<int, int> BattleBoosts { get { return account.BattleBoosts; } }

	/// <summary>
	/// Cost is the unit price times the amount, except that five units are charged as four. With a
	/// unit price of 10, five cost 40 and three cost 30. The figure then passes through two sale
	/// adjustments in turn, and only the first is given the boost ID.
	/// </summary>
	public static void PurchaseBattleBoost(int id, int amount, string location, Action successCallback = null, Action failedCallback = null)
	{
		if(!GameMetadata.BattleBoosts.ContainsKey(id))
		{
			Debug.LogError(string.Format("Account.PurchaseBattleBoost : Invalid BattleBoost ID [{0}]", id));
			if(failedCallback != null)
				failedCallback();
			return;
		}

		BattleBoost boost = GameMetadata.BattleBoosts[id];
		int cost = boost.PurchaseCost;
		if(amount == 5)
		{
			cost *= 4;
			cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.HalfOff_DiscountedBattleBoostX5, cost, boost.ID);
			cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.HalfOff_NonDiscountedBattleBoostX5, cost);
		}
		else
		{
			cost *= amount;
			cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.HalfOff_DiscountedBattleBoosts, cost, boost.ID);
			cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.HalfOff_NonDiscountedBattleBoosts, cost);
		}


		// An unaffordable price shows a notice, plus a gem offer when the currency is Gems, and
		// reports failure at once.
		if(!Account.ins.CanPurchase(boost.PurchaseCurrencyType, cost))
		{
			ModalPushAlert.ShowAlert(Localization.GetString(2385, DisplayUtils.GetCurrencyIcon(boost.PurchaseCurrencyType)));
			if(boost.PurchaseCurrencyType == CurrencyTypes.Gems)
				ModalGemOffer.Show(cost, null);
			if(failedCallback != null)
				failedCallback();
			return;
		}

		// The request is held in static fields until the dialog is answered. A second purchase
		// started before then overwrites the first.
		purchaseBattleBoostConfirmationId = id;
		purchaseBattleBoostConfirmationAmount = amount;
		purchaseBattleBoostConfirmationSuccess = successCallback;
		purchaseBattleBoostConfirmationFailed = failedCallback;

		string title = Localization.GetString(89);
		string description = Localization.GetString(3400, amount,
			                                       Localization.GetString(boost.NameId),
			                                       LogCharacters.Gem, cost);

		Dictionary<string, Action> buttons = new Dictionary<string, Action>();
		buttons.Add(Localization.GetString(Localization.CommonStrings.Yes), PurchaseBattleBoostConfirmed);
		// "No" invokes the failure callback directly. "Yes" goes on to
		// PurchaseBattleBoostConfirmed.
		buttons.Add(Localization.GetString(Localization.CommonStrings.No), failedCallback);

		ModalAlert.ShowAlert(title, description, buttons);
	}

	private static void PurchaseBattleBoostConfirmed()
	{
		// The ID, price and balance are checked again at confirmation time instead of reusing the
		// figures computed when the dialog opened.
		if(!GameMetadata.BattleBoosts.ContainsKey(purchaseBattleBoostConfirmationId))
		{
			Debug.LogError(string.Format("Account.PurchaseBattleBoost : Invalid BattleBoost ID [{0}]", purchaseBattleBoostConfirmationId));
			if(purchaseBattleBoostConfirmationFailed != null)
				purchaseBattleBoostConfirmationFailed();
			return;
		}

		BattleBoost boost = GameMetadata.BattleBoosts[purchaseBattleBoostConfirmationId];

		int cost = boost.PurchaseCost;
		if(purchaseBattleBoostConfirmationAmount == 5)
		{
			cost *= 4;
			cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.HalfOff_DiscountedBattleBoostX5, cost, boost.ID);
			cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.HalfOff_NonDiscountedBattleBoostX5, cost);
		}
		else
		{
			cost *= purchaseBattleBoostConfirmationAmount;
			cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.HalfOff_DiscountedBattleBoosts, cost, boost.ID);
			cost = GameMetadata.GetCostAdjustmentForSaleType(SaleTypes.HalfOff_NonDiscountedBattleBoosts, cost);
		}

		if(!Account.ins.CanPurchase(boost.PurchaseCurrencyType, cost))
		{
			ModalPushAlert.ShowAlert(Localization.GetString(2385, DisplayUtils.GetCurrencyIcon(boost.PurchaseCurrencyType)));
			if(boost.PurchaseCurrencyType == CurrencyTypes.Gems)
				ModalGemOffer.Show(cost, null);
			if(purchaseBattleBoostConfirmationFailed != null)
				purchaseBattleBoostConfirmationFailed();
			return;
		}

		// The currency is deducted and the boost added locally before the server request is sent.
		// The success callback runs last.
		ins.Purchase(boost.PurchaseCurrencyType, cost);

		AddBattleBoost(purchaseBattleBoostConfirmationId, purchaseBattleBoostConfirmationAmount);
		ModalPushAlert.ShowAlert(Localization.GetString(3403, purchaseBattleBoostConfirmationAmount, Localization.GetString(boost.NameId), cost, DisplayUtils.GetCurrencyIcon(boost.PurchaseCurrencyType)));

		GameOperations.RequestPurchaseBattleBoost(boost.ID, purchaseBattleBoostConfirmationAmount);
		if(purchaseBattleBoostConfirmationSuccess != null)
			purchaseBattleBoostConfirmationSuccess();
	}

	/// <summary>
	/// An amount is added to any count already held, and BattleBoostAdded fires for both new and
	/// existing boosts. The amount itself is not checked.
	/// </summary>
	public static bool AddBattleBoost(int id, int amount)
	{
		if(!GameMetadata.BattleBoosts.ContainsKey(id))
		{
			Debug.LogError("Account.PurchaseBattleBoost : Invalid BattleBoost ID [" + id + "]");
			return false;
		}

		if(account.BattleBoosts.ContainsKey(id))
			account.BattleBoosts[id] += amount;
		else
			account.BattleBoosts.Add(id, amount);

		if(BattleBoostAdded != null)
			BattleBoostAdded(id);

		return true;
	}

	/// <summary>
	/// Both an unknown ID and a boost that is not owned log an error and return false, with
	/// separate messages.
	/// </summary>
	public static bool ConsumeBattleBoost(int id)
	{
		if(!BattleBoosts.ContainsKey(id))
		{
			if(!GameMetadata.BattleBoosts.ContainsKey(id))
			{
				Debug.LogError("Account.ConsumeBattleBoost : Invalid Battle Boost ID [" + id + "] - No Battle Boost exists with this ID.");
				return false;
			}
			Debug.LogError("Account.ConsumeBattleBoost : Account does not own the specified Battle Boost.");
			return false;
		}
		if(BattleBoosts[id] <= 0)
		{
			Debug.LogError("Account.ConsumeBattleBoost : Account does not own the specified Battle Boost.");
			return false;
		}

		// A count of 2 drops to 1 and raises BattleBoostModified. A count of 1 drops to 0, and the
		// entry is removed and BattleBoostRemoved raised.
		BattleBoosts[id]--;

		if(BattleBoosts[id] == 0)
		{
			BattleBoosts.Remove(id);
			if(BattleBoostRemoved != null)
				BattleBoostRemoved(id);
		}
		else if(BattleBoostModified != null)
			BattleBoostModified(id);

		// Usage is logged to analytics only when the metadata still has the ID.
		if(GameMetadata.BattleBoosts.ContainsKey(id))
			Analytics.LogEvent("Battle Boost", "Used", GameMetadata.BattleBoosts[id].Name, 0L);

		return true;
	}

	#endregion BattleBoosts
}
