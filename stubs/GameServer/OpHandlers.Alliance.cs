// Part of the game's server stand-in (stubs/GameServer): the alliance ops (list, create, join, leave, ranks, announcement, chat, vault deposits, boosts and upgrades), alliances kept in memory only; what changes an alliance is pushed to its other members' connections.
using System;
using System.Collections.Generic;
using System.Linq;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;

namespace GameServer
{
    public partial class OpHandlers
    {
        private readonly List<AllianceData> _alliances = new List<AllianceData>();

        /// <summary>
        /// The alliances the server holds, for tests that start from one made by another account.
        /// </summary>
        public List<AllianceData> Alliances
        {
            get { return _alliances; }
        }

        partial void AddAllianceHandlers()
        {
            _handlers.Add(GameClientOps.RequestAllianceList, RequestAllianceList);
            _handlers.Add(GameClientOps.RequestAllianceData, RequestAllianceData);
            _handlers.Add(GameClientOps.RequestCreateAlliance, RequestCreateAlliance);
            _handlers.Add(GameClientOps.RequestAllianceMembership, RequestAllianceMembership);
            _handlers.Add(GameClientOps.RequestCancelAllianceMembershipRequest, RequestCancelAllianceMembershipRequest);
            _handlers.Add(GameClientOps.RequestAcceptAllianceMembershipRequest, RequestAcceptAllianceMembershipRequest);
            _handlers.Add(GameClientOps.RequestRejectAllianceMembershipRequest, RequestRejectAllianceMembershipRequest);
            _handlers.Add(GameClientOps.RequestLeaveAlliance, RequestLeaveAlliance);
            _handlers.Add(GameClientOps.SubmitAllianceChatMessage, SubmitAllianceChatMessage);
            _handlers.Add(GameClientOps.RequestAllianceGoldDeposit, RequestAllianceGoldDeposit);
            _handlers.Add(GameClientOps.RequestAllianceGemDeposit, RequestAllianceGemDeposit);
            _handlers.Add(GameClientOps.RequestPromoteAllianceMember, RequestPromoteAllianceMember);
            _handlers.Add(GameClientOps.RequestDemoteAllianceMember, RequestDemoteAllianceMember);
            _handlers.Add(GameClientOps.RequestKickAllianceMember, RequestKickAllianceMember);
            _handlers.Add(GameClientOps.EditAllianceAnnouncement, EditAllianceAnnouncement);
            _handlers.Add(GameClientOps.RequestPurchaseAllianceBoost, RequestPurchaseAllianceBoost);
            _handlers.Add(GameClientOps.RequestPurchaseAllianceUpgrade, RequestPurchaseAllianceUpgrade);
        }

        /// <summary>
        /// Pushes the op to the connected members of the alliance other than the asker.
        /// </summary>
        private void PushToMembers<T>(AllianceData alliance, Connection asker, GameServerOps serverOp, T model)
        {
            foreach (int accountId in alliance.Members.Keys.ToList())
            {
                if (accountId != asker.Account.AccountID)
                    Push(_accounts.ById(accountId), serverOp, model);
            }
        }

        /// <summary>
        /// Answers the asker and pushes the same op to the alliance's other connected members.
        /// </summary>
        private void AnswerMembers<T>(AllianceData alliance, Connection asker, ClientOperationItemModel op, List<ServerOperationItemModel> answers, GameServerOps serverOp, T model)
        {
            Answer(answers, op, serverOp, model);
            PushToMembers(alliance, asker, serverOp, model);
        }

        /// <summary>
        /// The alliance the connection's account belongs to, or null.
        /// </summary>
        private AllianceData AllianceOf(Connection connection)
        {
            if (connection.Account == null || connection.Account.Data.account.AllianceGuid == Guid.Empty)
                return null;
            return _alliances.FirstOrDefault(a => a.AllianceGuid == connection.Account.Data.account.AllianceGuid);
        }

