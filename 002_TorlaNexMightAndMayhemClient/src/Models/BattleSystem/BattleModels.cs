using TorlaNex.MightAndMayhem.Client.Data;
using ProtoBuf;
using System;
using System.Collections.Generic;
namespace TorlaNex.MightAndMayhem.Client.Models.BattleSystem
{
    /// <summary>
    /// Serialized with protobuf-net. Field numbers are the wire contract with the server, so
    /// existing numbers must not be reused or renumbered; gaps such as 4 and 8 stay unused.
    /// </summary>
    [ProtoContract]
    public class BattleTeamModel
    {
        /// <summary>
        /// ID of the account which owns this team.
        /// </summary>
        [ProtoMember(1)]
        public int Owner { get; set; }
        /// <summary>
        /// Listing of characters belonging to this team.
        /// </summary>
        [ProtoMember(2)]
        public List<BattleCharacterModel> Characters { get; set; }
        /// <summary>
        /// Allowable number of characters the team can have on the field at one time.
        /// </summary>
        [ProtoMember(3)]
        public int MaximumActiveCharacters;
        /// <summary>
        /// How many horde enemies remain for the team.
        /// </summary>
        [ProtoMember(5)]
        public int HordeCounter { get; set; }
        /// <summary>
        /// Any transforms this team may have available.
        /// </summary>
        [ProtoMember(6)]
        public List<BattleCharacterModel> Transforms { get; set; }
        /// <summary>
        /// List of things the team is "up against" in a horde style battle.
        /// </summary>
        [ProtoMember(7)]
        public List<BattleCharacterModel> HordeCharacters { get; set; }

        /// <summary>
        /// Role of owner in this battle.
        /// </summary>
        [ProtoMember(9)]
        public TeamRoles Role { get; set; }

        /// <summary>
        /// Calculates the "Level" of this team.
        /// </summary>
        [ProtoIgnore]
        public int TeamLevel
        {
            // Integer average of character levels, truncated toward zero. Levels 5, 6 and 6 total
            // 17, and 17 / 3 gives 5, not 6.
            get
            {
                // An empty or null roster yields level 0 instead of a divide-by-zero.
                if (Characters == null || Characters.Count == 0)
                    return 0;
                int total = 0;
                foreach (BattleCharacterModel character in Characters)
                {
                    // Assumes no null entries in Characters; a null character throws here.
                    total += character.Level;
                }
                return (total / Characters.Count);
            }
        }

        /// <summary>
        /// Calcualtes a base power rating for the team based on average level.
        /// </summary>
        [ProtoIgnore]
        public int TeamPowerRating
        {
            get
            {
                // Derived from the average level only, so two teams with the same average get the
                // same rating whatever their size.
                return TorlaNex.MightAndMayhem.Client.Data.Character.CalculateBasePower(this.TeamLevel);
            }
        }

        /// <summary>
        /// Calcualtes a base health rating for the team based on average level.
        /// </summary>
        [ProtoIgnore]
        public int TeamHealthRating
        {
            get
            {
                return TorlaNex.MightAndMayhem.Client.Data.Character.CalculateBaseHealth(this.TeamLevel);
            }
        }
        #region Constructors
        /// <summary>
        /// Create a default set.
        /// </summary>
        public BattleTeamModel()
        {
            // Three is the default number of characters on the field at one time. A deserialized
            // team keeps this value when field 3 is absent from the message.
            this.MaximumActiveCharacters = 3;
            // The lists start empty so that Duplicate and TeamLevel can enumerate them without
            // null checks.
            this.Characters = new List<BattleCharacterModel>();
            this.Transforms = new List<BattleCharacterModel>();
            this.HordeCharacters = new List<BattleCharacterModel>();
        }
        #endregion
        #region Methods
        /// <summary>
        /// Deep copy: every character in the three lists is copied through Duplicate(false), so
        /// changes to the copy do not reach this team. A null list throws here.
        /// </summary>
        public BattleTeamModel Duplicate()
        {
            BattleTeamModel model = new BattleTeamModel();
            model.Owner = this.Owner;
            model.MaximumActiveCharacters = this.MaximumActiveCharacters;
            model.HordeCounter = this.HordeCounter;
            model.Role = this.Role;
            model.Characters = new List<BattleCharacterModel>();
            foreach (BattleCharacterModel c in this.Characters)
                model.Characters.Add(c.Duplicate(false));
            model.Transforms = new List<BattleCharacterModel>();
            foreach (BattleCharacterModel c in this.Transforms)
                model.Transforms.Add(c.Duplicate(false));
            model.HordeCharacters = new List<BattleCharacterModel>();
            foreach (BattleCharacterModel c in this.HordeCharacters)
                model.HordeCharacters.Add(c.Duplicate(false));
            return model;
        }
        #endregion
    }

