/*
 * Holds every metadata table in one protobuf message. Most tables are dictionaries keyed by id,
 * two are keyed by enum, and sales are a plain list; there is also a version and two world event
 * durations. ProtoMember numbers are the wire identity, so a new table takes the next free number,
 * 31, and existing numbers must never change.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

namespace TorlaNex.MightAndMayhem.Client
{
    /// <summary>
    /// All game metadata in one contract, each table keyed by its id. It is what the metadata
    /// file and the metadata op carry. Every table starts empty: an empty one is not sent, so a
    /// reader gets an empty table, not null.
    /// </summary>
    [ProtoContract]
    public class GameStruct
    {
        [ProtoMember(1)]
        public int Version { get; set; }

        [ProtoMember(2)]
        public Dictionary<int, DailyReward> _DailyRewards { get; set; } = new Dictionary<int, DailyReward>();

        [ProtoMember(3)]
        public Dictionary<int, Achievement> _Achievements { get; set; } = new Dictionary<int, Achievement>();

        [ProtoMember(4)]
        public Dictionary<int, AnalyticData> _Analytics { get; set; } = new Dictionary<int, AnalyticData>();

        [ProtoMember(5)]
        public Dictionary<int, Character> _Characters { get; set; } = new Dictionary<int, Character>();

        [ProtoMember(6)]
        public Dictionary<int, BattleBoost> _BattleBoosts { get; set; } = new Dictionary<int, BattleBoost>();

        [ProtoMember(7)]
        public Dictionary<int, BattleFlag> _BattleFlags { get; set; } = new Dictionary<int, BattleFlag>();

        [ProtoMember(8)]
        public Dictionary<int, Item> _Items { get; set; } = new Dictionary<int, Item>();

        [ProtoMember(9)]
        public Dictionary<int, Region> _Regions { get; set; } = new Dictionary<int, Region>();

        [ProtoMember(10)]
        public Dictionary<int, Mission> _Missions { get; set; } = new Dictionary<int, Mission>();

        [ProtoMember(11)]
        public Dictionary<int, Zone> _Zones { get; set; } = new Dictionary<int, Zone>();

        [ProtoMember(12)]
        public Dictionary<int, Ability> _Abilities { get; set; } = new Dictionary<int, Ability>();

        [ProtoMember(13)]
        public Dictionary<int, AbilityEffect> _AbilityEffects { get; set; } = new Dictionary<int, AbilityEffect>();

        /// <summary>
        /// The key is an enum, which protobuf-net writes as its number. Reordering TargetingMethods
        /// therefore changes which entry a stored key points at.
        /// </summary>
        [ProtoMember(14)]
        public Dictionary<TargetingMethods, TargetingMethod> _TargetingMethods { get; set; } = new Dictionary<TargetingMethods, TargetingMethod>();

        [ProtoMember(15)]
        public Dictionary<int, GameAssetInfo> _AssetManifest { get; set; } = new Dictionary<int, GameAssetInfo>();

        /// <summary>
        /// Keyed by CurrencyTypes in the same way, so that enum's member values must stay stable
        /// too.
        /// </summary>
        [ProtoMember(16)]
        public Dictionary<CurrencyTypes, CurrencyTypeModel> _Currencies { get; set; } = new Dictionary<CurrencyTypes, CurrencyTypeModel>();

        [ProtoMember(17)]
        public Dictionary<int, ShopProduct> _ShopProducts { get; set; } = new Dictionary<int, ShopProduct>();

        [ProtoMember(18)]
        public Dictionary<int, EmotePackage> _EmotePackages { get; set; } = new Dictionary<int, EmotePackage>();

        [ProtoMember(19)]
        public Dictionary<int, WorldEvent> _WorldEvents { get; set; } = new Dictionary<int, WorldEvent>();

        [ProtoMember(20)]
        public Dictionary<int, DailyQuest> _DailyQuests { get; set; } = new Dictionary<int, DailyQuest>();

        [ProtoMember(21)]
        public Dictionary<int, AllianceAchievement> _AllianceAchievements { get; set; } = new Dictionary<int, AllianceAchievement>();

        [ProtoMember(22)]
        public Dictionary<int, AllianceBoost> _AllianceBoosts { get; set; } = new Dictionary<int, AllianceBoost>();

        [ProtoMember(23)]
        public Dictionary<int, AllianceRaid> _AllianceRaids { get; set; } = new Dictionary<int, AllianceRaid>();

        [ProtoMember(24)]
        public Dictionary<int, AllianceRaidEncounter> _AllianceRaidEncounters { get; set; } = new Dictionary<int, AllianceRaidEncounter>();

        [ProtoMember(25)]
        public Dictionary<int, AllianceFlagIcon> _AllianceFlagIcons { get; set; } = new Dictionary<int, AllianceFlagIcon>();

        /// <summary>
        /// The only table kept as a list. It has no key, keeps its order and may hold repeats, so
        /// finding an entry means scanning it.
        /// </summary>
        [ProtoMember(26)]
        public List<Sale> _Sales { get; set; } = new List<Sale>();

        [ProtoMember(27)]
        public Dictionary<int, ShopBundle> _ShopBundles { get; set; } = new Dictionary<int, ShopBundle>();

        [ProtoMember(28)]
        public Dictionary<int, Language> _Languages { get; set; } = new Dictionary<int, Language>();

        /// <summary>
        /// These TimeSpans have no initializer, so one that is not sent reads as TimeSpan.Zero, its
        /// default.
        /// </summary>
        [ProtoMember(29)]
        public TimeSpan _WorldEventDuration { get; set; }

        [ProtoMember(30)]
        public TimeSpan _WorldEventDowntimeDuration { get; set; }
    }
}