        /// <summary>
        /// The payload is the search text: alliances whose name holds it, or all of them for none.
        /// </summary>
        private void RequestAllianceList(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            string filter = Read<string>(op) ?? string.Empty;
            List<AllianceListData> list = _alliances
                .Where(a => a.Name.IndexOf(filter.Trim(), StringComparison.OrdinalIgnoreCase) >= 0)
                .Select(a => new AllianceListData
                {
                    AllianceId = a.AllianceId,
                    Name = a.Name,
                    NameLanguageId = a.NameLanguageId,
                    Level = a.Level,
                    MemberCount = a.Members.Count,
                    Trophies = a.AllianceTrophies,
                    FlagData = a.FlagData,
                })
                .ToList();
            Answer(answers, op, GameServerOps.GuildListReceived, list);
        }

        private void RequestAllianceData(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            AllianceData alliance = AllianceOf(connection);
            if (alliance != null)
                Answer(answers, op, GameServerOps.GuildDataReceived, alliance);
        }

        /// <summary>
        /// A name another alliance holds (in any case) is refused, with the account's currency
        /// counts, since the client takes the cost when it submits; otherwise the creation cost in
        /// gems is taken and the account leads the new alliance.
        /// </summary>
        private void RequestCreateAlliance(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            var request = Read<NewAllianceModel>(op);
            AccountData account = connection.Account.Data.account;
            if (_alliances.Any(a => string.Equals(a.Name, request.Name.Trim(), StringComparison.OrdinalIgnoreCase)))
            {
                Answer(answers, op, GameServerOps.GuildNameAlreadyTaken, true);
                AnswerCurrencies(answers, op, account);
                return;
            }
            if (account.Gems < AllianceData.CreationCost)
                return;

            account.Gems -= AllianceData.CreationCost;
            var alliance = new AllianceData
            {
                AllianceGuid = Guid.NewGuid(),
                AllianceId = _alliances.Count + 1,
                Name = request.Name.Trim(),
                NameLanguageId = request.NameLanguageId,
                FlagData = request.Flag,
                AnnouncementMessage = string.Empty,
                Level = 1,
                AllianceTimestamp = DateTime.UtcNow,
            };
            alliance.Init();
            alliance.Members.Add(account.AccountID, NewMember(account, AllianceRanks.Leader));
            _alliances.Add(alliance);

            account.AllianceGuid = alliance.AllianceGuid;
            account.PendingAllianceId = 0;
            account.LastAllianceMembership = DateTime.UtcNow;
            Answer(answers, op, GameServerOps.GuildCreated, alliance);
        }

        private static AllianceMemberData NewMember(AccountData account, AllianceRanks rank)
        {
            return new AllianceMemberData
            {
                AccountId = account.AccountID,
                Rank = rank,
                Name = account.DisplayName,
                NameLanguageId = account.DisplayNameLanguageId,
                TrophyCount = account.Trophies,
                IsOnline = true,
            };
        }

        /// <summary>
        /// The request waits among the alliance's pending members until its leader or a captain
        /// accepts or rejects it.
        /// </summary>
        private void RequestAllianceMembership(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            var request = Read<AllianceMembershipRequestModel>(op);
            AccountData account = connection.Account.Data.account;
            AllianceData alliance = _alliances.FirstOrDefault(a => a.AllianceId == request.AllianceId);
            if (alliance == null || account.AllianceGuid != Guid.Empty)
                return;

            account.PendingAllianceId = alliance.AllianceId;
            var pending = new AlliancePendingMemberData
            {
                AccountId = account.AccountID,
                Name = account.DisplayName,
                NameLanguageId = account.DisplayNameLanguageId,
                Message = request.Message,
                MessageLanguageId = request.MessageLanguageId,
                TrophyCount = account.Trophies,
                Timestamp = DateTime.UtcNow,
            };
            alliance.PendingMembers[account.AccountID] = pending;
            PushToMembers(alliance, connection, GameServerOps.GuildMemberRequested, pending);
        }