    /// <summary>
    /// Battle-specific account data wrapper for users and AIs.
    /// </summary>
    [ProtoContract]
    public class BattleAccountModel
    {
        /// <summary>
        /// Name of the user or AI account.
        /// </summary>
        [ProtoMember(1)]
        public string Name { get; set; }
        /// <summary>
        /// Accounts ID used for lookup.
        /// </summary>
        [ProtoMember(2)]
        public int ID { get; set; }
        /// <summary>
        /// Team of characters assigned to the account.
        /// </summary>
        [ProtoMember(4)]
        public BattleTeamModel Team { get; set; }
        /// <summary>
        /// True if this account data belongs to an AI character.
        /// </summary>
        [ProtoMember(5)]
        public bool IsBot { get; set; }
        /// <summary>
        /// Level of the player who owns this account.
        /// </summary>
        [ProtoMember(6)]
        public int AccountLevel { get; set; }
        /// <summary>
        /// ID of the boost, if any, selected by this account.
        /// </summary>
        [ProtoMember(7)]
        public int BattleBoostID { get; set; }
        /// <summary>
        /// Flag attributed to this account.
        /// </summary>
        [ProtoMember(8)]
        public int BattleFlagID { get; set; }
        /// <summary>
        /// Trophies owned by the player.
        /// </summary>
        [ProtoMember(9)]
        public int Trophies { get; set; }
        /// <summary>
        /// Arena rating for the player.
        /// </summary>
        [ProtoMember(10)]
        public int Rating { get; set; }
        /// <summary>
        /// True if the battle boost is consumed by participating in the battle.
        /// </summary>
        [ProtoMember(11)]
        public bool BattleBoostConsumed { get; set; }
        /// <summary>
        /// Bank of all the AP stored by the player.
        /// </summary>
        [ProtoMember(13)]
        public int StoredAP { get; set; }
        /// <summary>
        /// To determine team affiliation.
        /// </summary>
        [ProtoMember(14)]
        public int AllyId { get; set; }
        /// <summary>
        /// Levels at which the AI will take predefined actions in battle.
        /// </summary>
        [ProtoMember(15)]
        public AITypes AIType { get; set; }

        /// <summary>
        /// Copied by Duplicate along with Name.
        /// </summary>
        [ProtoMember(16)]
        public int NameLanguageId { get; set; }

        /// <summary>
        /// List of boosts the player has consumed.
        /// </summary>
        [ProtoMember(17)]
        public List<int> BattleBoostsConsumed { get; set; }

        /// <summary>
        /// Number of times this player has been revived in the current battle.
        /// </summary>
        [ProtoMember(18)]
        public int RevivesThisBattle { get; set; }

        /// <summary>
        /// Copied by Duplicate along with the other bot fields.
        /// </summary>
        [ProtoMember(19)]
        public int UniqueBotId { get; set; }

        #region Constructors
        /// <summary>
        /// Starts with an empty list so Duplicate can enumerate it even when the server sends no
        /// consumed boosts.
        /// </summary>
        public BattleAccountModel() { this.BattleBoostsConsumed = new List<int>(); }
        #endregion

        #region Methods
        /// <summary>
        /// Deep copy of the account. Team is duplicated, so a null Team throws here. The
        /// consumed-boost list is rebuilt entry by entry, so the copy owns its own list.
        /// </summary>
        public BattleAccountModel Duplicate()
        {
            BattleAccountModel model = new BattleAccountModel();
            model.Name = this.Name;
            model.ID = this.ID;
            model.Team = this.Team.Duplicate();
            model.IsBot = this.IsBot;
            model.AccountLevel = this.AccountLevel;
            model.BattleBoostID = this.BattleBoostID;
            model.BattleFlagID = this.BattleFlagID;
            model.Trophies = this.Trophies;
            model.Rating = this.Rating;
            model.BattleBoostConsumed = this.BattleBoostConsumed;
            model.StoredAP = this.StoredAP;
            model.AllyId = this.AllyId;
            model.AIType = this.AIType;
            model.NameLanguageId = this.NameLanguageId;
            model.RevivesThisBattle = this.RevivesThisBattle;
            model.UniqueBotId = this.UniqueBotId;
            model.BattleBoostsConsumed = new List<int>();
            foreach (int bb in this.BattleBoostsConsumed)
                model.BattleBoostsConsumed.Add(bb);
            return model;
        }
        #endregion
    }

