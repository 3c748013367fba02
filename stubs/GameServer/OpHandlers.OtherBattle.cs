// Part of the game's server stand-in (stubs/GameServer): the other battles' ops (arena queue and leaving it, world event battle, the console's sandbox), answered with the battle the client then plays, and what their results add.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.Network.Models;

namespace GameServer
{
    public partial class OpHandlers
    {
        /// <summary>The accounts waiting in the arena queue, with the request each queued with.</summary>
        private readonly Dictionary<StandInAccount, StartBattleRequestModel> _arenaQueue = new Dictionary<StandInAccount, StartBattleRequestModel>();

        /// <summary>
        /// How long a queued player waits for the opponent: long enough to leave the queue, which
        /// the client offers after three seconds.
        /// </summary>
        private static readonly TimeSpan MatchWait = TimeSpan.FromSeconds(6);

        /// <summary>
        /// What a new account starts with, for tests that start a player further on (the arena
        /// opens at player level 5).
        /// </summary>
        public NewAccountSettings NewAccountSettings
        {
            get { return _gameData.NewAccount; }
        }

        partial void AddOtherBattleHandlers()
        {
            _handlers.Add(GameClientOps.QueueForMatch, QueueForMatch);
            _handlers.Add(GameClientOps.DequeueForMatch, DequeueForMatch);
            _handlers.Add(GameClientOps.StartWorldEventBattle, StartWorldEventBattle);
            _handlers.Add(GameClientOps.StartSandboxBattle, StartSandboxBattle);
            _handlers.Add(GameClientOps.LogBattleResults, SaveSandboxData);
        }

        /// <summary>
        /// No other player waits in the stand-in's queue: after MatchWait in the queue, the player
        /// is paired with an AI-controlled team of the game data's player characters at the level
        /// of the queued team, and the battle is sent to the client.
        /// </summary>
        private void QueueForMatch(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            var request = Read<StartBattleRequestModel>(op);
            if (connection.Account == null)
                return;
            _arenaQueue[connection.Account] = request;
            Task.Delay(MatchWait).ContinueWith(t => Match(connection, op, request));
        }

        /// <summary>Pairs the queued player, unless it left the queue (or queued again) meanwhile.</summary>
        private void Match(Connection connection, ClientOperationItemModel op, StartBattleRequestModel request)
        {
            var response = new ServerOpResponseModel();
            lock (_lock)
            {
                StartBattleRequestModel queued;
                if (!_arenaQueue.TryGetValue(connection.Account, out queued) || queued != request)
                    return;
                _arenaQueue.Remove(connection.Account);
                AccountData account = connection.Account.Data.account;

                BattleAccountModel player = MatchPlayer(account, request);
                if (player.Team.Characters.Count == 0)
                    return;

                BattleAccountModel opponent = MatchOpponent(player.Team.TeamLevel, player.Team.Characters.Count);
                StartBattle(connection, op, response.Ops, new BattleState
                {
                    BattleData = new BattleDataModel
                    {
                        BattleGuid = Guid.NewGuid(),
                        BattleType = BattleTypes.Arena,
                        Seed = _battleRandom.Next(1, 1000000),
                        PrefabName = "e26_1",
                        HasShotClock = true,
                        ActiveTeamId = player.ID,
                        Players = new Dictionary<int, BattleAccountModel> { { player.ID, player }, { opponent.ID, opponent } },
                    },
                });
                Console.WriteLine("[conn {0}] match found -> {1}", connection.Id, response.Ops[0].op);
            }
            connection.Send(response);
        }

        /// <summary>The player leaves the queue before a match is found; the client expects no answer.</summary>
        private void DequeueForMatch(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (connection.Account != null)
                _arenaQueue.Remove(connection.Account);
        }

        /// <summary>
        /// The waves of a world event battle: as many as the client lists rewards for
        /// (WorldEvent.GetWaveRewardsForDifficulty(5, …)).
        /// </summary>
        private const int WorldEventWaves = 5;

        /// <summary>
        /// The waves whose clearing fills a reward bar on the client's results (BattleResults_WorldEvent).
        /// </summary>
        private static readonly int[] WorldEventRewardWaves = { 1, 3, 5 };

        /// <summary>
        /// The current world event's team, wave after wave at each wave's level for the requested
        /// difficulty, against the player's chosen characters. The first wave stands on the field; the
        /// next comes in (the client fills the field by the characters' sizes) once it has fallen.
        /// </summary>
        private void StartWorldEventBattle(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            var request = Read<StartBattleRequestModel>(op);
            if (connection.Account == null || _gameData.Metadata._WorldEvents.Count == 0)
                return;
            AccountData account = connection.Account.Data.account;

            BattleAccountModel player = MatchPlayer(account, request);
            if (player.Team.Characters.Count == 0)
                return;

            WorldEvent worldEvent = _gameData.Metadata._WorldEvents.Values.First();
            int id = -worldEvent.EventID;
            var opponent = new BattleAccountModel
            {
                ID = id,
                Name = "World Event",
                AccountLevel = WorldEvent.GetCharacterLevelForDifficulty(1, request.Difficulty),
                IsBot = true,
                AIType = AITypes.Simple,
                Team = new BattleTeamModel
                {
                    Owner = id,
                    MaximumActiveCharacters = worldEvent.EventTeamCharacters.Sum(c => _gameData.Metadata._Characters[c].Size),
                },
            };
            for (int wave = 1; wave <= WorldEventWaves; wave++)
            {
                int level = WorldEvent.GetCharacterLevelForDifficulty(wave, request.Difficulty);
                foreach (int characterId in worldEvent.EventTeamCharacters)
                {
                    BattleCharacterModel character = BattleCharacter(characterId, level, 1, null);
                    character.IsActive = wave == 1;
                    opponent.Team.Characters.Add(character);
                }
            }

            StartBattle(connection, op, answers, new BattleState
            {
                BattleData = new BattleDataModel
                {
                    BattleGuid = Guid.NewGuid(),
                    BattleType = BattleTypes.WorldEvent,
                    Difficulty = request.Difficulty,
                    Seed = _battleRandom.Next(1, 1000000),
                    PrefabName = "e26_1",
                    ActiveTeamId = player.ID,
                    Players = new Dictionary<int, BattleAccountModel> { { player.ID, player }, { opponent.ID, opponent } },
                },
            });
        }