        private void RequestCancelAllianceMembershipRequest(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            AccountData account = connection.Account.Data.account;
            foreach (AllianceData alliance in _alliances)
            {
                alliance.PendingMembers.Remove(account.AccountID);
            }
            account.PendingAllianceId = 0;
        }

        /// <summary>
        /// The leader or a captain takes a pending member in; the new member finds the alliance
        /// in its account data.
        /// </summary>
        private void RequestAcceptAllianceMembershipRequest(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            int accountId = Read<int>(op);
            AllianceData alliance = AllianceOf(connection);
            StandInAccount member = _accounts.ById(accountId);
            if (alliance == null || member == null || !IsOfficer(connection, alliance)
                || !alliance.PendingMembers.Remove(accountId))
                return;

            AccountData memberAccount = member.Data.account;
            if (memberAccount.AllianceGuid != Guid.Empty || alliance.Members.Count >= AllianceData.MaxMembers)
                return;
            memberAccount.AllianceGuid = alliance.AllianceGuid;
            memberAccount.PendingAllianceId = 0;
            memberAccount.LastAllianceMembership = DateTime.UtcNow;
            AllianceMemberData added = NewMember(memberAccount, AllianceRanks.Member);
            added.IsOnline = false;
            alliance.Members.Add(accountId, added);

            var acceptance = new AllianceMembershipAcceptanceModel
            {
                AccountId = accountId,
                AllianceGuid = alliance.AllianceGuid,
                AllianceName = alliance.Name,
                AllianceNameLanguageId = alliance.NameLanguageId,
            };
            AnswerMembers(alliance, connection, op, answers, GameServerOps.GuildMemberAccepted, acceptance);
            AnswerMembers(alliance, connection, op, answers, GameServerOps.GuildMemberAdded, added);
        }

        private void RequestRejectAllianceMembershipRequest(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            int accountId = Read<int>(op);
            AllianceData alliance = AllianceOf(connection);
            if (alliance == null || !IsOfficer(connection, alliance) || !alliance.PendingMembers.Remove(accountId))
                return;

            StandInAccount member = _accounts.ById(accountId);
            if (member != null)
            {
                member.Data.account.PendingAllianceId = 0;
                Push(member, GameServerOps.GuildMemberRejected, accountId);
            }
            AnswerMembers(alliance, connection, op, answers, GameServerOps.GuildMemberRejected, accountId);
        }

        /// <summary>
        /// The client has already cleared its alliance. A leaving leader hands the lead to the
        /// longest-standing member left; the last member to leave ends the alliance.
        /// </summary>
        private void RequestLeaveAlliance(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            AllianceData alliance = AllianceOf(connection);
            AccountData account = connection.Account.Data.account;
            account.AllianceGuid = Guid.Empty;
            account.PendingAllianceId = 0;
            if (alliance == null)
                return;

            AllianceMemberData leaving = alliance.Members[account.AccountID];
            alliance.Members.Remove(account.AccountID);
            if (alliance.Members.Count == 0)
            {
                _alliances.Remove(alliance);
                return;
            }
            PushToMembers(alliance, connection, GameServerOps.GuildMemberRemoved, account.AccountID);
            if (leaving.Rank == AllianceRanks.Leader)
            {
                // The members' clients raise a rank one step per promotion.
                AllianceMemberData heir = alliance.Members.Values.First();
                while (heir.Rank < AllianceRanks.Leader)
                {
                    heir.Rank++;
                    PushToMembers(alliance, connection, GameServerOps.GuildMemberPromoted, heir.AccountId);
                }
            }
        }

        private void SubmitAllianceChatMessage(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            string text = Read<string>(op);
            AllianceData alliance = AllianceOf(connection);
            if (alliance == null || string.IsNullOrEmpty(text))
                return;

            AccountData account = connection.Account.Data.account;
            var message = new ChatMessage
            {
                MessageId = alliance.ChatLog.Count + 1,
                SourceId = account.AccountID,
                SourceName = account.DisplayName,
                SourceNameLanguageId = account.DisplayNameLanguageId,
                Timestamp = DateTime.UtcNow,
                Message = text,
                MessageType = ChatMessageTypes.Player,
            };
            alliance.ChatLog.Add(message);
            AnswerMembers(alliance, connection, op, answers, GameServerOps.GuildChatLogModified, message);
        }