    /// <summary>
    /// Holds the full state of one battle; Duplicate copies it for independent use.
    /// </summary>
    [ProtoContract]
    public class BattleDataModel
    {
        /// <summary>
        /// ID for asynchronous lookup of this battle instance.
        /// </summary>
        [ProtoMember(1)]
        public System.Guid BattleGuid { get; set; }
        /// <summary>
        /// ID of the mission asscociated with this battle
        /// </summary>
        [ProtoMember(2)]
        public int MissionID { get; set; }
        /// <summary>
        /// Difficulty of encounter.
        /// </summary>
        [ProtoMember(3)]
        public int Difficulty { get; set; }
        /// <summary>
        /// Account information for users and enemys of the battle.
        /// </summary>
        [ProtoMember(4)]
        public Dictionary<int, BattleAccountModel> Players { get; set; }
        /// <summary>
        /// ID of a RandomSeed generated on the server and passed to the client for reproducing battle results.
        /// </summary>
        [ProtoMember(5)]
        public int Seed { get; set; }
        /// <summary>
        /// Name of the component prefab obtained from AssetBundleID for battle generation.
        /// </summary>
        [ProtoMember(6)]
        public string PrefabName { get; set; }
        /// <summary>
        /// AssetBundle ID in which to locate all prefabs.
        /// </summary>
        [ProtoMember(7)]
        public int AssetBundleID { get; set; }
        /// <summary>
        /// Type of battle being fought.
        /// </summary>
        [ProtoMember(8)]
        public BattleTypes BattleType { get; set; }
        /// <summary>
        /// AP Starting Value.
        /// </summary>
        [ProtoMember(9)]
        public int StartingAP { get; set; }
        /// <summary>
        /// AP Gained per round.
        /// </summary>
        [ProtoMember(10)]
        public int APPerRound { get; set; }
        /// <summary>
        /// Upper bound on AP; the default is 10.
        /// </summary>
        [ProtoMember(11)]
        public int APLimit { get; set; }
        /// <summary>
        /// Current round number.
        /// </summary>
        [ProtoMember(12)]
        public int CurrentRoundNumber { get; set; }
        /// <summary>
        /// Current battle turn number.
        /// </summary>
        [ProtoMember(13)]
        public int CurrentTurnNumber { get; set; }
        /// <summary>
        /// Current AP held by the player whose turn it is.
        /// </summary>
        [ProtoMember(14)]
        public int CurrentAP { get; set; }
        /// <summary>
        /// Maximum number of rounds for a battle.
        /// </summary>
        [ProtoMember(15)]
        public int RoundLimit { get; set; }
        /// <summary>
        /// AccoutId for the team of the owner whose turn it is.
        /// </summary>
        [ProtoMember(16)]
        public int ActiveTeamId { get; set; }
        /// <summary>
        /// counter to keep track of where we are in RNG to have a repeatable battle.
        /// </summary>
        [ProtoMember(17)]
        public int RNGCounter { get; set; }
        /// <summary>
        /// Battle Builder variable.  If true, a shot clock is imposed on players on pvp maps
        /// </summary>
        [ProtoMember(18)]
        public bool HasShotClock { get; set; }

