// Part of the game's server stand-in (stubs/GameServer): the elite tournament's ops (entry, the character and item draft, the draft battle and its record, the reward) and the battle emote.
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
    /// The tournament lives on the account (AccountData.EliteTournamentData): the offer of
    /// characters, the drafted characters with the items they wear, the drafted boosts and the
    /// victories. The rules are the client's (EliteTournament.cs).
    /// </summary>
    public partial class OpHandlers
    {
        private const int EliteEntryFee = 100;
        private const int DraftCharacterLimit = 3;
        private const int DraftCharacterLevel = 10;
        private const int DraftItemsPerCharacter = 3;
        private const int DraftRankStep = 4;
        private const int DraftMaxRank = 20;

        /// <summary>Characters in one offer; one item per drafted character; one boost.</summary>
        private const int DraftOptionsPerPick = 3;
        private const int DraftedItemCount = DraftCharacterLimit;
        private const int DraftedBoostCount = 1;

        partial void AddEliteTournamentHandlers()
        {
            _handlers.Add(GameClientOps.RequestEnterEliteTournament, RequestEnterEliteTournament);
            _handlers.Add(GameClientOps.RequestSubmitDraftCharacterSelection, RequestSubmitDraftCharacterSelection);
            _handlers.Add(GameClientOps.RequestSubmitDraftItemSelection, RequestSubmitDraftItemSelection);
            _handlers.Add(GameClientOps.RequestSubmitDraftCompleted, RequestSubmitDraftCompleted);
            _handlers.Add(GameClientOps.RequestQueueForEliteTournamentBattle, RequestQueueForEliteTournamentBattle);
            _handlers.Add(GameClientOps.RequestEliteTournamentReward, RequestEliteTournamentReward);
            _handlers.Add(GameClientOps.DisplayEmote, DisplayEmote);
        }

        /// <summary>
        /// The first entry is free, later ones cost the fee in gems. A new tournament offers the
        /// first characters and draws the items and boosts the item draft hands out.
        /// </summary>
        private void RequestEnterEliteTournament(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (connection.Account == null)
                return;
            AccountData account = connection.Account.Data.account;
            if (account.EliteTournamentData != null && account.EliteTournamentData.DraftStarted)
            {
                Answer(answers, op, GameServerOps.EliteTournamentEntered, account.EliteTournamentData);
                return;
            }

            if (!account.HasReceivedFreeTournament)
            {
                account.HasReceivedFreeTournament = true;
            }
            else
            {
                if (account.Gems < EliteEntryFee)
                    return;
                account.Gems -= EliteEntryFee;
            }

            account.EliteTournamentData = new EliteTournamentData
            {
                DraftStarted = true,
                CharacterOptions = DraftCharacterOffer(new List<int>()),
                DraftedItems = Draw(_gameData.Metadata._Items.Values.Where(i => i.IsAvailableInDraft).Select(i => i.ID), DraftedItemCount),
                DraftedBattleBoosts = Draw(_gameData.Metadata._BattleBoosts.Values.Where(b => b.IsAvailableInDraft).Select(b => b.ID), DraftedBoostCount),
            };
            Answer(answers, op, GameServerOps.EliteTournamentEntered, account.EliteTournamentData);
        }

        /// <summary>
        /// A character from the current offer joins the draft; until the draft is full the next
        /// offer follows, of characters not yet drafted.
        /// </summary>
        private void RequestSubmitDraftCharacterSelection(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            int characterId = Read<int>(op);
            EliteTournamentData tournament = Drafting(connection);
            if (tournament == null || !tournament.CharacterOptions.Contains(characterId) || tournament.EquippedDraftCharacters.Count >= DraftCharacterLimit)
                return;

            tournament.EquippedDraftCharacters[characterId] = new List<int>();
            tournament.CharacterOptions = new List<int>();
            if (tournament.EquippedDraftCharacters.Count < DraftCharacterLimit)
            {
                tournament.CharacterOptions = DraftCharacterOffer(tournament.EquippedDraftCharacters.Keys.ToList());
                Answer(answers, op, GameServerOps.CharacterDraftOptionsReceived, tournament.CharacterOptions);
            }
        }

        /// <summary>The payload is int[] { character id, item id }: a drafted item goes to a drafted character.</summary>
        private void RequestSubmitDraftItemSelection(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            int[] selection = Read<int[]>(op);
            EliteTournamentData tournament = Drafting(connection);
            List<int> items;
            if (tournament == null || selection == null || selection.Length < 2
                || !tournament.EquippedDraftCharacters.TryGetValue(selection[0], out items)
                || items.Count >= DraftItemsPerCharacter || !tournament.DraftedItems.Remove(selection[1]))
                return;
            items.Add(selection[1]);
        }

        private void RequestSubmitDraftCompleted(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            EliteTournamentData tournament = Drafting(connection);
            if (tournament != null)
                tournament.DraftCompleted = true;
        }

        /// <summary>
        /// The chosen drafted characters, at the draft's level with the items they wear, against a
        /// computer team as the arena pairs one.
        /// </summary>
        private void RequestQueueForEliteTournamentBattle(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            var request = Read<StartDraftBattleRequestModel>(op);
            if (connection.Account == null)
                return;
            AccountData account = connection.Account.Data.account;
            EliteTournamentData tournament = account.EliteTournamentData;
            if (tournament == null || !tournament.DraftCompleted)
                return;

            int boost = tournament.DraftedBattleBoosts.Contains(request.BattleBoostID) ? request.BattleBoostID : -1;
            BattleAccountModel player = MatchPlayer(account, new StartBattleRequestModel { BattleBoostID = boost });
            foreach (int characterId in request.Team.Distinct())
            {
                List<int> items;
                if (!tournament.EquippedDraftCharacters.TryGetValue(characterId, out items))
                    continue;
                int evolution = _gameData.Metadata._Characters[characterId].IsElite ? 1 : 3;
                player.Team.Characters.Add(BattleCharacter(characterId, DraftCharacterLevel, evolution, items.Select(i => new ItemData(i)).ToList()));
            }
            if (player.Team.Characters.Count == 0)
                return;

            BattleAccountModel opponent = MatchOpponent(DraftCharacterLevel, player.Team.Characters.Count);
            StartBattle(connection, op, answers, new BattleState
            {
                BattleData = new BattleDataModel
                {
                    BattleGuid = Guid.NewGuid(),
                    BattleType = BattleTypes.Draft,
                    Seed = _battleRandom.Next(1, 1000000),
                    PrefabName = "e26_1",
                    HasShotClock = true,
                    ActiveTeamId = player.ID,
                    Players = new Dictionary<int, BattleAccountModel> { { player.ID, player }, { opponent.ID, opponent } },
                },
            });
        }

        /// <summary>
        /// Called by SendBattleResults for a draft battle: its results are the tournament's. Each
        /// opponent character defeated is a victory (as BattleResults_EliteTournament counts them);
        /// each drafted character lost leaves the draft, and a boost used is gone.
        /// </summary>
        private static void EliteTournamentResults(AccountData account, BattleDataModel data, BattleResultsModel results)
        {
            results.BattleType = BattleTypes.EliteTournament;
            EliteTournamentData tournament = account.EliteTournamentData;
            BattleAccountModel own;
            if (tournament == null || !data.Players.TryGetValue(account.AccountID, out own))
                return;

            tournament.CurrentVictories += results.Players.Where(p => p.Id != account.AccountID).Sum(p => p.Losses.Count);
            foreach (BattleCharacterModel character in own.Team.Characters.Where(c => c.IsDead))
            {
                tournament.EquippedDraftCharacters.Remove(character.CharacterID);
            }
            tournament.DraftedBattleBoosts.RemoveAll(own.BattleBoostsConsumed.Contains);
        }

        /// <summary>
        /// Ends the tournament: the crates of the rank its victories reached (the client's
        /// EliteTournament.GetDraftRankRewards), and the account's tournament starts over.
        /// </summary>
        private void RequestEliteTournamentReward(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (connection.Account == null)
                return;
            AccountData account = connection.Account.Data.account;
            if (account.EliteTournamentData == null || !account.EliteTournamentData.DraftStarted)
                return;

            int rank = Math.Min(Math.Max(account.EliteTournamentData.CurrentVictories, 0), DraftMaxRank) / DraftRankStep + 1;
            var rewards = new CrateRewardModel
            {
                StandardItemCrates = rank,
                StandardCharacterCrates = rank >= 2 ? 1 : 0,
                PremiumItemCrates = rank >= 4 ? 1 : 0,
                PremiumCharacterCrates = rank >= 6 ? 1 : 0,
            };
            account.StandardItemCrates += rewards.StandardItemCrates;
            account.StandardCharacterCrates += rewards.StandardCharacterCrates;
            account.PremiumItemCrates += rewards.PremiumItemCrates;
            account.PremiumCharacterCrates += rewards.PremiumCharacterCrates;
            account.EliteTournamentData = new EliteTournamentData();
            Answer(answers, op, GameServerOps.EliteTournamentRewardReceived, rewards);
        }

        /// <summary>
        /// The client shows its own emote at once; nothing answers, and the stand-in passes it on to
        /// no one (a draft or arena battle's other side is a computer team; a duel's other client
        /// does not see it).
        /// </summary>
        private void DisplayEmote(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
        }

        /// <summary>The account's tournament while its draft is open.</summary>
        private static EliteTournamentData Drafting(Connection connection)
        {
            EliteTournamentData tournament = connection.Account == null ? null : connection.Account.Data.account.EliteTournamentData;
            return tournament != null && tournament.DraftStarted && !tournament.DraftCompleted ? tournament : null;
        }

        /// <summary>Draft characters of the game data that are not yet drafted.</summary>
        private List<int> DraftCharacterOffer(List<int> drafted)
        {
            return Draw(_gameData.Metadata._Characters.Values.Where(c => c.IsAvailableInDraft && !c.IsNPC && !drafted.Contains(c.CharacterID)).Select(c => c.CharacterID), DraftOptionsPerPick);
        }

        /// <summary>Up to count different ids, in random order.</summary>
        private List<int> Draw(IEnumerable<int> ids, int count)
        {
            return ids.OrderBy(id => _battleRandom.Next()).Take(count).ToList();
        }
    }
}
