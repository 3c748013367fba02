// Part of the game's server stand-in (stubs/GameServer): the alliance raid ops (begin a raid, its encounters' battles, the damage to the horde and the boss kept across members' battles, the raid's reward), pushed to the alliance's other members' connections.
using System;
using System.Collections.Generic;
using System.Linq;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.Network.Models;

namespace GameServer
{
    /// <summary>
    /// A raid runs its encounters in their progression order; no client op starts an encounter,
    /// so the raid begins with its first one under way and each next one starts as the one before
    /// is beaten. Each member's battle against the encounter takes from what is left of it: the
    /// horde's count falls by each defeated horde character, the boss keeps the damage it took.
    /// </summary>
    public partial class OpHandlers
    {
        /// <summary>The most characters of a horde that stand in a battle at once.</summary>
        private const int HordeFrontLine = 3;

        partial void AddAllianceRaidHandlers()
        {
            _handlers.Add(GameClientOps.RequestBeginAllianceRaid, RequestBeginAllianceRaid);
            _handlers.Add(GameClientOps.RequestStartAllianceRaidEncounterBattle, RequestStartAllianceRaidEncounterBattle);
            _handlers.Add(GameClientOps.HordeCharacterDefeated, HordeCharacterDefeated);
            _handlers.Add(GameClientOps.PersistedCharacterHealthModified, PersistedCharacterHealthModified);
            _handlers.Add(GameClientOps.RequestRemoteAccountStatuses, RequestRemoteAccountStatuses);
            _handlers.Add(GameClientOps.RequestAllianceReward, RequestAllianceReward);
            _handlers.Add(GameClientOps.NotifyAllianceRewardClaimed, NotifyAllianceRewardClaimed);
        }

        /// <summary>
        /// The payload is { raid id, difficulty }. A captain or the leader begins it, with no raid
        /// under way, the difficulty open and the raid off its cooldown; its gold cost comes from
        /// the vault.
        /// </summary>
        private void RequestBeginAllianceRaid(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            int[] request = Read<int[]>(op);
            AllianceData alliance = AllianceOf(connection);
            AllianceRaid raid;
            if (request == null || request.Length < 2 || !IsOfficer(connection, alliance) || alliance.ActiveRaid != null
                || !_gameData.Metadata._AllianceRaids.TryGetValue(request[0], out raid) || !alliance.IsRaidDifficultyUnlocked(raid.Id, request[1]))
                return;
            DateTime cooldownStart;
            int cost = raid.GetGoldCost(request[1]);
            if ((alliance.RaidCooldowns.TryGetValue(raid.Id, out cooldownStart) && (DateTime.UtcNow - cooldownStart).TotalSeconds <= raid.CooldownTime)
                || alliance.StoredGold < cost)
                return;

            alliance.StoredGold -= cost;
            alliance.ActiveRaid = new AllianceRaidData { Id = raid.Id, Difficulty = request[1], CompletedEncounters = new List<int>() };
            StartNextEncounter(alliance);
            AnswerMembers(alliance, connection, op, answers, GameServerOps.GuildGoldStorageModified, alliance.StoredGold);
            AnswerMembers(alliance, connection, op, answers, GameServerOps.GuildRaidStarted, alliance.ActiveRaid);
        }

        /// <summary>
        /// The encounter of the stage after the raid's current one: a horde at its full size, or
        /// the boss at full health, at the raid's level. False when none is left.
        /// </summary>
        private bool StartNextEncounter(AllianceData alliance)
        {
            AllianceRaidData raid = alliance.ActiveRaid;
            AllianceRaidEncounter encounter = _gameData.Metadata._AllianceRaids[raid.Id].Encounters
                .Select(id => _gameData.Metadata._AllianceRaidEncounters[id])
                .FirstOrDefault(e => e.ProgressionOrder == raid.CurrentStage + 1);
            if (encounter == null)
                return false;

            int level = _gameData.Metadata._AllianceRaids[raid.Id].GetRaidLevel(raid.Difficulty);
            raid.ActiveEncounter = new AllianceRaidEncounterData
            {
                Id = encounter.Id,
                Difficulty = raid.Difficulty,
                StartTime = DateTime.UtcNow,
                HasStarted = true,
                HordeLevel = level,
                MemberContributions = new Dictionary<int, float>(),
            };
            if (encounter.BattleType == BattleTypes.Boss)
            {
                raid.ActiveEncounter.ActiveCharacters = encounter.Characters.Select(id =>
                {
                    BattleCharacterModel boss = BattleCharacter(id, level, 1, null);
                    boss.IsPersisted = true;
                    return boss;
                }).ToList();
            }
            else
            {
                raid.ActiveEncounter.HordeCounter = encounter.HordeSize;
                raid.ActiveEncounter.MaxActiveCharacters = HordeFrontLine;
            }
            return true;
        }

