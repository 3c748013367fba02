namespace TorlaNex.MightAndMayhem.Client.Models
{
    using System;
    using System.Collections.Generic;
    using TorlaNex.MightAndMayhem.Client.Data;
    using ProtoBuf;

    /// <summary>
    /// Catalogue of game content sent as one protobuf message. Properties without a ProtoMember tag
    /// are never serialized, so after deserialization they keep the empty collections set by the
    /// constructor.
    /// </summary>
    [ProtoContract]
    public class GameDataModel
    {
        #region Methods

        public GameDataModel()
        {
            // Starts at 1; a deserialized message overwrites this only when the stream carries
            // field 1.
            this.Version = 1;
            
            this.Characters = new List<Character>();

            this.Abilities = new List<Ability>();

            this.AbilityEffects = new List<AbilityEffect>();

            // Keyed by an int; a duplicate key passed to Add throws, while the indexer replaces
            // the existing entry.
            this.Evolutions = new Dictionary<int, Evolution>();

            // The xref lists built here are not ProtoMembers, so they never reach the other side
            // and must be filled locally.
            this.EvolutionAbilities = new List<IntXrefModel>();

            this.AbilityEffectXref = new List<IntXrefModel>();

            this.Missions = new List<Mission>();

            this.MissionTeams = new List<TeamModel>();

            this.TargetMethods = new List<TargetingMethod>();

            // Regions is not created here, so it stays null unless a deserialized message supplies
            // field 8.
            this.Zones = new List<Zone>();

            this.AssetManifest = new List<GameAssetInfo>();

            this.Currencies = new List<CurrencyTypeModel>();

            this.BattleBoosts = new List<BattleBoost>();

            this.Items = new List<Item>();

            this.BattleFlags = new List<BattleFlag>();

            this.DailyRewards = new List<DailyReward>();

            this.Achievements = new List<Achievement>();

            this.Products = new List<ShopProduct>();

            this.EmotePackages = new List<EmotePackage>();

            this.CharacterSkins = new List<CharacterSkin>();

            this.WorldEvents = new List<WorldEvent>();

            this.WorldEventTeamCharactersXref = new List<IntXrefModel>();

            this.DailyQuests = new List<DailyQuest>();

            this.AllianceAchievements = new List<AllianceAchievement>();

            this.AllianceBoosts = new List<AllianceBoost>();

            this.AllianceRaids = new List<AllianceRaid>();

            this.AllianceRaidEncounters = new List<AllianceRaidEncounter>();

            this.AllianceRaidEncounterCharacterXRefs = new List<IntXrefModel>();

            this.AllianceRaidEncounterItemLootTableXRefs = new List<IntXrefModel>();

            this.AllianceRaidEncounterBoostLootTableXRefs = new List<IntXrefModel>();

            this.AllianceRaidEncounterHordeCharacterXRefs = new List<IntXrefModel>();

            this.AllianceFlagIcons = new List<AllianceFlagIcon>();
            
            // Sales and AllianceRaidDifficulties carry no ProtoMember, so they always stay local.
            this.Sales = new List<Sale>();

            this.AllianceRaidDifficulties = new List<AllianceRaidDifficulty>();

            this.ShopBundles = new List<ShopBundle>();

            this.Languages = new List<Language>();

            // TimeSpan.MinValue acts as the unset marker, because zero is a valid duration. Code
            // reading these values must check for MinValue before using it in time arithmetic, or
            // the result can overflow.
            this.WorldEventDuration = TimeSpan.MinValue;

            this.WorldEventDowntimeDuration = TimeSpan.MinValue;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Represents the game version for the data
        /// </summary>
        [ProtoMember(1)]
        public int Version { get; set; }

        /// <summary>
        /// Gets or sets the collection of characters.
        /// </summary>
        [ProtoMember(2)]
        public List<Character> Characters { get; set; }

        /// <summary>
        /// Gets or sets the abilities collection.
        /// </summary>
        [ProtoMember(4)]
        public List<Ability> Abilities { get; set; }

        /// <summary>
        /// Gets or sets the collection of ability effects.
        /// </summary>
        [ProtoMember(5)]
        public List<AbilityEffect> AbilityEffects { get; set; }

        /// <summary>
        /// Gets or sets the collection of ability effect xrefs.
        /// </summary>
        public List<IntXrefModel> AbilityEffectXref { get; set; }

        /// <summary>
        /// Gets or sets the collection of evolutions.
        /// </summary>
        public Dictionary<int, Evolution> Evolutions { get; set; }                

        /// <summary>
        /// Gets or sets for the ability to evolution xref list
        /// </summary>
        public List<IntXrefModel> EvolutionAbilities { get; set; }

        /// <summary>
        /// Gets or sets the regions.
        /// </summary>
        [ProtoMember(8)]
        public List<Region> Regions { get; set; }

        /// <summary>
        /// Gets or sets the zones.
        /// </summary>
        [ProtoMember(9)]
        public List<Zone> Zones { get; set; }

        /// <summary>
        /// Gets or sets the collection of missions.
        /// </summary>
        [ProtoMember(10)]
        public List<Mission> Missions { get; set; }

        /// <summary>
        /// Gets or sets the collection of mission teams.
        /// </summary>
        public List<TeamModel> MissionTeams { get; set; }

        /// <summary>
        /// Tags 3, 6, 7, 11, 13, 31 and 32 are unused here. Reusing one of them would make the new
        /// member clash with data from any older peer that still writes that number.
        /// </summary>
        [ProtoMember(12)]
        public List<TargetingMethod> TargetMethods { get; set; }

        /// <summary>
        /// Each tag must stay unique and fixed for its member; renumbering one breaks compatibility
        /// with data already written.
        /// </summary>
        [ProtoMember(14)]
        public List<GameAssetInfo> AssetManifest { get; set; }

        /// <summary>
        /// Gets or sets the currency types available
        /// </summary>
        [ProtoMember(15)]
        public List<CurrencyTypeModel> Currencies { get; set; }

        /// <summary>
        /// Gets or sets the collection of game boosts
        /// </summary>
        [ProtoMember(16)]
        public List<BattleBoost> BattleBoosts { get; set; }

        /// <summary>
        /// Gets or sets the collection of game items
        /// </summary>
        [ProtoMember(17)]
        public List<Item> Items { get; set; }

        /// <summary>
        /// Gets or sets the collection of battle flag items
        /// </summary>
        [ProtoMember(18)]
        public List<BattleFlag> BattleFlags { get; set; }

        /// <summary>
        /// Gets or sets the list of daily rewards.
        /// </summary>
        [ProtoMember(19)]
        public List<DailyReward> DailyRewards { get; set; }

        /// <summary>
        /// Gets or sets the list of achievements.
        /// </summary>
        [ProtoMember(20)]
        public List<Achievement> Achievements { get; set; }

        /// <summary>
        /// Gets or sets the list of purchasable products.
        /// </summary>
        [ProtoMember(21)]
        public List<ShopProduct> Products { get; set; }

        /// <summary>
        /// Gets or sets the list of emote packages.
        /// </summary>
        [ProtoMember(22)]
        public List<EmotePackage> EmotePackages { get; set; }

        /// <summary>
        /// Gets or sets the list of character skins.
        /// </summary>
        [ProtoMember(23)]
        public List<CharacterSkin> CharacterSkins { get; set; }
		
		/// <summary>
		/// Gets or sets the list of world events.
		/// </summary>
		[ProtoMember(24)]
		public List<WorldEvent> WorldEvents { get; set; }

        /// <summary>
        /// Gets or sets the list of character to team xrefs.
        /// </summary>
        public List<IntXrefModel> WorldEventTeamCharactersXref { get; set; }

        /// <summary>
        /// Gets or sets the list of daily quests.
        /// </summary>
        [ProtoMember(25)]
        public List<DailyQuest> DailyQuests { get; set; }

        /// <summary>
        /// Gets or sets the list of alliance achievements.
        /// </summary>
        [ProtoMember(26)]
        public List<AllianceAchievement> AllianceAchievements { get; set; }

        /// <summary>
        /// Gets or sets the list of alliance boosts.
        /// </summary>
        [ProtoMember(27)]
        public List<AllianceBoost> AllianceBoosts { get; set; }

        /// <summary>
        /// Gets or sets the list of alliance raids.
        /// </summary>
        [ProtoMember(28)]
        public List<AllianceRaid> AllianceRaids { get; set; }

        /// <summary>
        /// Gets or sets the list of alliance raid encounters.
        /// </summary>
        [ProtoMember(29)]
        public List<AllianceRaidEncounter> AllianceRaidEncounters { get; set; }

        /// <summary>
        /// These four raid xref lists carry no ProtoMember tag, so they never cross the wire.
        /// </summary>
        public List<IntXrefModel> AllianceRaidEncounterCharacterXRefs { get; set; }

        public List<IntXrefModel> AllianceRaidEncounterItemLootTableXRefs { get; set; }

        public List<IntXrefModel> AllianceRaidEncounterBoostLootTableXRefs { get; set; }

        public List<IntXrefModel> AllianceRaidEncounterHordeCharacterXRefs { get; set; }

        /// <summary>
        /// Gets or sets the list of alliance flag icons.
        /// </summary>
        [ProtoMember(30)]
        public List<AllianceFlagIcon> AllianceFlagIcons { get; set; }

        /// <summary>
        /// Gets or sets the list of product bundles.
        /// </summary>
        [ProtoMember(34)]
        public List<ShopBundle> ShopBundles { get; set; }

        /// <summary>
        /// Gets or sets the list of languages.
        /// </summary>
        [ProtoMember(33)]
        public List<Language> Languages { get; set; }

        /// <summary>
        /// Gets or sets the duration of selrolin battle.
        /// </summary>
        [ProtoMember(35)]
        public TimeSpan WorldEventDuration { get; set; }

        /// <summary>
        /// Gets or sets the time that selrolin battles should wait before they can be signed up again.
        /// </summary>
        [ProtoMember(36)]
        public TimeSpan WorldEventDowntimeDuration { get; set; }
        #endregion

        #region Extended Properties

        /// <summary>
        /// Not serialized; this list is only ever filled on the local side.
        /// </summary>
        public List<AllianceRaidDifficulty> AllianceRaidDifficulties { get; set;}

        public List<Sale> Sales { get; set; }

        #endregion
    }
}