        /// <summary>
        /// A world event battle pays a chest for each reward wave cleared (a wave is cleared when
        /// the event's whole team of it has fallen): the wave's reward of the event's list for the
        /// difficulty, in its currency, with the wave's number in event tokens. The account is paid
        /// here; the client pays its copy as the player opens each chest. The event counts as done.
        /// </summary>
        private void WorldEventRewards(AccountData account, BattleResultsModel results, BattleResultsAccountModel own, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            WorldEvent worldEvent = _gameData.Metadata._WorldEvents.Values.First();
            int enemyLosses = results.Players.Where(p => p.Id != own.Id).Sum(p => p.Losses.Count);
            int waves = Math.Min(WorldEventWaves, enemyLosses / worldEvent.EventTeamCharacters.Count);
            List<int> rewards = WorldEvent.GetWaveRewardsForDifficulty(WorldEventWaves, results.Difficulty);
            foreach (int wave in WorldEventRewardWaves.Where(w => w <= waves))
            {
                int level = WorldEvent.GetCharacterLevelForDifficulty(wave, results.Difficulty);
                var chest = new TreasureChest { ChestType = ChestTypes.NORMAL, Tokens = wave };
                switch ((WorldEventReward)rewards[wave - 1])
                {
                    case WorldEventReward.Gold:
                        chest.Gold = level * 10;
                        break;
                    case WorldEventReward.Orbs:
                        chest.Orbs = level * 5;
                        break;
                    case WorldEventReward.Gems:
                        chest.Gems = wave * 5;
                        break;
                    default:
                        chest.Gold = level * 20;
                        chest.Gems = wave * 5;
                        break;
                }
                own.Rewards.Add(new BattleRewardModel { RewardId = rewards[wave - 1], RewardChest = chest });
                GrantChest(account, chest, op, answers);
            }
            account.LastWorldEventCompletion = DateTime.UtcNow;
        }

        /// <summary>
        /// The console's sandbox (a hack, from tester or developer accounts only): the battle the
        /// client built, as it sent it, is the battle it plays.
        /// </summary>
        private void StartSandboxBattle(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (!MayHack(connection))
                return;
            StartBattle(connection, op, answers, new BattleState { BattleData = Read<BattleDataModel>(op) });
        }

        /// <summary>
        /// The sandbox's settings (LogBattleResults carries them), kept with the account, which
        /// gives them back with its data. Nothing answers.
        /// </summary>
        private void SaveSandboxData(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (MayHack(connection))
                connection.Account.Data.account.SandboxData = Read<BattleDataModel>(op);
        }

        /// <summary>
        /// A win takes 10 trophies, a loss gives up to 10 (never below none).
        /// </summary>
        private static void ArenaTrophies(AccountData account, BattleResultsAccountModel own)
        {
            own.TrophyAdjustment = own.Victory ? 10 : -Math.Min(10, account.Trophies);
            account.Trophies += own.TrophyAdjustment;
        }

        /// <summary>
        /// The player's side: the account with the characters the request names (unknown ones left out).
        /// </summary>
        private BattleAccountModel MatchPlayer(AccountData account, StartBattleRequestModel request)
        {
            var player = new BattleAccountModel
            {
                ID = account.AccountID,
                Name = account.DisplayName,
                NameLanguageId = account.DisplayNameLanguageId,
                AccountLevel = account.PlayerLevel,
                Trophies = account.Trophies,
                BattleBoostID = request.BattleBoostID,
                AIType = AITypes.Simple,
                Team = new BattleTeamModel { Owner = account.AccountID },
            };
            player.Team.Characters.AddRange(TeamCharacters(account, request.Team));
            return player;
        }

        private BattleAccountModel MatchOpponent(int level, int size)
        {
            int id = -_battleRandom.Next(1, 999999);
            var opponent = new BattleAccountModel
            {
                ID = id,
                Name = "Challenger",
                AccountLevel = level,
                IsBot = true,
                AIType = AITypes.Simple,
                Team = new BattleTeamModel { Owner = id },
            };
            List<Character> pool = _gameData.Metadata._Characters.Values.Where(c => !c.IsNPC).ToList();
            for (int i = 0; i < size && pool.Count > 0; i++)
            {
                Character character = pool[_battleRandom.Next(pool.Count)];
                opponent.Team.Characters.Add(BattleCharacter(character.CharacterID, Math.Max(1, level), 1, null));
            }
            return opponent;
        }
    }
}
