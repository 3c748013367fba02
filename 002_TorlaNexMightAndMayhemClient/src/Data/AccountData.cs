/*
 * Holds one player's account state as a protobuf-net contract, where only members with a
 * ProtoMember tag are written or read. The constructor creates most of the collections and sets
 * the starting counters and timestamps, many of them from ServerTime.Now, so a new object can be
 * used at once. The object's owner attaches OnWriteAccountData and OnReleaseAccountData, then
 * calls CommitData or ReleaseData to hand the object back through them. Computed getters give the
 * daily gift chest cooldown and a seven-day arena season window from ServerTime.Now. Small helpers
 * keep per-stat counters in AccountStats.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.MightAndMayhem.Client.Models;
using ProtoBuf;

namespace TorlaNex.MightAndMayhem.Client.Data
{
	/// <summary>
	/// Each ProtoMember number, not the declaration order, identifies a value in the serialized
	/// data. Renumbering a property means data written under the old number no longer lands in it,
	/// and numbers not used here are simply absent from the contract.
	/// </summary>
	[ProtoContract]
	public class AccountData		
	{         
        [ProtoMember(1)]
        public Guid AccountGuid { get; set; } 
        [ProtoMember(2)]
        public int AccountID { get; set; }
        [ProtoMember(3)]
        public int Gold { get; set; }        
        [ProtoMember(4)]
        public int Orbs { get; set; }
        [ProtoMember(5)]
        public int Gems { get; set; }
        [ProtoMember(6)]
        public int Trophies { get; set; }        
        [ProtoMember(7)]
        public int BarracksLevel { get; set; }
        [ProtoMember(8)]
        public int CastleLevel { get; set; }
        [ProtoMember(9)]
        public int ShopLevel { get; set; }
        [ProtoMember(11)]
        public Dictionary<int, CharacterData> _characters_Deprecated { get; set; }
        [ProtoMember(12)]
        public Dictionary<int, CompletedMission> _deprecated_CompletedMissions { get; set; }
        [ProtoMember(13)]
        public int Rank { get; set; }
        [ProtoMember(14)]
        public int Rating { get; set; }
        [ProtoMember(17)]
        public DateTime CurrentServerTime { get; set; }
        [ProtoMember(18)]
        public AccountFlags Flags { get; set; }
        [ProtoMember(19)]
        public List<int> BattleFlags { get; set; }
        [ProtoMember(20)]
        public Dictionary<int, int> BattleBoosts { get; set; }
        [ProtoMember(21)]
        public int ActiveBattleFlagID { get; set; }
        [ProtoMember(22)]
        public string DisplayName { get; set; }               
        [ProtoMember(23)]
        public Dictionary<int, ItemData> _items_Deprecated { get; set; }
        [ProtoMember(24)]
        public int CurrentDailyRewardId { get; set; }
        [ProtoMember(25)]
        public Dictionary<int, AchievementData> Achievements { get; set; }
        [ProtoMember(28)]
        public DateTime LastDailyReward { get; set; }
        [ProtoMember(29)]
        public DateTime NextMapChest { get; set; }
        [ProtoMember(30)]
        public DateTime LastDailyQuest { get; set; }
        [ProtoMember(31)]
        public int DailyQuestCounter { get; set; }
        [ProtoMember(32)]
        public DateTime LastDailyQuestReward { get; set; }
        [ProtoMember(33)]
        public List<int> CompletedDialogues { get; set; }
        [ProtoMember(34)]
        public int Dust { get; set; }
        [ProtoMember(35)]
        public bool RequiresNameUpdate { get; set; }
        [ProtoMember(36)]
        public int ActiveEmotePackage { get; set; }
        [ProtoMember(37)]
        public List<int> OwnedEmotePackages { get; set; }
        [ProtoMember(38)]
        public DateTime LastDailyGiftSent { get; set; }                
        [ProtoMember(40)]
        public int Tokens { get; set; }
        [ProtoMember(41)]
        public int EventMultiplier { get; set; }        
        [ProtoMember(42)]
        public int StandardHQChance { get; set; }
        [ProtoMember(43)]
        public int PremiumHQChance { get; set; }
        [ProtoMember(44)]
        public List<DailyQuestData> DailyQuests { get; set; }        
        [ProtoMember(45)]
        public int DailyQuestLimit { get; set; }
        [ProtoMember(46)]
        public EliteTournamentData EliteTournamentData { get; set; }
        [ProtoMember(47)]
        public Guid AllianceGuid { get; set; }
        [ProtoMember(48)]
        public int PendingAllianceId { get; set; }
        [ProtoMember(49)]
        public List<int> PurchasedBundles { get; set; }
        [ProtoMember(50)]
        public bool HasWiki { get; set; }
        [ProtoMember(51)]
        public bool ChatCensored { get; set; }
        [ProtoMember(53)]
        public int AutobotCounter { get; set; }
        [ProtoMember(54)]
        public BattleState LastBattleState { get; set; }
        [ProtoMember(58)]
        public BattleDataModel SandboxData { get; set; }
        [ProtoMember(59)]
        public int ReferAFriendId { get; set; }
        [ProtoMember(60)]
        public int TutorialProgress { get; set; }
        [ProtoMember(61)]
        public DateTime LastSaveTimestamp { get; set; }
        [ProtoMember(62)]
        public List<ContextualTutorials> ContextualTutorials { get; set; }
        [ProtoMember(63)]
        public bool ReceivedFacebookGems { get; set; }
        [ProtoMember(64)]
        public int GoldMineLevel { get; set; }
        [ProtoMember(65)]
        public int GemMineLevel { get; set; }
        [ProtoMember(66)]
        public int TrainingCenterLevel { get; set; }
        [ProtoMember(67)]
        public DateTime GoldmineTimer { get; set; }
        [ProtoMember(68)]
        public bool HasReceivedFreeTournament { get; set; }
        [ProtoMember(69)]
        public List<int> ArenaTournamentRewardsClaimed { get; set; }
        [ProtoMember(70)]
        public DateTime ArenaTournamentTimestamp { get; set; }        
        [ProtoMember(71)]
        public int UnclaimedArenaSeasonRewards { get; set; }
        [ProtoMember(72)]
        public DateTime AccountCreationTimestamp { get; set; }
        [ProtoMember(73)]
        public int VerifiedPurchases { get; set; }
        [ProtoMember(74)]
        public DateTime LastAllianceMembership { get; set; }
        [ProtoMember(75)]
        public int DisplayNameLanguageId { get; set; }
        [ProtoMember(76)]
        public List<int> DailyRewardOptions { get; set; }
        [ProtoMember(77)]
        public List<ItemData> ITems { get; set; }
        [ProtoMember(78)]
        public List<CharacterData> CHaracters { get; set; }
        [ProtoMember(81)]
        public int StandardCharacterCrates { get; set; }
        [ProtoMember(82)]
        public int PremiumCharacterCrates { get; set; }
        [ProtoMember(83)]
        public int StandardItemCrates { get; set; }
        [ProtoMember(84)]
        public int PremiumItemCrates { get; set; }
        [ProtoMember(87)]
        public bool LimitNextCharacterCrateToCastlePool { get; set; }
        [ProtoMember(89)]
        public int ActiveLanguageId { get; set; }
        [ProtoMember(90)]
        public DateTime LastAdWatched { get; set; }
        [ProtoMember(91)]
        public DateTime LastWorldEventCompletion { get; set; }
        [ProtoMember(92)]
        public string LastOrderToken { get; set; }
        [ProtoMember(93)]
        public int EliteCharacterCrates { get; set; }
        [ProtoMember(94)]
        public List<VerifiedPurchaseOrder> VerifiedPurchaseOrders { get; set; }
        [ProtoMember(95)]
        public bool ReceivedSocialRegistrationReward { get; set; }
        [ProtoMember(96)]
        public int PlayerLevel { get; set; }
        [ProtoMember(97)]
        public int PlayerXP { get; set; }

        //Campaign Revamp
        [ProtoMember(98)]
        public int CampaignDifficulty { get; set; }
        [ProtoMember(99)]
        public int ArenaStarterBattles { get; set; }
        [ProtoMember(100)]
        public List<int> CampaignChests { get; set; }
        [ProtoMember(101)]
        public List<int> CampaignMissions { get; set; }

        //Privacy & Gdrp
        [ProtoMember(102)]
        public bool EUToSAgreement { get; set; }
        [ProtoMember(103)]
        public bool EUDataAgreement { get; set; }
        [ProtoMember(104)]
        public bool EUPrivacyAgreement { get; set; }

        /// <summary>
        /// These two carry no tag, so the serializer neither writes nor reads them and they exist
        /// only in this object; the constructor creates both as empty dictionaries.
        /// </summary>
        [ProtoIgnore]
        public Dictionary<string, string> ProfileData { get; set; }
        [ProtoIgnore]
        public Dictionary<AccountStatistics, int> AccountStats { get; set; }
        
		/// <summary>
		/// Neither callback has a ProtoMember tag, so neither is serialized. Both start null and
		/// must be assigned before CommitData or ReleaseData can reach anyone.
		/// </summary>
		public delegate void WriteAccountDataHandler(AccountData acct);
		[ProtoIgnore]
		public WriteAccountDataHandler OnWriteAccountData = null;
        public Action<AccountData> OnReleaseAccountData = null;		

		/// <summary>
		/// Passes this object to OnWriteAccountData if one is attached; with no handler the call
		/// does nothing.
		/// </summary>
		public void CommitData()
		{
			if (OnWriteAccountData != null)
			{
				OnWriteAccountData(this);
			}			
		}

        /// <summary>
        /// Same pattern as CommitData, but it goes through OnReleaseAccountData.
        /// </summary>
        public void ReleaseData()
        {
            if (OnReleaseAccountData != null)
            {
                OnReleaseAccountData(this);
            }
        }

        /// <summary>
        /// The value is fixed at 1. Like the gift chest members below, it is computed on each read
        /// rather than stored.
        /// </summary>
        [ProtoIgnore]
        public int MinimumMatchmakingLevel { get { return 1; } }
        [ProtoIgnore]
        public bool GiftChestAvailable { get { return GiftChestCooldownRemaining.Ticks == 0; } }
        /// <summary>
        /// Remaining time is the cooldown minus the time since LastDailyGiftSent, clamped at zero.
        /// With the one-day cooldown, a gift sent 6 hours ago leaves 18 hours. One sent 30 hours
        /// ago gives minus 6 hours, which Math.Max turns into zero, so GiftChestAvailable reports
        /// true.
        /// </summary>
        [ProtoIgnore]
        public TimeSpan GiftChestCooldownRemaining { get { return TimeSpan.FromTicks(Math.Max(0, (GiftChestCooldownDuration - (ServerTime.Now - LastDailyGiftSent)).Ticks)); } }
        [ProtoIgnore]
        public TimeSpan GiftChestCooldownDuration { get { return new TimeSpan(1, 0, 0, 0, 0); } }

		/// <summary>
		/// Sets the starting values: rank and most building levels at 1, counters at 0, both HQ
		/// chances at 30, and most timers at ServerTime.Now, while several timestamps use
		/// DateTime.MinValue. Gold, Gems, GemMineLevel, TrainingCenterLevel and some others keep
		/// their type defaults, and DailyRewardOptions is left null.
		/// </summary>
		public AccountData()
		{                      
			Rank = 1;
			Rating = 0;
            AutobotCounter = 0;
            CastleLevel = ShopLevel = BarracksLevel = 1;		
            GoldMineLevel = 1;
			_characters_Deprecated = new Dictionary<int, CharacterData>();
            _deprecated_CompletedMissions = new Dictionary<int, CompletedMission>();
            ProfileData = new Dictionary<string, string>();
			CurrentServerTime = ServerTime.Now;
            BattleFlags = new List<int>(); 
            BattleBoosts = new Dictionary<int, int>();
            _items_Deprecated = new Dictionary<int, ItemData>();
            Achievements = new Dictionary<int, AchievementData>();          
            AccountStats = new Dictionary<AccountStatistics, int>();
            NextMapChest = ServerTime.Now;
            LastDailyReward = ServerTime.Now;
            LastDailyQuest = ServerTime.Now;
            LastDailyQuestReward = ServerTime.Now;
            // Placing the last send one full cooldown back makes GiftChestCooldownRemaining come
            // out as zero on a new account, so its gift chest starts out available, as long as
            // later ServerTime.Now readings are not earlier.
            LastDailyGiftSent = ServerTime.Now.AddDays(-1);					
            DailyQuestCounter = 0;
            CompletedDialogues = new List<int>();
            ActiveEmotePackage = 1;
            OwnedEmotePackages = new List<int>();
            Tokens = 0;
            EventMultiplier = 0;
            StandardHQChance = 30;
            PremiumHQChance = 30;
            DailyQuests = new List<DailyQuestData>();
            DailyQuestLimit = 1;
            EliteTournamentData = new EliteTournamentData();
            AllianceGuid = Guid.Empty;
            PendingAllianceId = 0;
            PurchasedBundles = new List<int>();
            HasWiki = false;
            ChatCensored = false;
            ReferAFriendId = 0;
            TutorialProgress = 0;
            LastSaveTimestamp = ServerTime.Now;
            ContextualTutorials = new List<ContextualTutorials>();            
            GoldmineTimer = ServerTime.Now;
            HasReceivedFreeTournament = false;
            ArenaTournamentRewardsClaimed = new List<int>();
            // These timestamps start at DateTime.MinValue rather than the current server time, so
            // any elapsed-time check against them sees a very large gap.
            ArenaTournamentTimestamp = DateTime.MinValue;
            UnclaimedArenaSeasonRewards = 0;
            AccountCreationTimestamp = DateTime.MinValue;
            VerifiedPurchases = 0;
            LastAllianceMembership = DateTime.MinValue;
            ITems = new List<ItemData>();
            CHaracters = new List<CharacterData>();
            LastWorldEventCompletion = DateTime.MinValue;
            StandardCharacterCrates = 0;
            PremiumCharacterCrates = 0;
            EliteCharacterCrates = 0;
            StandardItemCrates = 0;
            PremiumItemCrates = 0;
            LimitNextCharacterCrateToCastlePool = false;
            VerifiedPurchaseOrders = new List<VerifiedPurchaseOrder>();
            ReceivedSocialRegistrationReward = false;
            PlayerLevel = 0;
            PlayerXP = 0;
            CampaignDifficulty = 1;
            CampaignChests = new List<int>();
            ArenaStarterBattles = 0;
            CampaignMissions = new List<int>();
        }

        /// <summary>
        /// Returns false when CampaignMissions is null. At any difficulty above 1, every chest
        /// counts as unlocked whatever missionId is. At difficulty 1 or lower the mission id must
        /// be in CampaignMissions: for example, missions {3, 5} unlock chest 5 but not chest 4.
        /// </summary>
        public bool CampaignChestUnlocked(int missionId)
        {
            if (CampaignMissions == null)
                return false;

            if(CampaignDifficulty > 1)
                return true;
            
            return CampaignMissions.Contains(missionId);            
        }

        /// <summary>
        /// Returns false when CampaignChests is null or already holds missionId, and true
        /// otherwise. It does not consult CampaignChestUnlocked, so the two checks are independent.
        /// </summary>
        public bool CampaignChestAvailable(int missionId)
        {
            if (CampaignChests == null)
                return false;

            if (CampaignChests.Contains(missionId))
                return false;

            return true;
        }

        /// <summary>
        /// Seasons are fixed seven-day windows counted from DateTime tick zero, and each getter
        /// rereads ServerTime.Now. For example, if Now is 3 weeks and 2 days of ticks, elapsed is 2
        /// days and remaining is 5 days; the start is Now minus 2 days and the end is that start
        /// plus 7 days.
        /// </summary>
        public static DateTime ArenaTournamentSeasonStartDate { get { return ServerTime.Now.Subtract(ArenaTournamentSeasonTimeElapsed); } }
        public static DateTime ArenaTournamentSeasonEndDate { get { return ArenaTournamentSeasonStartDate.Add(ArenaTournamentSeasonDuration); } }
        public static TimeSpan ArenaTournamentSeasonTimeRemaining { get { return ArenaTournamentSeasonDuration.Subtract(ArenaTournamentSeasonTimeElapsed); } }
        /// <summary>
        /// The modulo gives how far Now is into the current window, always from zero up to just
        /// under seven days.
        /// </summary>
        public static TimeSpan ArenaTournamentSeasonTimeElapsed { get { return TimeSpan.FromTicks(ServerTime.Now.Ticks % ArenaTournamentSeasonDuration.Ticks); } }
        public static TimeSpan ArenaTournamentSeasonDuration { get { return TimeSpan.FromDays(7); } }

        /// <summary>
        /// Scales DataUtils.GetGoldCap for PlayerLevel by ratio; for a cap of 1000 and a ratio of
        /// 0.25 the result is 250. Convert.ToInt32 rounds to the nearest integer, sending halves to
        /// the even neighbour, and throws OverflowException if the product falls outside the int
        /// range.
        /// </summary>
        public int GetGoldStorageAmount(float ratio)
        {
            return Convert.ToInt32(DataUtils.GetGoldCap(PlayerLevel) * ratio);
        }

        /// <summary>
        /// A missing stat reads as 0 instead of throwing.
        /// </summary>
        public int GetAnalytic(AccountStatistics stat)
        {
            if (!AccountStats.ContainsKey(stat))
                return 0;

            return AccountStats[stat];
        }

        /// <summary>
        /// Adds amount to the stored count, treating a missing entry as 0, so two calls with 3 and
        /// 4 leave 7. A negative amount lowers the count.
        /// </summary>
        public void UpdateAnalytic(AccountStatistics stat, int amount)
        {
            if (!AccountStats.ContainsKey(stat))
            {
                AccountStats.Add(stat, amount);
            }
            else
            {
                AccountStats[stat] += amount;
            }
        }

        /// <summary>
        /// With useMaxValue the stored count only rises: with 5 stored, SetAnalytic(stat, 3) keeps
        /// 5 while SetAnalytic(stat, 8) stores 8. Passing false overwrites, so 3 replaces 5. A
        /// missing entry takes value either way.
        /// </summary>
        public void SetAnalytic(AccountStatistics stat, int value, bool useMaxValue = true)
        {
            if (!AccountStats.ContainsKey(stat))
            {
                AccountStats.Add(stat, value);
            }
            else
            {
                AccountStats[stat] = useMaxValue ? Math.Max(AccountStats[stat], value) : value;
            }
        }
	}
}
