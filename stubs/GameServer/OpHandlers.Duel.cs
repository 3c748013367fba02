// Part of the game's server stand-in (stubs/GameServer): duels between two players (request, answer, cancel, teams) and the one battle their two clients play, each side's moves handed to the other.
using System;
using System.Collections.Generic;
using System.Linq;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models.BattleSystem;
using TorlaNex.Network.Models;
using TorlaNex.Social.Models;

namespace GameServer
{
    /// <summary>
    /// One player asks another to a duel; the server tells the other player on its own and hands
    /// the answer back. Once both have submitted a team, both clients get the same battle. Each
    /// client plays its own team's moves at once and sends them; the server hands them to the
    /// other client, which plays them on its copy of the battle. The ops every battle sends
    /// (OpHandlers.Battle.cs) go on once both clients have sent them, to both.
    /// </summary>
    public partial class OpHandlers
    {
        private class Duel
        {
            public DuelRequestModel Request;
            public StandInAccount Source;
            public StandInAccount Target;
            public bool Accepted;
            public readonly Dictionary<StandInAccount, BattleAccountModel> Teams = new Dictionary<StandInAccount, BattleAccountModel>();

            public StandInAccount Other(StandInAccount account)
            {
                return account == Source ? Target : Source;
            }
        }

        private readonly Dictionary<Guid, Duel> _duels = new Dictionary<Guid, Duel>();

        /// <summary>For each battle and op, the players who have sent it since the battle last went on.</summary>
        private readonly Dictionary<(BattleState, GameClientOps), HashSet<StandInAccount>> _battleWaits = new Dictionary<(BattleState, GameClientOps), HashSet<StandInAccount>>();

        partial void AddDuelHandlers()
        {
            _handlers.Add(GameClientOps.RequestDuel, RequestDuel);
            _handlers.Add(GameClientOps.AcceptDuel, AcceptDuel);
            _handlers.Add(GameClientOps.RejectDuel, RejectDuel);
            _handlers.Add(GameClientOps.CancelDuel, CancelDuel);
            _handlers.Add(GameClientOps.DuelPlayerReady, DuelPlayerReady);
            _handlers.Add(GameClientOps.UseBattleAbility, HandOnMove);
            _handlers.Add(GameClientOps.UseBattleBoost, HandOnMove);
        }

        /// <summary>
        /// The request names the other player; the server fills in both names. A player who
        /// ignores the asker refuses at once; one who is not online gets nothing and the duel is
        /// called off.
        /// </summary>
        private void RequestDuel(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            StandInAccount source = connection.Account;
            StandInAccount target = _accounts.ById(Read<DuelRequestModel>(op).TargetID);
            if (source == null || target == null || target == source)
                return;

            var duel = new Duel
            {
                Source = source,
                Target = target,
                Request = new DuelRequestModel
                {
                    DuelId = Guid.NewGuid(),
                    DuelStatus = DuelStates.Requested,
                    SourceID = source.AccountID,
                    SourceName = source.DisplayName,
                    SourceLanguageId = source.Data.account.DisplayNameLanguageId,
                    TargetID = target.AccountID,
                    TargetName = target.DisplayName,
                    TargetLanguageId = target.Data.account.DisplayNameLanguageId,
                },
            };
            FriendshipTypes friendship;
            if (target.Friends.TryGetValue(source.AccountID, out friendship) && friendship == FriendshipTypes.Ignoring)
            {
                duel.Request.DuelStatus = DuelStates.InvalidTargetUserBlocked;
                Answer(answers, op, GameServerOps.DuelRejected, duel.Request);
                return;
            }
            if (!IsOnline(target))
            {
                Answer(answers, op, GameServerOps.DuelCanceled, duel.Request);
                return;
            }
            _duels[duel.Request.DuelId] = duel;
            Push(target, GameServerOps.DuelRequested, duel.Request);
        }

        /// <summary>The asked player accepts: both choose their teams.</summary>
        private void AcceptDuel(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            Duel duel = AskedDuel(connection, op);
            if (duel == null)
                return;
            duel.Accepted = true;
            Answer(answers, op, GameServerOps.DuelAccepted, duel.Request);
            Push(duel.Source, GameServerOps.DuelAccepted, answers[answers.Count - 1].data);
        }

        /// <summary>The asked player refuses: the asker is told so.</summary>
        private void RejectDuel(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            Duel duel = AskedDuel(connection, op);
            if (duel == null)
                return;
            _duels.Remove(duel.Request.DuelId);
            duel.Request.DuelStatus = DuelStates.Rejected;
            Push(duel.Source, GameServerOps.DuelRejected, duel.Request);
        }

