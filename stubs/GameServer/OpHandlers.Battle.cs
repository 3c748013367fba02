// Part of the game's server stand-in (stubs/GameServer): the campaign battle's ops (start a mission, revive and continue), the ops every battle sends while it runs (ready, round ends, battle data, charging, resuming after a restart) and its results.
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
    /// The client plays the battle itself (both teams' abilities and the enemy's AI run on the
    /// client from the shared seed). The server hands out the turns: a round ends when the client
    /// asks, and the next team's round begins once the client reports the round completed. At the
    /// end the client sends its battle data, and the server reads the winner and the losses from it.
    /// </summary>
    public partial class OpHandlers
    {
        /// <summary>The battle each account is in, as the server hands out its rounds.</summary>
        private readonly Dictionary<StandInAccount, BattleState> _battles = new Dictionary<StandInAccount, BattleState>();

        /// <summary>
        /// The battle whose results each account got last, and that answer: the client can send the
        /// results of one battle more than once (once for each character whose defeat ends it), and
        /// each send is answered with the same results.
        /// </summary>
        private readonly Dictionary<StandInAccount, (Guid BattleGuid, ServerOperationItemModel Answer)> _lastResults = new Dictionary<StandInAccount, (Guid, ServerOperationItemModel)>();

        /// <summary>The battles' seeds, the arena's computer teams and the draft's offers.</summary>
        private readonly Random _battleRandom = new Random();

        partial void AddBattleHandlers()
        {
            _handlers.Add(GameClientOps.StartMission, StartMission);
            _handlers.Add(GameClientOps.PlayerReady, PlayerReady);
            _handlers.Add(GameClientOps.RequestEndRound, RequestEndRound);
            _handlers.Add(GameClientOps.PlayerRoundCompleted, PlayerRoundCompleted);
            _handlers.Add(GameClientOps.ForfeitBattle, ForfeitBattle);
            _handlers.Add(GameClientOps.SendBattleResults, SendBattleResults);
            _handlers.Add(GameClientOps.SendBattleData, SendBattleData);
            _handlers.Add(GameClientOps.CharacterChargingStarted, CharacterCharging);
            _handlers.Add(GameClientOps.CharacterChargingEnded, CharacterCharging);
            _handlers.Add(GameClientOps.CharacterChargingCompleted, CharacterCharging);
            _handlers.Add(GameClientOps.RequestResumeSavedBattle, RequestResumeSavedBattle);
            _handlers.Add(GameClientOps.PurchaseReviveAndContinue, PurchaseReviveAndContinue);
        }

        /// <summary>
        /// The player's chosen characters against the mission's team (evolved once per difficulty
        /// above normal, as the campaign menu shows it). The player's characters keep their
        /// account guids, so the results' losses name the account's characters.
        /// </summary>
        private void StartMission(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            var request = Read<StartBattleRequestModel>(op);
            Mission mission;
            if (connection.Account == null || !_gameData.Metadata._Missions.TryGetValue(request.MissionID, out mission))
                return;
            AccountData account = connection.Account.Data.account;

            var player = new BattleAccountModel
            {
                ID = account.AccountID,
                Name = account.DisplayName,
                NameLanguageId = account.DisplayNameLanguageId,
                AccountLevel = account.PlayerLevel,
                BattleBoostID = request.BattleBoostID,
                AIType = AITypes.Smart,
                Team = new BattleTeamModel { Owner = account.AccountID },
            };
            player.Team.Characters.AddRange(TeamCharacters(account, request.Team));
            if (player.Team.Characters.Count == 0)
                return;

            int enemyId = -mission.ID;
            var enemy = new BattleAccountModel
            {
                ID = enemyId,
                Name = mission.Name,
                AccountLevel = mission.MissionLevel,
                IsBot = true,
                AIType = AITypes.Smart,
                Team = new BattleTeamModel { Owner = enemyId },
            };
            int evolutions = Math.Max(0, Math.Min(2, request.Difficulty - 1));
            foreach (CharacterData member in mission.Team)
            {
                enemy.Team.Characters.Add(BattleCharacter(member.CharacterId, member.Level, Math.Min(3, member.Evolution + evolutions), null));
            }

            StartBattle(connection, op, answers, new BattleState
            {
                BattleData = new BattleDataModel
                {
                    BattleGuid = Guid.NewGuid(),
                    BattleType = BattleTypes.Campaign,
                    MissionID = mission.ID,
                    Difficulty = request.Difficulty,
                    Seed = _battleRandom.Next(1, 1000000),
                    PrefabName = "e26_1",
                    ActiveTeamId = player.ID,
                    Players = new Dictionary<int, BattleAccountModel> { { player.ID, player }, { enemy.ID, enemy } },
                },
            });
        }

        /// <summary>
        /// Records the battle the account is now in, also as the account's last battle state (what
        /// a client that restarts mid-battle resumes), and sends it to the client.
        /// </summary>
        private void StartBattle(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers, BattleState battle)
        {
            _battles[connection.Account] = battle;
            connection.Account.Data.account.LastBattleState = battle;
            Answer(answers, op, GameServerOps.BattleStarting, battle);
        }

        /// <summary>
        /// The account's characters a battle request's team names (unknown ones left out), keeping
        /// their account guids.
        /// </summary>
        private List<BattleCharacterModel> TeamCharacters(AccountData account, List<Guid> team)
        {
            var characters = new List<BattleCharacterModel>();
            foreach (Guid guid in team)
            {
                CharacterData character = FindCharacter(account, guid);
                if (character == null)
                    continue;
                BattleCharacterModel model = BattleCharacter(character.CharacterId, character.Level, character.Evolution, character.EQuippedItems);
                model.BattleCharacterGuid = character.CharacterGuid;
                characters.Add(model);
            }
            return characters;
        }

        private BattleCharacterModel BattleCharacter(int characterId, int level, int evolution, List<ItemData> items)
        {
            Character character = _gameData.Metadata._Characters[characterId];
            var model = new BattleCharacterModel
            {
                CharacterID = characterId,
                OriginalCharacterID = characterId,
                Level = level,
                Evolution = evolution,
                BattleCharacterGuid = Guid.NewGuid(),
                ActiveSkinPackage = 1,
                IsActive = true,
            };
            if (items != null)
                model.EquippedITems = new List<ItemData>(items);
            model.Health = character.GetHealth(level, evolution, 0f, model.EquippedITems);
            model.Power = character.GetPower(level, evolution, 0f, model.EquippedITems);
            return model;
        }

        /// <summary>Once every client in the battle has loaded it (both in a duel), all are ready.</summary>
        private void PlayerReady(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            BattleState battle = CurrentBattle(connection);
            if (battle != null && !EveryPlayerSent(battle, connection.Account, op.op))
                return;
            answers.Add(new ServerOperationItemModel { op = GameServerOps.BattleAssetsLoaded, sequence = op.sequence });
            AnswerOpponents(connection, battle, answers);
        }

        private void RequestEndRound(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            BattleState battle = CurrentBattle(connection);
            if (battle == null)
                return;
            Answer(answers, op, GameServerOps.BattleEventReceived, new BattleEvent { EventType = BattleEventTypes.EndRound, SourceAccount = battle.BattleData.ActiveTeamId });
            AnswerOpponents(connection, battle, answers);
        }

        /// <summary>
        /// Once every client in the battle has completed the round, the next team's round begins.
        /// The event carries the number of rounds played so far, which the client raises by one as
        /// the round starts.
        /// </summary>
        private void PlayerRoundCompleted(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            BattleState battle = CurrentBattle(connection);
            if (battle == null || !EveryPlayerSent(battle, connection.Account, op.op))
                return;
            BattleDataModel data = battle.BattleData;
            data.CurrentRoundNumber++;
            data.ActiveTeamId = data.Players.Keys.FirstOrDefault(id => id != data.ActiveTeamId);
            Answer(answers, op, GameServerOps.BattleEventReceived, new BattleEvent { EventType = BattleEventTypes.BeginRound, SourceAccount = data.ActiveTeamId, ActionId = data.CurrentRoundNumber });
            AnswerOpponents(connection, battle, answers);
        }

        private void ForfeitBattle(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            BattleState battle = CurrentBattle(connection);
            if (battle == null)
                return;
            Answer(answers, op, GameServerOps.BattleEventReceived, new BattleEvent { EventType = BattleEventTypes.Forfeit, SourceAccount = connection.Account.AccountID });
            AnswerOpponents(connection, battle, answers);
        }

        /// <summary>
        /// The client's final battle data decides the outcome: the winner is the team left
        /// standing, the player's losses are its defeated characters. A won mission pays the gold
        /// and orbs (in a chest) the team screen promised, XP by the mission's level and
        /// difficulty (each player level it reaches pays that level's reward), and counts as
        /// completed. The first client to send its results decides for all the battle's players; a
        /// repeated send for the same battle gets the same results again.
        /// </summary>
        private void SendBattleResults(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            BattleState battle = CurrentBattle(connection);
            var data = Read<BattleDataModel>(op);
            (Guid BattleGuid, ServerOperationItemModel Answer) last;
            if (battle == null && data != null && connection.Account != null && _lastResults.TryGetValue(connection.Account, out last) && last.BattleGuid == data.BattleGuid)
            {
                answers.Add(new ServerOperationItemModel { op = last.Answer.op, sequence = op.sequence, data = last.Answer.data });
                return;
            }
            if (battle == null || data == null || data.Players == null || data.BattleGuid != battle.BattleData.BattleGuid)
                return;
            AccountData account = connection.Account.Data.account;
            ConsumeBattleBoosts(account, data);
            account.LastBattleState = null;

            var results = new BattleResultsModel
            {
                BattleGuid = data.BattleGuid,
                BattleType = data.BattleType,
                Rounds = data.CurrentRoundNumber,
                MissionID = data.MissionID,
                Difficulty = data.Difficulty,
            };
            int winnerId = data.WinnerId;
            foreach (BattleAccountModel player in data.Players.Values)
            {
                var playerResults = new BattleResultsAccountModel
                {
                    Id = player.ID,
                    Name = player.Name,
                    NameLanguageId = player.NameLanguageId,
                    Victory = player.ID == winnerId,
                    Losses = player.Team.Characters.Where(c => c.IsDead).Select(c => c.BattleCharacterGuid).ToList(),
                };
                results.Players.Add(playerResults);
            }

            if (data.BattleType == BattleTypes.Draft)
                EliteTournamentResults(account, data, results);

            BattleResultsAccountModel own = results.GetAccountModel(account.AccountID);
            if (own != null && data.BattleType == BattleTypes.Arena)
                ArenaTrophies(account, own);
            else if (own != null && data.BattleType == BattleTypes.WorldEvent)
                WorldEventRewards(account, results, own, op, answers);
            Mission mission;
            if (own != null && own.Victory && data.BattleType == BattleTypes.Campaign && _gameData.Metadata._Missions.TryGetValue(data.MissionID, out mission))
            {
                int level = MissionLevel(mission, data.Difficulty);
                int[] reward = MissionReward(mission, data.Difficulty, account.CampaignDifficulty, battle.BattleData.Players[account.AccountID].Team.Characters.Sum(c => c.Level));
                own.BonusLoot = reward[1];
                own.Rewards.Add(new BattleRewardModel { RewardChest = new TreasureChest { ChestType = ChestTypes.NORMAL, Orbs = reward[0] } });
                own.AutoBoostAmount = level * 5;
                account.Gold += own.BonusLoot;
                account.Orbs += reward[0];
                account.PlayerXP += own.AutoBoostAmount;
                while (account.PlayerXP >= CharacterData.GetBoostRequirementForLevel(account.PlayerLevel))
                {
                    account.PlayerXP -= CharacterData.GetBoostRequirementForLevel(account.PlayerLevel);
                    account.PlayerLevel++;
                    GrantChest(account, LevelUpReward(account.PlayerLevel), op, answers);
                }
                if (!account.CampaignMissions.Contains(mission.ID))
                    account.CampaignMissions.Add(mission.ID);
                CountCampaignWin(connection.Account, op, answers);
            }

            Answer(answers, op, GameServerOps.BattleResultsReceived, new BattleState
            {
                BattleData = data,
                BattleResults = results,
                BattleStarted = true,
                BattleEnded = true,
            });
            _lastResults[connection.Account] = (data.BattleGuid, answers[answers.Count - 1]);
            AnswerOpponents(connection, battle, answers);
            EndBattle(battle);
        }

        /// <summary>
        /// What reaching a player level pays, as the client credits it on the device
        /// (Account.BoostPlayer_Local): a reward of its own for each level below 20, then by the
        /// level's last digit.
        /// </summary>
        private static TreasureChest LevelUpReward(int level)
        {
            switch (level)
            {
                case 2: return new TreasureChest { BattleBoost = 20 };
                case 3: case 7: case 12: case 14: case 18: return new TreasureChest { Gems = 25 };
                case 4: return new TreasureChest { BattleBoost = 18 };
                case 5: return new TreasureChest { CharacterCrates = 1 };
                case 6: case 11: return new TreasureChest { Orbs = 500 };
                case 8: case 15: return new TreasureChest { PremiumItemCrates = 1 };
                case 9: return new TreasureChest { Gold = 500 };
                case 10: return new TreasureChest { PremiumCharacterCrates = 1 };
                case 13: return new TreasureChest { BattleBoost = 25 };
                case 16: return new TreasureChest { Gold = 1000 };
                case 17: return new TreasureChest { BattleBoost = 11 };
                case 19: return new TreasureChest { BattleBoost = 19 };
            }
            int digit = level % 10;
            if (digit == 0)
                return level == 50 || level == 100 ? new TreasureChest { EliteCharacterCrates = 1 } : new TreasureChest { PremiumCharacterCrates = 1 };
            if (digit == 5)
                return new TreasureChest { PremiumItemCrates = 1 };
            return digit % 2 == 1 ? new TreasureChest { CharacterCrates = 1 } : new TreasureChest { Gems = 25 };
        }

        /// <summary>The mission's level, raised by 35 on heroic and 95 on champion.</summary>
        private static int MissionLevel(Mission mission, int difficulty)
        {
            return mission.MissionLevel + (difficulty == 2 ? 35 : 0) + (difficulty == 3 ? 95 : 0);
        }

        /// <summary>
        /// The orbs and gold a won mission pays, as the campaign menu promises them
        /// (MissionExtensions.GetReward): the mission's level, raised by 35 on heroic and 95 on
        /// champion; a difficulty the account has already reached pays half of that level, less
        /// the team's levels above the mission team's; else story missions pay three times and
        /// elite missions five times.
        /// </summary>
        private static int[] MissionReward(Mission mission, int difficulty, int accountDifficulty, int teamLevel)
        {
            int multiplier = 1;
            int level = MissionLevel(mission, difficulty);
            if (accountDifficulty >= difficulty)
            {
                int missionTeamLevel = mission.Team.Where(c => c != null).Sum(c => c.Level + (difficulty == 2 ? 7 : 0) + (difficulty == 3 ? 15 : 0));
                level = Math.Max(1, (level - Math.Max(0, teamLevel - missionTeamLevel)) / 2);
            }
            else if (mission.MissionType == MissionTypes.Story)
                multiplier = 3;
            else if (mission.MissionType == MissionTypes.Elite)
                multiplier = 5;
            return new[] { DataUtils.ConvertLevelToOrbs(level) * multiplier / 3, DataUtils.ConvertLevelToGold(level) * 2 * multiplier };
        }

        /// <summary>
        /// The battle data the client sends at each round's end: the server keeps it as the battle's
        /// state (what a restarted client resumes), with its own count of rounds and active team,
        /// as it hands out the rounds. The client expects no answer.
        /// </summary>
        private void SendBattleData(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            BattleState battle = CurrentBattle(connection);
            var data = Read<BattleDataModel>(op);
            if (battle == null || data == null || data.Players == null || data.BattleGuid != battle.BattleData.BattleGuid)
                return;
            data.CurrentRoundNumber = battle.BattleData.CurrentRoundNumber;
            data.ActiveTeamId = battle.BattleData.ActiveTeamId;
            battle.BattleData = data;
            battle.BattleStarted = true;
        }

        /// <summary>
        /// A character of the player's began, stopped or finished charging: the battle's other
        /// players' copies do the same (the server op of the same name). Against the computer,
        /// whose team the player's own client plays, there is no one to tell; the sender gets no answer.
        /// </summary>
        private void CharacterCharging(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            BattleState battle = CurrentBattle(connection);
            if (battle == null)
                return;
            var serverOp = (GameServerOps)Enum.Parse(typeof(GameServerOps), op.op.ToString());
            foreach (StandInAccount other in BattlePlayers(battle).Where(p => p != connection.Account))
                Push(other, serverOp, op.data);
        }

        /// <summary>
        /// A client that restarted during a battle asks to go on with it: the battle as its last
        /// battle data left it.
        /// </summary>
        private void RequestResumeSavedBattle(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            BattleState battle = CurrentBattle(connection);
            if (battle == null)
                return;
            Answer(answers, op, GameServerOps.BattleStarting, battle);
        }

        /// <summary>
        /// The request names the battle type, the gem cost and the team's role. The gems are taken
        /// when the account has them and the account is in a battle, and the client is told its new
        /// gem count; otherwise the purchase fails.
        /// </summary>
        private void PurchaseReviveAndContinue(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            int[] request = Read<int[]>(op);
            BattleState battle = CurrentBattle(connection);
            if (battle == null || request == null || request.Length < 2 || request[1] <= 0 || connection.Account.Data.account.Gems < request[1])
            {
                answers.Add(new ServerOperationItemModel { op = GameServerOps.PurchaseReviveAndContinueFail, sequence = op.sequence });
                return;
            }
            connection.Account.Data.account.Gems -= request[1];
            Answer(answers, op, GameServerOps.GemsModified, connection.Account.Data.account.Gems);
            answers.Add(new ServerOperationItemModel { op = GameServerOps.PurchaseReviveAndContinueSucceed, sequence = op.sequence });
        }

        private BattleState CurrentBattle(Connection connection)
        {
            BattleState battle;
            return connection.Account != null && _battles.TryGetValue(connection.Account, out battle) ? battle : null;
        }
    }
}