        #region Constructors
        /// <summary>
        /// Defaults: MissionID -1, one AP per round, an AP limit of 10 and 1000 rounds. A field
        /// missing from a message keeps these values.
        /// </summary>
        public BattleDataModel()
        {
            this.MissionID = -1;
            this.APPerRound = 1;
            this.APLimit = 10;
            this.RoundLimit = 1000;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Players is rebuilt keyed by each account's ID rather than by its original dictionary
        /// key. If two accounts share an ID, Add throws.
        /// </summary>
        public BattleDataModel Duplicate()
        {
            BattleDataModel model = new BattleDataModel();
            model.BattleGuid = this.BattleGuid;
            model.MissionID = this.MissionID;
            model.Difficulty = this.Difficulty;
            model.Players = new Dictionary<int, BattleAccountModel>();
            // Players must not be null here, even though GetAccountModel tolerates null.
            foreach (BattleAccountModel a in this.Players.Values)
                model.Players.Add(a.ID, a.Duplicate());
            model.Seed = this.Seed;
            model.PrefabName = this.PrefabName;
            model.AssetBundleID = this.AssetBundleID;
            model.BattleType = this.BattleType;
            model.StartingAP = this.StartingAP;
            model.APPerRound = this.APPerRound;
            model.APLimit = this.APLimit;
            model.CurrentRoundNumber = this.CurrentRoundNumber;
            model.CurrentTurnNumber = this.CurrentTurnNumber;
            model.CurrentAP = this.CurrentAP;
            model.RoundLimit = this.RoundLimit;
            model.ActiveTeamId = this.ActiveTeamId;
            model.RNGCounter = this.RNGCounter;
            model.HasShotClock = this.HasShotClock;
            return model;
        }

        /// <summary>
        /// convenience method so we don't just use the dictionary everywhere
        /// </summary>
        /// <param name="accountId"></param>
        /// <returns></returns>
        public BattleAccountModel GetAccountModel(int accountId)
        {
            // Returns null both when Players is null and when the ID is absent, so callers cannot
            // tell the two cases apart.
            if (this.Players == null)
                return null;
            if (this.Players.ContainsKey(accountId))
                return this.Players[accountId];
            return null;
        }

        /// <summary>
        /// Averages the levels of every character on every other account, allies included, since
        /// accounts are skipped only by matching ID.
        /// </summary>
        public int GetAverageEnemyLevelForAccount(int accountId)
        {
            // Float sums let Convert.ToInt32 round to the nearest value, using banker's rounding.
            // Levels 4 and 5 average 4.5, which returns 4; levels 5 and 6 average 5.5, which
            // returns 6.
            float tempCount = 0;
            float tempAverageLevel = 0;
            foreach (BattleAccountModel account in this.Players.Values)
            {
                if (account.ID == accountId)
                    continue;
                foreach (BattleCharacterModel c in account.Team.Characters)
                {
                    tempCount++;
                    tempAverageLevel += c.Level;
                }
            }
            // Returns 0 when no other characters exist or when all their levels are zero.
            if (tempCount == 0 || tempAverageLevel == 0)
                return 0;
            return Convert.ToInt32(tempAverageLevel / tempCount);
        }
        #endregion

        /// <summary>
        /// Sudden death applies only to Arena, Draft and Duel battles, and starts at round 10.
        /// </summary>
        [ProtoIgnore]
        public bool IsSuddenDeath
        {
            get { return ((this.BattleType == BattleTypes.Arena || this.BattleType == BattleTypes.Draft || this.BattleType == BattleTypes.Duel)
                && this.CurrentRoundNumber >= 10); }
        }

        /// <summary>
        /// Returns the account ID of the sole team still standing, or 0 while two or more are
        /// alive.
        /// </summary>
        [ProtoIgnore]
        public int WinnerId
        {
            get
            {
                if (this.Players == null || this.Players.Count == 0)
                    return 0;

                List<int> alivePlayers = new List<int>();
                foreach (BattleAccountModel account in this.Players.Values)
                {
                    // Accounts with no team, or with an empty roster, never count as alive, even
                    // if horde enemies remain.
                    if (account.Team == null)
                        continue;
                    if (account.Team.Characters == null || account.Team.Characters.Count == 0)
                        continue;
                    bool isAlive = false;
                    foreach (BattleCharacterModel bc in account.Team.Characters)
                    {
                        if (bc.IsDead == false)
                        {
                            isAlive = true;
                            break;
                        }
                    }
                    // A team with horde enemies left stays alive even when all its characters are
                    // dead.
                    if (account.Team.HordeCounter > 0)
                        isAlive = true;
                    if (isAlive)
                    {
                        alivePlayers.Add(account.ID);
                    }
                }
                // When every team is eliminated, the team whose turn it is wins.
                if (alivePlayers.Count == 1)
                {
                    return alivePlayers[0];
                }
                else if (alivePlayers.Count == 0)
                {
                    // Throws if ActiveTeamId is not a key in Players.
                    return this.Players[this.ActiveTeamId].ID;
                }

                return 0;
            }
        }
    }
    #region Battle Action Models

