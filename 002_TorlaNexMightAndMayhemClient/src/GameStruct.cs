using System;
using System.Collections.Generic;
using ProtoBuf;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

namespace TorlaNex.MightAndMayhem.Client
{
    /// <summary>
    /// All game metadata in one contract, each table keyed by its id. It is what the metadata
    /// file and the metadata op carry.
    /// </summary>
    [ProtoContract]
    public class GameStruct
    {
        [ProtoMember(1)]
        public int Version { get; set; }

        [ProtoMember(2)]
        public Dictionary<int, DailyReward> _DailyRewards { get; set; }

        [ProtoMember(3)]
        public Dictionary<int, Achievement> _Achievements { get; set; }

        [ProtoMember(4)]
        public Dictionary<int, AnalyticData> _Analytics { get; set; }

        [ProtoMember(5)]
        public Dictionary<int, Character> _Characters { get; set; }

        [ProtoMember(6)]
        public Dictionary<int, BattleBoost> _BattleBoosts { get; set; }

        [ProtoMember(7)]
        public Dictionary<int, BattleFlag> _BattleFlags { get; set; }

        [ProtoMember(8)]
        public Dictionary<int, Item> _Items { get; set; }

        [ProtoMember(9)]
        public Dictionary<int, Region> _Regions { get; set; }

        [ProtoMember(10)]
        public Dictionary<int, Mission> _Missions { get; set; }

        [ProtoMember(11)]
        public Dictionary<int, Zone> _Zones { get; set; }

        [ProtoMember(12)]
        public Dictionary<int, Ability> _Abilities { get; set; }

        [ProtoMember(13)]
        public Dictionary<int, AbilityEffect> _AbilityEffects { get; set; }

        [ProtoMember(14)]
        public Dictionary<TargetingMethods, TargetingMethod> _TargetingMethods { get; set; }

        [ProtoMember(15)]
        public Dictionary<int, GameAssetInfo> _AssetManifest { get; set; }

        [ProtoMember(16)]
        public Dictionary<CurrencyTypes, CurrencyTypeModel> _Currencies { get; set; }

        [ProtoMember(17)]
        public Dictionary<int, ShopProduct> _ShopProducts { get; set; }

        [ProtoMember(18)]
        public Dictionary<int, EmotePackage> _EmotePackages { get; set; }

        [ProtoMember(19)]
        public Dictionary<int, WorldEvent> _WorldEvents { get; set; }

        [ProtoMember(20)]
        public Dictionary<int, DailyQuest> _DailyQuests { get; set; }

        [ProtoMember(21)]
        public Dictionary<int, AllianceAchievement> _AllianceAchievements { get; set; }

        [ProtoMember(22)]
        public Dictionary<int, AllianceBoost> _AllianceBoosts { get; set; }

        [ProtoMember(23)]
        public Dictionary<int, AllianceRaid> _AllianceRaids { get; set; }

        [ProtoMember(24)]
        public Dictionary<int, AllianceRaidEncounter> _AllianceRaidEncounters { get; set; }

        [ProtoMember(25)]
        public Dictionary<int, AllianceFlagIcon> _AllianceFlagIcons { get; set; }

        [ProtoMember(26)]
        public List<Sale> _Sales { get; set; }

        [ProtoMember(27)]
        public Dictionary<int, ShopBundle> _ShopBundles { get; set; }

        [ProtoMember(28)]
        public Dictionary<int, Language> _Languages { get; set; }

        [ProtoMember(29)]
        public TimeSpan _WorldEventDuration { get; set; }

        [ProtoMember(30)]
        public TimeSpan _WorldEventDowntimeDuration { get; set; }
    }
}