        private void RequestAllianceGoldDeposit(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            Deposit(connection, op, answers, CurrencyTypes.Gold);
        }

        private void RequestAllianceGemDeposit(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            Deposit(connection, op, answers, CurrencyTypes.Gems);
        }

        /// <summary>
        /// Moves the amount from the account into the alliance vault and logs it as the member's
        /// donation. An amount the account does not hold is refused.
        /// </summary>
        private void Deposit(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers, CurrencyTypes currency)
        {
            int amount = Read<int>(op);
            AllianceData alliance = AllianceOf(connection);
            AccountData account = connection.Account.Data.account;
            if (alliance == null || amount <= 0 || !Spend(account, currency, amount))
                return;

            if (currency == CurrencyTypes.Gold)
            {
                alliance.StoredGold += amount;
                AnswerMembers(alliance, connection, op, answers, GameServerOps.GuildGoldStorageModified, alliance.StoredGold);
            }
            else
            {
                alliance.StoredGems += amount;
                AnswerMembers(alliance, connection, op, answers, GameServerOps.GuildGemStorageModified, alliance.StoredGems);
            }

            var transaction = new AllianceMemberTransactionModel
            {
                AccountId = account.AccountID,
                Currency = currency,
                Amount = amount,
                Timestamp = DateTime.UtcNow,
                TransactionType = (int)AllianceTransactionTypes.Donation,
            };
            alliance.TransactionLog.Add(transaction);
            AllianceMemberData member;
            if (alliance.Members.TryGetValue(account.AccountID, out member))
            {
                if (currency == CurrencyTypes.Gold)
                    member.GoldContributions += amount;
                else
                    member.GemContributions += amount;
            }
            AnswerMembers(alliance, connection, op, answers, GameServerOps.GuildTransactionLogModified, transaction);
        }

        /// <summary>
        /// The asker's rank and the named member's, for the rank ops; null when either is not a
        /// member of the asker's alliance.
        /// </summary>
        private AllianceMemberData[] AskerAndMember(Connection connection, AllianceData alliance, int accountId)
        {
            AllianceMemberData asker, member;
            if (alliance == null || !alliance.Members.TryGetValue(connection.Account.AccountID, out asker)
                || !alliance.Members.TryGetValue(accountId, out member))
                return null;
            return new[] { asker, member };
        }

        /// <summary>
        /// A member ranked below the asker goes one rank up. A captain the leader promotes takes
        /// the lead, and the leader steps down to captain.
        /// </summary>
        private void RequestPromoteAllianceMember(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            int accountId = Read<int>(op);
            AllianceData alliance = AllianceOf(connection);
            AllianceMemberData[] ranks = AskerAndMember(connection, alliance, accountId);
            if (ranks == null || ranks[1].Rank >= ranks[0].Rank)
                return;

            ranks[1].Rank++;
            AnswerMembers(alliance, connection, op, answers, GameServerOps.GuildMemberPromoted, accountId);
            if (ranks[1].Rank == AllianceRanks.Leader)
            {
                ranks[0].Rank = AllianceRanks.Captain;
                AnswerMembers(alliance, connection, op, answers, GameServerOps.GuildMemberDemoted, ranks[0].AccountId);
            }
        }

        /// <summary>
        /// A captain ranked below the asker becomes a member.
        /// </summary>
        private void RequestDemoteAllianceMember(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            int accountId = Read<int>(op);
            AllianceData alliance = AllianceOf(connection);
            AllianceMemberData[] ranks = AskerAndMember(connection, alliance, accountId);
            if (ranks == null || ranks[1].Rank != AllianceRanks.Captain || ranks[1].Rank >= ranks[0].Rank)
                return;

            ranks[1].Rank = AllianceRanks.Member;
            AnswerMembers(alliance, connection, op, answers, GameServerOps.GuildMemberDemoted, accountId);
        }