    /// <summary>
    /// Sent to ask the server to start a battle. Team lists the chosen characters by Guid.
    /// </summary>
    [ProtoContract]
    public class StartBattleRequestModel
    {
        [ProtoMember(1)]
        public BattleTypes BattleType { get; set; }
        [ProtoMember(2)]
        public int BattleBoostID { get; set; }
        [ProtoMember(3)]
        public List<Guid> Team { get; set; }
        [ProtoMember(4)]
        public int Difficulty { get; set; }
        [ProtoMember(5)]
        public int MissionID { get; set; }
        /// <summary>
        /// Only used in Duel Battles
        /// </summary>
        [ProtoMember(6)]
        public Guid DuelId { get; set; }
        [ProtoMember(7)]
        public TeamRoles Role { get; set; }

        /// <summary>
        /// Team starts empty so the caller can add characters to it directly.
        /// </summary>
        public StartBattleRequestModel()
        {
            this.Team = new List<Guid>();
        }
    }

    /// <summary>
    /// Draft variant of the start request. Here the team is given as int IDs rather than Guids.
    /// </summary>
    [ProtoContract]
    public class StartDraftBattleRequestModel
    {
        [ProtoMember(1)]
        public int BattleBoostID { get; set; }
        [ProtoMember(2)]
        public List<int> Team { get; set; }

        public StartDraftBattleRequestModel()
        {
            this.Team = new List<int>();
        }
    }

    /// <summary>
    /// Duel request exchanged between the source and target accounts; DuelStatus tracks its
    /// progress.
    /// </summary>
    [ProtoContract]
    public class DuelRequestModel
    {
        [ProtoMember(1)]
        public Guid DuelId { get; set; }
        [ProtoMember(2)]
        public DuelStates DuelStatus { get; set; }
        [ProtoMember(3)]
        public int SourceID { get; set; }
        [ProtoMember(4)]
        public int TargetID { get; set; }
        [ProtoMember(5)]
        public string SourceName { get; set; }
        [ProtoMember(6)]
        public string TargetName { get; set; }
        [ProtoMember(7)]
        public int SourceLanguageId { get; set; }
        [ProtoMember(8)]
        public int TargetLanguageId { get; set; }
    }

    /// <summary>
    /// A health change that is kept on a target character, identified by its battle Guid.
    /// </summary>
    [ProtoContract]
    public class PersistedCharacterHealthModification
    {
        [ProtoMember(1)]
        public string SourceName { get; set; }
        [ProtoMember(2)]
        public Guid TargetCharacterBattleId { get; set; }
        [ProtoMember(3)]
        public int DamageAmount { get; set; }
        [ProtoMember(4)]
        public int SourceId { get; set; }
        [ProtoMember(5)]
        public int SourceNameLanguageId { get; set; }
    }

    [ProtoContract]
    public class HordeCharacterDefeatedModel
    {
        [ProtoMember(1)]
        public string SourceName { get; set; }
        [ProtoMember(2)]
        public int SourceId { get; set; }
        [ProtoMember(3)]
        public int SourceNameLanguageId { get; set; }
    }

    /// <summary>
    /// Field numbers begin at 3; the lower numbers are not used.
    /// </summary>
    [ProtoContract]
    public class RemoteAccountStatusModel
    {
        [ProtoMember(3)]
        public bool IsConnected { get; set; }
        [ProtoMember(4)]
        public BattleAccountModel AccountData { get; set; }
        [ProtoMember(5)]
        public int EnemiesDefeated { get; set; }
    }
    #endregion

    /// <summary>
    /// One entry in the battle log. Public fields are serialized the same way as properties.
    /// </summary>
    [ProtoContract]
    public class BattleEvent
    {
        [ProtoMember(1)]
        public BattleEventTypes EventType;
        [ProtoMember(2)]
        public int SourceAccount;
        [ProtoMember(3)]
        public Guid SourceCharacter;
        [ProtoMember(4)]
        public Guid TargetCharacter;
        [ProtoMember(5)]
        public int ActionId;
    }

    /// <summary>
    /// Top-level state sent over the wire: the battle data, the results, and the ordered list of
    /// events.
    /// </summary>
    [ProtoContract]
    public class BattleState
    {
        public BattleState()
        {
            this.BattleEvents = new List<BattleEvent>();
        }

        [ProtoMember(1)]
        public BattleDataModel BattleData { get; set; }
        [ProtoMember(2)]
        public BattleResultsModel BattleResults { get; set; }
        [ProtoMember(3)]
        public List<BattleEvent> BattleEvents { get; set; }
        [ProtoMember(4)]
        public bool BattleStarted { get; set; }
        [ProtoMember(5)]
        public bool BattleEnded { get; set; }