        /// <summary>
        /// The team against the active encounter: the horde with as many characters standing as
        /// are left of it (at most a front line), or the boss with the damage it has taken.
        /// </summary>
        private void RequestStartAllianceRaidEncounterBattle(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            var request = Read<StartBattleRequestModel>(op);
            AllianceData alliance = AllianceOf(connection);
            if (alliance == null || alliance.ActiveRaid == null || alliance.ActiveRaid.ActiveEncounter == null)
                return;
            AccountData account = connection.Account.Data.account;
            AllianceRaidEncounterData active = alliance.ActiveRaid.ActiveEncounter;
            AllianceRaidEncounter encounter = _gameData.Metadata._AllianceRaidEncounters[active.Id];

            var player = new BattleAccountModel
            {
                ID = account.AccountID,
                Name = account.DisplayName,
                NameLanguageId = account.DisplayNameLanguageId,
                AccountLevel = account.PlayerLevel,
                BattleBoostID = request.BattleBoostID,
                BattleFlagID = account.ActiveBattleFlagID,
                AllyId = alliance.AllianceId,
                AIType = AITypes.Smart,
                Team = new BattleTeamModel { Owner = account.AccountID, Role = request.Role },
            };
            player.Team.Characters.AddRange(TeamCharacters(account, request.Team));
            if (player.Team.Characters.Count == 0)
                return;

            // The encounter's side is the battle's only computer side; the client finds it by id -1.
            var enemy = new BattleAccountModel
            {
                ID = -1,
                Name = encounter.Name,
                AccountLevel = active.HordeLevel,
                BattleFlagID = encounter.BattleFlagId,
                IsBot = true,
                AIType = AITypes.Smart,
                Team = new BattleTeamModel { Owner = -1 },
            };
            bool boss = encounter.BattleType == BattleTypes.Boss;
            if (boss)
            {
                enemy.Team.Characters.AddRange(active.ActiveCharacters.Select(c => c.Duplicate()));
            }
            else
            {
                enemy.Team.HordeCounter = active.HordeCounter;
                enemy.Team.MaximumActiveCharacters = active.MaxActiveCharacters;
                enemy.Team.HordeCharacters = encounter.HordeCharacters.Select(id => BattleCharacter(id, active.HordeLevel, 1, null)).ToList();
                for (int i = 0; i < Math.Min(active.HordeCounter, active.MaxActiveCharacters); i++)
                {
                    enemy.Team.Characters.Add(BattleCharacter(encounter.Characters[i % encounter.Characters.Count], active.HordeLevel, 1, null));
                }
            }
            if (!active.MemberContributions.ContainsKey(account.AccountID))
                active.MemberContributions[account.AccountID] = 0f;

            StartBattle(connection, op, answers, new BattleState
            {
                BattleData = new BattleDataModel
                {
                    BattleGuid = Guid.NewGuid(),
                    BattleType = boss ? BattleTypes.BossEncounter : BattleTypes.HordeEncounter,
                    MissionID = encounter.Id,
                    Difficulty = active.Difficulty,
                    Seed = _battleRandom.Next(1, 1000000),
                    PrefabName = encounter.EnvironmentPrefab,
                    ActiveTeamId = player.ID,
                    Players = new Dictionary<int, BattleAccountModel> { { player.ID, player }, { enemy.ID, enemy } },
                },
            });
        }

        /// <summary>
        /// The members of the alliance, other than the asker, in a battle against its active
        /// encounter, with that battle.
        /// </summary>
        private IEnumerable<KeyValuePair<StandInAccount, BattleState>> EncounterBattles(AllianceData alliance, Connection asker)
        {
            foreach (int accountId in alliance.Members.Keys)
            {
                StandInAccount member = _accounts.ById(accountId);
                BattleState battle;
                if (member != asker.Account && _battles.TryGetValue(member, out battle)
                    && (battle.BattleData.BattleType == BattleTypes.HordeEncounter || battle.BattleData.BattleType == BattleTypes.BossEncounter))
                    yield return new KeyValuePair<StandInAccount, BattleState>(member, battle);
            }
        }