        /// <summary>The duel the request names, not yet answered, asked of the connection's player.</summary>
        private Duel AskedDuel(Connection connection, ClientOperationItemModel op)
        {
            Duel duel;
            if (!_duels.TryGetValue(Read<DuelRequestModel>(op).DuelId, out duel) || duel.Target != connection.Account || duel.Accepted)
                return null;
            return duel;
        }

        /// <summary>
        /// Either player withdraws the duel that has not started yet (the op names none: a player
        /// has one at a time); the other player is told it is off.
        /// </summary>
        private void CancelDuel(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            Duel duel = _duels.Values.FirstOrDefault(d => d.Source == connection.Account || d.Target == connection.Account);
            if (duel == null)
                return;
            _duels.Remove(duel.Request.DuelId);
            Push(duel.Other(connection.Account), GameServerOps.DuelCanceled, duel.Request);
        }

        /// <summary>
        /// A player's team for the accepted duel. Once both are in, the duel's battle starts for
        /// both clients, the asker's team first; neither side is played by the computer.
        /// </summary>
        private void DuelPlayerReady(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            var request = Read<StartBattleRequestModel>(op);
            Duel duel;
            if (!_duels.TryGetValue(request.DuelId, out duel) || !duel.Accepted || (duel.Source != connection.Account && duel.Target != connection.Account))
                return;
            BattleAccountModel player = MatchPlayer(connection.Account.Data.account, request);
            if (player.Team.Characters.Count == 0)
                return;
            duel.Teams[connection.Account] = player;
            if (duel.Teams.Count < 2)
                return;

            _duels.Remove(duel.Request.DuelId);
            var battle = new BattleState
            {
                BattleData = new BattleDataModel
                {
                    BattleGuid = Guid.NewGuid(),
                    BattleType = BattleTypes.Duel,
                    Seed = _battleRandom.Next(1, 1000000),
                    PrefabName = "e26_1",
                    HasShotClock = true,
                    ActiveTeamId = duel.Source.AccountID,
                    Players = duel.Teams.Values.ToDictionary(p => p.ID),
                },
            };
            StandInAccount other = duel.Other(connection.Account);
            _battles[other] = battle;
            StartBattle(connection, op, answers, battle);
            Push(other, GameServerOps.BattleStarting, answers[answers.Count - 1].data);
        }

        /// <summary>
        /// A move of the player's own team (an ability or a battle boost), which its client has
        /// played already: the battle's other players get it as a battle event, in the order sent.
        /// </summary>
        private void HandOnMove(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            BattleState battle = CurrentBattle(connection);
            if (battle == null || Read<BattleEvent>(op).SourceAccount != connection.Account.AccountID)
                return;
            foreach (StandInAccount other in BattlePlayers(battle).Where(p => p != connection.Account))
                Push(other, GameServerOps.BattleEventReceived, op.data);
        }

        /// <summary>The accounts whose clients play the battle: one against the computer, two in a duel.</summary>
        private List<StandInAccount> BattlePlayers(BattleState battle)
        {
            return _battles.Where(b => b.Value == battle).Select(b => b.Key).ToList();
        }

        /// <summary>Sends what was just answered to the battle's other players too.</summary>
        private void AnswerOpponents(Connection connection, BattleState battle, List<ServerOperationItemModel> answers)
        {
            foreach (StandInAccount other in BattlePlayers(battle).Where(p => p != connection.Account))
            {
                foreach (ServerOperationItemModel answer in answers)
                    Push(other, answer.op, answer.data);
            }
        }

        /// <summary>
        /// Notes that the player has sent the op; true once every player in the battle has (at
        /// once in a battle against the computer), and the count starts over.
        /// </summary>
        private bool EveryPlayerSent(BattleState battle, StandInAccount account, GameClientOps op)
        {
            HashSet<StandInAccount> sent;
            if (!_battleWaits.TryGetValue((battle, op), out sent))
                _battleWaits[(battle, op)] = sent = new HashSet<StandInAccount>();
            sent.Add(account);
            if (!BattlePlayers(battle).All(sent.Contains))
                return false;
            sent.Clear();
            return true;
        }

        /// <summary>The battle is over for all its players.</summary>
        private void EndBattle(BattleState battle)
        {
            foreach (StandInAccount player in BattlePlayers(battle))
                _battles.Remove(player);
            foreach ((BattleState, GameClientOps) wait in _battleWaits.Keys.Where(k => k.Item1 == battle).ToList())
                _battleWaits.Remove(wait);
        }
    }
}