        /// <summary>
        /// Events are appended in order. The list is only non-null if the setter has not replaced
        /// it with null.
        /// </summary>
        public void AddEvent(BattleEvent action)
        {
            this.BattleEvents.Add(action);
        }

    }

    [ProtoContract]
    public class BattleResultsModel
    {
        public BattleResultsModel()
        {
            this.Players = new List<BattleResultsAccountModel>();
        }

        [ProtoMember(1)]
        public Guid BattleGuid { get; set; }
        [ProtoMember(2)]
        public BattleTypes BattleType { get; set; }
        [ProtoMember(3)]
        public int Rounds { get; set; }
        [ProtoMember(4)]
        public int MissionID { get; set; }
        [ProtoMember(5)]
        public int Difficulty { get; set; }
        [ProtoMember(6)]
        public List<BattleResultsAccountModel> Players { get; set; }

        /// <summary>
        /// Linear search by Id. Returns null when the list is null or empty, or when no entry
        /// matches.
        /// </summary>
        public BattleResultsAccountModel GetAccountModel(int accountId)
        {
            if (this.Players == null || this.Players.Count < 1)
                return null;
            foreach (BattleResultsAccountModel account in this.Players)
                if (account.Id == accountId)
                    return account;
            return null;
        }
    }

    [ProtoContract]
    public class BattleResultsAccountModel
    {
        /// <summary>
        /// The lists start empty so that results can be added without null checks.
        /// </summary>
        public BattleResultsAccountModel()
        {
            this.BoostsConsumed = new List<int>();
            this.Losses = new List<Guid>();
            this.Rewards = new List<BattleRewardModel>();
        }

        [ProtoMember(1)]
        public int Id { get; set; }
        [ProtoMember(2)]
        public string Name { get; set; }
        [ProtoMember(3)]
        public bool Victory { get; set; }
        [ProtoMember(4)]
        public bool BoostConsumed { get; set; }
        [ProtoMember(5)]
        public int TrophyAdjustment { get; set; }
        [ProtoMember(6)]
        public int BonusLoot { get; set; }
        [ProtoMember(7)]
        public List<Guid> Losses { get; set; }
        [ProtoMember(9)]
        public bool Processed { get; set; }
        [ProtoMember(10)]
        public int NameLanguageId { get; set; }
        [ProtoMember(11)]
        public int AutoBoostAmount { get; set; }
        [ProtoMember(12)]
        public List<BattleRewardModel> Rewards { get; set; }
        [ProtoMember(13)]
        public List<int> BoostsConsumed { get; set; }
        [ProtoMember(14)]
        public int AmountWagered { get; set; }
    }

    [ProtoContract]
    public class BattleRewardModel
    {
        [ProtoMember(1)]
        public int RewardId { get; set; }
        [ProtoMember(2)]
        public TreasureChest RewardChest { get; set; }
    }

    /// <summary>
    /// A valid set of battle parameters.  Used for evaluation.
    /// </summary>
    [ProtoContract]
    public class BattleOption
    {
        /// <summary>
        /// Ability Id associated with this option.
        /// </summary>
        [ProtoMember(1)]
        public int AbilityId { get; set; }
        /// <summary>
        /// Source of the action being taken.
        /// </summary>
        [ProtoMember(2)]
        public Guid SourceId { get; set; }
        /// <summary>
        /// Target of the ability.
        /// </summary>
        [ProtoMember(3)]
        public Guid TargetId { get; set; }
        /// <summary>
        /// Evaluation score for this option. It is left at zero by the constructors.
        /// </summary>
        [ProtoMember(4)]
        public int Score { get; set; }

        #region Contructors
        /// <summary>
        /// Parameterless constructor for protobuf-net deserialization.
        /// </summary>
        public BattleOption() { }
        /// <summary>
        /// Use this overload for abilities that take no target; TargetId is set to Guid.Empty.
        /// </summary>
        public BattleOption(int abilityId, Guid sourceId)
        {
            this.AbilityId = abilityId;
            this.SourceId = sourceId;
            this.TargetId = Guid.Empty;
        }
        public BattleOption(int abilityId, Guid sourceId, Guid targetId)
        {
            this.AbilityId = abilityId;
            this.SourceId = sourceId;
            this.TargetId = targetId;
        }
        #endregion
    }
}
