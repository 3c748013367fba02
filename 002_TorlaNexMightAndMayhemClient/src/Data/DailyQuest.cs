using System;
using System.Collections.Generic;
using ProtoBuf;
using TorlaNex.MightAndMayhem.Client.Models;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    /// <summary>
    /// A daily quest definition: its goal and its reward.
    /// </summary>
    [ProtoContract]
    public class DailyQuest
    {
        /// <summary>
        /// Most quest slots an account can have.
        /// </summary>
        public const int MaximumDailyQuests = 5;

        /// <summary>
        /// Gem price of unlocking another quest slot.
        /// </summary>
        public const int EarlyUnlockSlotCost = 50;

        /// <summary>
        /// Gem price of activating a waiting quest at once.
        /// </summary>
        public const int EarlyActivationCost = 10;

        /// <summary>
        /// How long after activation a quest can be swapped for another.
        /// </summary>
        public static readonly TimeSpan RecycleCooldown = TimeSpan.FromHours(1);

        [ProtoMember(1)]
        public int ID { get; set; }

        [ProtoMember(2)]
        public int TitleId { get; set; }

        [ProtoMember(3)]
        public int DescriptionId { get; set; }

        [ProtoMember(4)]
        public int TargetValue { get; set; }

        [ProtoMember(5)]
        public CurrencyTypes RewardCurrencyType { get; set; }

        [ProtoMember(6)]
        public int RewardValue { get; set; }
    }

    /// <summary>
    /// An account's progress on one daily quest.
    /// </summary>
    [ProtoContract]
    public class DailyQuestData
    {
        [ProtoMember(1)]
        public int ID { get; set; }

        [ProtoMember(2)]
        public bool IsActive { get; set; }

        [ProtoMember(3)]
        public int Progress { get; set; }

        [ProtoMember(4)]
        public DateTime ActivationTime { get; set; }

        /// <summary>
        /// Time left until ActivationTime, never below zero.
        /// </summary>
        public TimeSpan TimeRemainingUntilActivated
        {
            get
            {
                TimeSpan remaining = this.ActivationTime - ServerTime.Now;
                return remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero;
            }
        }
    }

    /// <summary>
    /// An account's state in the elite (draft) tournament.
    /// </summary>
    [ProtoContract]
    public class EliteTournamentData
    {
        public EliteTournamentData()
        {
            this.CharacterOptions = new List<int>();
            this.DraftedItems = new List<int>();
            this.DraftedBattleBoosts = new List<int>();
            this.EquippedDraftCharacters = new Dictionary<int, List<int>>();
        }

        [ProtoMember(1)]
        public bool DraftStarted { get; set; }

        [ProtoMember(2)]
        public bool DraftCompleted { get; set; }

        [ProtoMember(3)]
        public int CurrentVictories { get; set; }

        /// <summary>
        /// Character ids offered for the current draft pick.
        /// </summary>
        [ProtoMember(4)]
        public List<int> CharacterOptions { get; set; }

        [ProtoMember(5)]
        public List<int> DraftedItems { get; set; }

        [ProtoMember(6)]
        public List<int> DraftedBattleBoosts { get; set; }

        /// <summary>
        /// Drafted character id to the item ids it wears.
        /// </summary>
        [ProtoMember(7)]
        public Dictionary<int, List<int>> EquippedDraftCharacters { get; set; }
    }
}