        /// <summary>
        /// A member ranked below the asker leaves the alliance; everyone, the kicked member
        /// included, hears of it.
        /// </summary>
        private void RequestKickAllianceMember(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            int accountId = Read<int>(op);
            AllianceData alliance = AllianceOf(connection);
            AllianceMemberData[] ranks = AskerAndMember(connection, alliance, accountId);
            if (ranks == null || ranks[1].Rank >= ranks[0].Rank)
                return;

            AnswerMembers(alliance, connection, op, answers, GameServerOps.GuildMemberRemoved, accountId);
            alliance.Members.Remove(accountId);
            AccountData kicked = _accounts.ById(accountId).Data.account;
            kicked.AllianceGuid = Guid.Empty;
            kicked.PendingAllianceId = 0;
        }

        /// <summary>
        /// Only the leader writes the announcement (the menu shows the edit button to the leader
        /// alone).
        /// </summary>
        private void EditAllianceAnnouncement(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            var request = Read<EditAllianceAnnouncementModel>(op);
            AllianceData alliance = AllianceOf(connection);
            AllianceMemberData asker;
            if (alliance == null || !alliance.Members.TryGetValue(connection.Account.AccountID, out asker) || asker.Rank != AllianceRanks.Leader)
                return;

            alliance.AnnouncementMessage = request.Message ?? string.Empty;
            alliance.AnnouncementMessageLanguageId = request.MessageLanguageId;
            AnswerMembers(alliance, connection, op, answers, GameServerOps.GuildAnnouncementReceived, new EditAllianceAnnouncementModel
            {
                Message = alliance.AnnouncementMessage,
                MessageLanguageId = alliance.AnnouncementMessageLanguageId,
            });
        }

        private bool IsOfficer(Connection connection, AllianceData alliance)
        {
            AllianceMemberData asker;
            return alliance != null && alliance.Members.TryGetValue(connection.Account.AccountID, out asker) && asker.Rank >= AllianceRanks.Captain;
        }

        /// <summary>
        /// A captain or the leader buys the boost with the vault's gems; it runs from now for its
        /// duration.
        /// </summary>
        private void RequestPurchaseAllianceBoost(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            int boostId = Read<int>(op);
            AllianceData alliance = AllianceOf(connection);
            AllianceBoost boost;
            if (!IsOfficer(connection, alliance) || !_gameData.Metadata._AllianceBoosts.TryGetValue(boostId, out boost)
                || alliance.StoredGems < boost.Cost)
                return;

            alliance.StoredGems -= boost.Cost;
            var active = new AllianceBoostData { Id = boostId, StartTime = DateTime.UtcNow };
            alliance.Boosts[boostId] = active;
            AnswerMembers(alliance, connection, op, answers, GameServerOps.GuildGemStorageModified, alliance.StoredGems);
            AnswerMembers(alliance, connection, op, answers, GameServerOps.GuildBoostActivated, active);
        }

        /// <summary>
        /// A captain or the leader raises the alliance a level with the vault's gold, while the
        /// level has an upgrade cost.
        /// </summary>
        private void RequestPurchaseAllianceUpgrade(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            AllianceData alliance = AllianceOf(connection);
            if (!IsOfficer(connection, alliance) || alliance.UpgradeCost <= 0 || alliance.StoredGold < alliance.UpgradeCost)
                return;

            alliance.StoredGold -= alliance.UpgradeCost;
            alliance.Level++;
            AnswerMembers(alliance, connection, op, answers, GameServerOps.GuildGoldStorageModified, alliance.StoredGold);
            AnswerMembers(alliance, connection, op, answers, GameServerOps.GuildLevelModified, alliance.Level);
        }
    }
}