        /// <summary>
        /// A horde character fell in the asker's battle (which has counted it down itself): the
        /// horde has one fewer left; the members fighting it hear of it in their battles, and all
        /// members in the raid's state. The horde's last one beats the encounter.
        /// </summary>
        private void HordeCharacterDefeated(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            AllianceData alliance = AllianceOf(connection);
            if (alliance == null || alliance.ActiveRaid == null || alliance.ActiveRaid.ActiveEncounter == null)
                return;
            AllianceRaidEncounterData active = alliance.ActiveRaid.ActiveEncounter;
            if (_gameData.Metadata._AllianceRaidEncounters[active.Id].BattleType != BattleTypes.Horde || active.HordeCounter <= 0)
                return;

            AccountData account = connection.Account.Data.account;
            active.HordeCounter--;
            active.MemberContributions[account.AccountID] = active.MemberContributions.TryGetValue(account.AccountID, out float done) ? done + 1 : 1;
            var defeated = new HordeCharacterDefeatedModel { SourceId = account.AccountID, SourceName = account.DisplayName, SourceNameLanguageId = account.DisplayNameLanguageId };
            foreach (var fighting in EncounterBattles(alliance, connection).ToList())
                Push(fighting.Key, GameServerOps.CharactersDefeated, defeated);

            if (active.HordeCounter <= 0)
                CompleteEncounter(alliance, connection, op, answers);
            else
                AnswerMembers(alliance, connection, op, answers, GameServerOps.GuildRaidEncounterResultsReceived, alliance.ActiveRaid);
        }

        /// <summary>
        /// The boss took damage (or healing, as a negative amount) in the asker's battle; it
        /// keeps it for every later battle. The members fighting it now hear of it in their
        /// battles, and all members in the raid's state. Its health run out beats the encounter.
        /// </summary>
        private void PersistedCharacterHealthModified(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            var modification = Read<PersistedCharacterHealthModification>(op);
            AllianceData alliance = AllianceOf(connection);
            if (modification == null || alliance == null || alliance.ActiveRaid == null || alliance.ActiveRaid.ActiveEncounter == null
                || alliance.ActiveRaid.ActiveEncounter.ActiveCharacters == null)
                return;
            AllianceRaidEncounterData active = alliance.ActiveRaid.ActiveEncounter;
            BattleCharacterModel boss = active.ActiveCharacters.FirstOrDefault(c => c.BattleCharacterGuid == modification.TargetCharacterBattleId);
            if (boss == null || boss.IsDead)
                return;

            AccountData account = connection.Account.Data.account;
            int before = boss.CurrentHealth;
            boss.HealthMod = Math.Max(-boss.Health, Math.Min(0, boss.HealthMod - modification.DamageAmount));
            active.MemberContributions[account.AccountID] = (active.MemberContributions.TryGetValue(account.AccountID, out float done) ? done : 0) + Math.Max(0, before - boss.CurrentHealth);
            modification.SourceId = account.AccountID;
            modification.SourceName = account.DisplayName;
            modification.SourceNameLanguageId = account.DisplayNameLanguageId;
            foreach (var fighting in EncounterBattles(alliance, connection).ToList())
                Push(fighting.Key, GameServerOps.CharactersDamaged, modification);

            if (active.ActiveCharacters.All(c => c.IsDead))
                CompleteEncounter(alliance, connection, op, answers);
            else
                AnswerMembers(alliance, connection, op, answers, GameServerOps.GuildRaidEncounterResultsReceived, alliance.ActiveRaid);
        }

        /// <summary>
        /// The encounter goes into the raid log with each member's share; the members still
        /// fighting it have their battles won for them; the next encounter starts, or after the
        /// last the raid is complete.
        /// </summary>
        private void CompleteEncounter(AllianceData alliance, Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            AllianceRaidData raid = alliance.ActiveRaid;
            AllianceRaidEncounterData active = raid.ActiveEncounter;
            if (alliance.CompletedEncounters == null)
                alliance.CompletedEncounters = new List<AllianceRaidEncounterLogData>();
            alliance.CompletedEncounters.Add(new AllianceRaidEncounterLogData
            {
                InstanceId = Guid.NewGuid(),
                EncounterId = active.Id,
                Difficulty = active.Difficulty,
                Victory = true,
                StartTime = active.StartTime,
                EndTime = DateTime.UtcNow,
                MemberContributions = new Dictionary<int, float>(active.MemberContributions),
                MemberRevives = new Dictionary<int, int>(),
            });
            foreach (var fighting in EncounterBattles(alliance, connection).ToList())
                Push(fighting.Key, GameServerOps.RaidBattleCompleted, true);

            active.HasCompleted = true;
            raid.CompletedEncounters.Add(active.Id);
            raid.CurrentStage = _gameData.Metadata._AllianceRaidEncounters[active.Id].ProgressionOrder;
            raid.ActiveEncounter = null;
            AnswerMembers(alliance, connection, op, answers, GameServerOps.GuildRaidEncounterCompleted, raid);
            if (StartNextEncounter(alliance))
                AnswerMembers(alliance, connection, op, answers, GameServerOps.GuildRaidEncounterStarted, raid);
            else
                CompleteRaid(alliance, connection, op, answers);
        }

