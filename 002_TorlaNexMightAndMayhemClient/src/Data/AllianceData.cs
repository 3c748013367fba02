/*
 * Holds the serialized state of one alliance as a protobuf contract, along with a few values
 * derived from it. The state covers members, applicants, logs, raids, boosts, rewards and the gem
 * and gold stores. Every collection property starts out null until Init replaces it.
 * IsRaidDifficultyUnlocked reads CompletedRaids without a null check, so Init must run first.
 * Persistence goes through two callback fields: CommitData hands the instance to
 * OnWriteAllianceData and ReleaseData hands it to OnReleaseAllianceData, and both do nothing when
 * no callback is attached.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using TorlaNex.MightAndMayhem.Client.Models;


namespace TorlaNex.MightAndMayhem.Client.Data
{
    [ProtoContract]
    public class AllianceData
    {
        /// <summary>
        /// The ProtoMember numbers are protobuf field numbers. They must stay fixed so that data
        /// already stored or sent still maps onto the same properties.
        /// </summary>
        [ProtoMember(1)]
        public Guid AllianceGuid { get; set; }
        
        [ProtoMember(2)]
        public int AllianceId { get; set; }

        [ProtoMember(3)]
        public string Name { get; set; }

        [ProtoMember(4)]
        public AllianceFlagData FlagData { get; set; }

        [ProtoMember(6)]
        public string AnnouncementMessage { get; set; }

        /// <summary>
        /// AllianceTrophies sums TrophyCount over these values.
        /// </summary>
        [ProtoMember(7)]
        public Dictionary<int, AllianceMemberData> Members { get; set; }

        [ProtoMember(8)]
        public int StoredGems { get; set; }

        [ProtoMember(9)]
        public int StoredGold { get; set; }

        [ProtoMember(10)]
        public int Level { get; set; }
               
        [ProtoMember(11)]
        public AllianceRaidData ActiveRaid { get; set; }

        [ProtoMember(12)]
        public List<AllianceLog> ActivityLog { get; set; }

        [ProtoMember(13)]
        public List<ChatMessage> ChatLog { get; set; }

        [ProtoMember(14)]
        public List<AllianceLog> RaidLog { get; set; }

        [ProtoMember(15)]
        public Dictionary<int, AllianceAchievementData> Achievements { get; set; }

        [ProtoMember(16)]
        public Dictionary<int, AllianceBoostData> Boosts { get; set; }

        [ProtoMember(17)]
        public DateTime UpgradeStartTime { get; set; }

        [ProtoMember(18)]
        public bool IsUpgrading { get; set; }

        [ProtoMember(19)]
        public Dictionary<int, DateTime> RaidCooldowns { get; set; }

        [ProtoMember(20)]
        public Dictionary<int, AlliancePendingMemberData> PendingMembers { get; set; }

        [ProtoMember(21)]
        public DateTime AllianceTimestamp { get; set; }

        [ProtoMember(22)]
        public Dictionary<int, List<AllianceRewardDataModel>> UnclaimedRewards { get; set; }

        [ProtoMember(23)]
        public Dictionary<int, TimeSpan> EncounterCompletionTimes { get; set; }

        [ProtoMember(24)]
        public List<AllianceMemberTransactionModel> TransactionLog { get; set; }

        [ProtoMember(25)]
        public DateTime LastSecond { get; set; }

        [ProtoMember(26)]
        public DateTime LastMinute { get; set; }

        [ProtoMember(27)]
        public DateTime LastHour { get; set; }

        [ProtoMember(28)]
        public DateTime LastDay { get; set; }

        [ProtoMember(29)]
        public DateTime LastWeek { get; set; }

        /// <summary>
        /// Maps a raid id to the difficulty value read by IsRaidDifficultyUnlocked. A stored n
        /// unlocks difficulties up to n + 1.
        /// </summary>
        [ProtoMember(30)]
        public Dictionary<int, int> CompletedRaids { get; set; }

        [ProtoMember(31)]
        public int NameLanguageId { get; set; }

		[ProtoMember(33)]
		public int AnnouncementMessageLanguageId {get; set; }

		[ProtoMember(34)]
		public List<AllianceRaidEncounterLogData> CompletedEncounters { get; set; }

        #region Properties

        /// <summary>
        /// Recomputed on every read from the members: two members holding 120 and 80 trophies give
        /// 200. A null or empty Members gives 0.
        /// </summary>
        [ProtoIgnore]
        public int AllianceTrophies
        {
            get
            {
                if (Members == null) return 0;
                
                int trophies = 0;
                foreach (AllianceMemberData member in Members.Values)
                {
                    trophies += member.TrophyCount;
                }
                return trophies;
            }
        }

        /// <summary>
        /// CreationCost and MaxMembers are fixed values shared by every instance.
        /// </summary>
        [ProtoIgnore]
        public static int CreationCost
        {
            get { return 500; }
        }
        
        [ProtoIgnore]
        public static int MaxMembers { get {return 10; } }

        /// <summary>
        /// Only level 1 has a price, 8,000,000. Every other level, including 2, yields 0.
        /// </summary>
        [ProtoIgnore]
        public int UpgradeCost
        {
            get
            {
                switch(Level)
                {
                    case 1: return 8000000;
                    default: return 0;
                }
            }
        }

        /// <summary>
        /// Level 1 holds up to 10,000,000 gold and level 2 up to 25,000,000. Any other level,
        /// including 0, yields 0.
        /// </summary>
        [ProtoIgnore]
        public int GoldStorageCapacity
        {
            get
            {
                switch (Level)
                {
                    case 1: return 10000000;
                    case 2: return 25000000;
                    default:
                        return 0;
                }
            }
        }

        /// <summary>
        /// These callbacks are public fields without ProtoMember, so they are never serialized. A
        /// deserialized instance starts with none attached, and CommitData does nothing until one
        /// is set.
        /// </summary>
        public delegate void WriteAllianceDataHandler(AllianceData allianceData);
        public WriteAllianceDataHandler OnWriteAllianceData = null;

        public Action<AllianceData> OnReleaseAllianceData = null; 

        #endregion

        #region Methods

        /// <summary>
        /// Returns true for every raid id, so the first check in IsRaidDifficultyUnlocked never
        /// rejects.
        /// </summary>
        public bool IsRaidUnlocked(int raidId)
        {
            return true;
        }

        /// <summary>
        /// Unlocking depends on CompletedRaids. If a raid has a stored value of 2, difficulties up
        /// to 3 pass, and difficulty 4 fails because 2 + 1 &lt; 4. A raid with no entry unlocks
        /// only difficulty 1.
        /// </summary>
        public bool IsRaidDifficultyUnlocked(int raidId, int difficultyId)
        {
            if (IsRaidUnlocked(raidId) == false) return false;

            bool unlocked = true;

            if (CompletedRaids.ContainsKey(raidId))
            {
                if (CompletedRaids[raidId] + 1 < difficultyId)
                {
                    unlocked = false;
                }
            }
            else if(difficultyId != 1)
            {
                unlocked = false;
            }

            return unlocked;
        }

        /// <summary>
        /// Replaces each null collection with an empty one and leaves existing collections and
        /// their contents alone, so repeated calls are harmless. FlagData and ActiveRaid may still
        /// be null afterwards.
        /// </summary>
        public void Init()
        {
            if (Achievements == null) Achievements = new Dictionary<int, AllianceAchievementData>();
            if (ActivityLog == null) ActivityLog = new List<AllianceLog>();
            if (Boosts == null) Boosts = new Dictionary<int, AllianceBoostData>();
            if (ChatLog == null) ChatLog = new List<ChatMessage>();
            if (Members == null) Members = new Dictionary<int, AllianceMemberData>();
            if (PendingMembers == null) PendingMembers = new Dictionary<int, AlliancePendingMemberData>();
            if (RaidCooldowns == null) RaidCooldowns = new Dictionary<int, DateTime>();
            if (RaidLog == null) RaidLog = new List<AllianceLog>();
			if (UnclaimedRewards == null ) UnclaimedRewards = new Dictionary<int, List<AllianceRewardDataModel>>();
            if (EncounterCompletionTimes == null) EncounterCompletionTimes = new Dictionary<int, TimeSpan>();
            if (TransactionLog == null) TransactionLog = new List<AllianceMemberTransactionModel>();
            if (CompletedRaids == null) CompletedRaids = new Dictionary<int, int>();
            if (CompletedEncounters == null) CompletedEncounters = new List<AllianceRaidEncounterLogData>();
        }

        /// <summary>
        /// Passes this instance to the write callback; nothing happens when none is attached.
        /// </summary>
        public void CommitData()
        {
            if (OnWriteAllianceData != null)
            {
                OnWriteAllianceData(this);
            }
        }

        public void ReleaseData()
        {
            if (OnReleaseAllianceData != null)
            {
                OnReleaseAllianceData(this);
            }
        }

         #endregion

    }
}