        /// <summary>
        /// The difficulty counts as completed and the raid's cooldown starts. Each member who
        /// fought in it gets the reward of its last encounter: a chest of that encounter's kind
        /// with gold by the raid's level.
        /// </summary>
        private void CompleteRaid(AllianceData alliance, Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            AllianceRaidData raid = alliance.ActiveRaid;
            AllianceRaid meta = _gameData.Metadata._AllianceRaids[raid.Id];
            AllianceRaidEncounter last = _gameData.Metadata._AllianceRaidEncounters[meta.Encounters.Last()];
            alliance.CompletedRaids[raid.Id] = Math.Max(raid.Difficulty, alliance.CompletedRaids.TryGetValue(raid.Id, out int done) ? done : 0);
            alliance.RaidCooldowns[raid.Id] = DateTime.UtcNow;
            alliance.ActiveRaid = null;

            // The log's last entries are this raid's encounters, one each.
            var fighters = alliance.CompletedEncounters.Skip(alliance.CompletedEncounters.Count - meta.Encounters.Count)
                .SelectMany(l => l.MemberContributions.Keys).Distinct().Where(alliance.Members.ContainsKey).ToList();
            // The alliance goes out before the rewards join it: the client counts a reward for each
            // reward notice on top of the ones the alliance brings.
            AnswerMembers(alliance, connection, op, answers, GameServerOps.GuildRaidCompleted, alliance);
            foreach (int memberId in fighters)
            {
                if (!alliance.UnclaimedRewards.ContainsKey(memberId))
                    alliance.UnclaimedRewards[memberId] = new List<AllianceRewardDataModel>();
                alliance.UnclaimedRewards[memberId].Add(new AllianceRewardDataModel
                {
                    SourceId = raid.Id,
                    Chest = new TreasureChest { ChestType = last.RewardChestType, Gold = meta.GetRaidLevel(raid.Difficulty) * 100 },
                });
                if (memberId == connection.Account.AccountID)
                    Answer(answers, op, GameServerOps.GuildRewardAvailable, true);
                else
                    Push(_accounts.ById(memberId), GameServerOps.GuildRewardAvailable, true);
            }
        }

        /// <summary>
        /// The other members in a battle against the alliance's encounter, as their battles hold
        /// them.
        /// </summary>
        private void RequestRemoteAccountStatuses(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            AllianceData alliance = AllianceOf(connection);
            var statuses = new List<RemoteAccountStatusModel>();
            if (alliance != null)
            {
                foreach (var fighting in EncounterBattles(alliance, connection))
                {
                    statuses.Add(new RemoteAccountStatusModel
                    {
                        IsConnected = IsOnline(fighting.Key),
                        AccountData = fighting.Value.BattleData.Players[fighting.Key.AccountID],
                    });
                }
            }
            Answer(answers, op, GameServerOps.AllRemoteAccountStatusesUpdated, statuses);
        }

        /// <summary>
        /// The asker's first unclaimed reward, shown until it is claimed.
        /// </summary>
        private void RequestAllianceReward(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            AllianceData alliance = AllianceOf(connection);
            List<AllianceRewardDataModel> rewards;
            if (alliance == null || !alliance.UnclaimedRewards.TryGetValue(connection.Account.AccountID, out rewards) || rewards.Count == 0)
                return;
            Answer(answers, op, GameServerOps.GuildRewardReceived, rewards[0]);
        }

        /// <summary>
        /// The first unclaimed reward is paid into the account and leaves the list.
        /// </summary>
        private void NotifyAllianceRewardClaimed(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            AllianceData alliance = AllianceOf(connection);
            List<AllianceRewardDataModel> rewards;
            if (alliance == null || !alliance.UnclaimedRewards.TryGetValue(connection.Account.AccountID, out rewards) || rewards.Count == 0)
                return;
            AccountData account = connection.Account.Data.account;
            TreasureChest chest = rewards[0].Chest;
            rewards.RemoveAt(0);
            GrantChest(account, chest, op, answers);
            AnswerCurrencies(answers, op, account);
        }
    }
}
