// Part of the game's server stand-in (stubs/GameServer): one method per client op, each answering with the server op and model the client's handler reads.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ProtoBuf;
using TorlaNex.Authentication.Client.Models;
using TorlaNex.MightAndMayhem.Client.Auth;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.Network.Models;
using TorlaNex.Social.Models;

namespace GameServer
{
    /// <summary>
    /// Adding an op is one method and one line in the table. Ops run one at a time under one lock,
    /// so the handlers share the account store without further locking.
    /// </summary>
    public partial class OpHandlers
    {
        private delegate void Handler(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers);

        private readonly Dictionary<GameClientOps, Handler> _handlers;
        private readonly GameData _gameData;
        private readonly AccountStore _accounts = new AccountStore();
        private readonly object _lock = new object();
        private readonly List<Connection> _connections = new List<Connection>();

        public OpHandlers(GameData gameData)
        {
            _gameData = gameData;
            _handlers = new Dictionary<GameClientOps, Handler>
            {
                { GameClientOps.GameValidation, GameValidation },
                { GameClientOps.RegisterDevice, RegisterDevice },
                { GameClientOps.AuthenticateUser, AuthenticateUser },
                { GameClientOps.RegisterUser, RegisterUser },
                { GameClientOps.SetDisplayName, SetDisplayName },
                { GameClientOps.SetSessionID, ValidateSession },
                { GameClientOps.LoadGameMetadata, LoadGameMetadata },
                { GameClientOps.RequestLanguageData, RequestLanguageData },
                { GameClientOps.SetLanguage, SetLanguage },
                { GameClientOps.ReloadAccountData, ReloadAccountData },
                { GameClientOps.AccountHeartbeat, AccountHeartbeat },
                { GameClientOps.LogClientError, LogClientError },
                { GameClientOps.UpdateEUAgreements, UpdateEUAgreements },
                { GameClientOps.SetContextualTutorialCompleted, SetContextualTutorialCompleted },
                { GameClientOps.GetSystemMailbox, GetSystemMailbox },
            };
            AddBattleHandlers();
            AddOtherBattleHandlers();
            AddBarracksHandlers();
            AddShopHandlers();
            AddAllianceHandlers();
            AddAllianceRaidHandlers();
            AddSocialHandlers();
            AddRewardHandlers();
            AddTutorialHandlers();
            AddEliteTournamentHandlers();
            AddAccountHandlers();
            AddDuelHandlers();
        }

        // Each job's ops are in a file of their own (OpHandlers.<Job>.cs), added to the table here.
        partial void AddBattleHandlers();
        partial void AddOtherBattleHandlers();
        partial void AddBarracksHandlers();
        partial void AddShopHandlers();
        partial void AddAllianceHandlers();
        partial void AddAllianceRaidHandlers();
        partial void AddSocialHandlers();
        partial void AddRewardHandlers();
        partial void AddTutorialHandlers();
        partial void AddEliteTournamentHandlers();
        partial void AddAccountHandlers();
        partial void AddDuelHandlers();

        /// <summary>
        /// The routing host's answer (ServerInfo's key=value lines), pointing the client at this
        /// server. The relay (the client's IPv6 fallback) names ::1, where nothing listens: the
        /// stand-in serves 127.0.0.1 only.
        /// </summary>
        public string RoutingAnswer(int port)
        {
            return "instanceServer=127.0.0.1\n"
                + "instancePort=" + port + "\n"
                + "relayServer=::1\n"
                + "relayPort=" + port + "\n"
                + "assetServer=http://127.0.0.1:" + port + "\n";
        }

        public ServerOpResponseModel Handle(Connection connection, GameOpRequestModel request)
        {
            var response = new ServerOpResponseModel();
            lock (_lock)
            {
                foreach (ClientOperationItemModel op in request.Ops)
                {
                    var answers = new List<ServerOperationItemModel>();
                    Handler handler;
                    if (_handlers.TryGetValue(op.op, out handler))
                    {
                        handler(connection, op, answers);
                    }

                    string answered = handler == null ? "(no handler)"
                        : answers.Count == 0 ? "(no answer)"
                        : string.Join(", ", answers.Select(a => a.op.ToString()));
                    Console.WriteLine("[conn {0}] <- {1} #{2} -> {3}", connection.Id, op.op, op.sequence, answered);
                    response.Ops.AddRange(answers);
                }
            }
            return response;
        }

        /// <summary>
        /// The game clients connected now: their accounts are the players online.
        /// </summary>
        public void Connected(Connection connection)
        {
            lock (_lock)
                _connections.Add(connection);
        }

        public void Disconnected(Connection connection)
        {
            lock (_lock)
                _connections.Remove(connection);
        }

        private bool IsOnline(StandInAccount account)
        {
            return _connections.Any(c => c.Account == account);
        }

        /// <summary>
        /// Sends an op to another player's client on the server's own account, as the real server
        /// pushes to a player (a duel request, the opponent's move); a player not online gets nothing.
        /// </summary>
        private void Push(StandInAccount account, GameServerOps serverOp, byte[] data)
        {
            foreach (Connection client in _connections.Where(c => c.Account == account))
            {
                var response = new ServerOpResponseModel();
                response.Ops.Add(new ServerOperationItemModel { op = serverOp, data = data });
                client.Send(response);
                Console.WriteLine("[conn {0}] -> {1}", client.Id, serverOp);
            }
        }

        private void Push<T>(StandInAccount account, GameServerOps serverOp, T model)
        {
            Push(account, serverOp, StandInServer.Serialize(model));
        }

        private static void Answer<T>(List<ServerOperationItemModel> answers, ClientOperationItemModel op, GameServerOps serverOp, T model)
        {
            answers.Add(new ServerOperationItemModel
            {
                op = serverOp,
                sequence = op.sequence,
                data = StandInServer.Serialize(model),
            });
        }

        private static T Read<T>(ClientOperationItemModel op)
        {
            return Serializer.Deserialize<T>(new MemoryStream(op.data ?? new byte[0]));
        }

        private static AuthErrorResponseModel Error(AccountServerResponseCode code, string message)
        {
            return new AuthErrorResponseModel { ErrorCode = code, ResponseMessage = message };
        }

        #region System and authentication
        private void GameValidation(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            Answer(answers, op, GameServerOps.GameValidation, new ValidateGameResponseModel
            {
                GameVersion = _gameData.Server.GameVersion,
                MetadataVersion = _gameData.Metadata.Version,
                ServerBuild = _gameData.Server.ServerBuild,
                MetadataHash = _gameData.MetadataHash,
                SystemOffline = _gameData.Server.SystemOffline,
            });
        }

        /// <summary>
        /// A new device gets a new guest account and a session. The client handles the answer as a
        /// completed session validation (DeviceRegisteredServerOp shares that path).
        /// </summary>
        private void RegisterDevice(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            var request = Read<DeviceRegistrationRequestModel>(op);
            StandInAccount account = NewAccount(request.DeviceGuid == Guid.Empty ? Guid.NewGuid() : request.DeviceGuid);
            connection.Account = account;
            Answer(answers, op, GameServerOps.SessionValidationCompleted, _accounts.OpenSession(account));
        }

        /// <summary>
        /// With an e-mail: checks it and the password. Without one: a device login by account guid,
        /// which only the device the account belongs to may make.
        /// </summary>
        private void AuthenticateUser(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            var request = Read<AuthenticateUserRequestModel>(op);
            StandInAccount account;
            if (!string.IsNullOrEmpty(request.Email))
            {
                account = _accounts.ByEmail(request.Email);
                if (account == null)
                {
                    Answer(answers, op, GameServerOps.AccountAuthenticationFailed, Error(AccountServerResponseCode.AccountNotFound, "No account uses this e-mail address."));
                    return;
                }
                if (account.Password != request.Password)
                {
                    Answer(answers, op, GameServerOps.AccountAuthenticationFailed, Error(AccountServerResponseCode.InvalidLoginCredentials, "Wrong password."));
                    return;
                }
                if (request.DeviceGuid != Guid.Empty)
                    account.DeviceGuid = request.DeviceGuid;
            }
            else
            {
                account = _accounts.ByGuid(request.AccountGuid);
                if (account == null || account.DeviceGuid != request.DeviceGuid)
                {
                    Answer(answers, op, GameServerOps.AccountAuthenticationFailed, Error(AccountServerResponseCode.AccountNotFound, "Unknown account or device."));
                    return;
                }
            }

            connection.Account = account;
            Answer(answers, op, GameServerOps.AccountAuthenticated, _accounts.OpenSession(account));
        }

        /// <summary>
        /// Gives the session's guest account an e-mail, password and display name.
        /// </summary>
        private void RegisterUser(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            var request = Read<RegisterUserRequestModel>(op);
            StandInAccount account = _accounts.BySession(request.SessionGuid) ?? _accounts.ByGuid(request.AccountGuid);
            if (account == null)
            {
                Answer(answers, op, GameServerOps.AccountRegistrationFailed, Error(AccountServerResponseCode.ErrorInvalidAccountInfo, "Unknown session."));
                return;
            }
            StandInAccount holder = _accounts.ByEmail(request.Email);
            if (holder != null && holder != account)
            {
                Answer(answers, op, GameServerOps.AccountRegistrationFailed, Error(AccountServerResponseCode.ErrorAccountExists, "This e-mail address is already registered."));
                return;
            }

            account.Email = request.Email.Trim();
            account.Password = request.Password;
            account.IsRegistered = true;
            if (!string.IsNullOrWhiteSpace(request.DisplayName))
            {
                account.Data.account.DisplayName = request.DisplayName;
                account.Data.account.DisplayNameLanguageId = request.DisplayNameLanguageId;
            }
            connection.Account = account;
            Answer(answers, op, GameServerOps.AccountRegistered, _accounts.OpenSession(account));
        }

        /// <summary>
        /// The client has already taken the name (Account.ChangeDisplayname checks it); the server
        /// keeps it for the next sign-in. Nothing answers.
        /// </summary>
        private void SetDisplayName(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            var request = Read<SetDisplayNameRequestModel>(op);
            StandInAccount account = _accounts.ByGuid(request.AccountGuid);
            if (account == null)
                return;
            account.Data.account.DisplayName = request.DisplayName;
            account.Data.account.DisplayNameLanguageId = request.DisplayNameLanguageId;
        }

        private void ValidateSession(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            var request = Read<ValidateSessionRequestModel>(op);
            StandInAccount account = _accounts.BySession(request.SessionGuid);
            if (account == null)
            {
                Answer(answers, op, GameServerOps.SessionValidationFailed, Error(AccountServerResponseCode.INVALID_SESSION_ID, "Unknown session."));
                return;
            }
            connection.Account = account;
            Answer(answers, op, GameServerOps.SessionValidationCompleted, _accounts.SessionInfo(account, request.SessionGuid));
        }

        private StandInAccount NewAccount(Guid deviceGuid)
        {
            NewAccountSettings settings = _gameData.NewAccount;
            var account = _accounts.Add(new StandInAccount
            {
                AccountGuid = Guid.NewGuid(),
                DeviceGuid = deviceGuid,
                Data = new FullAccountData(),
                Role = settings.Role,
            });

            AccountData data = account.Data.account;
            data.AccountGuid = account.AccountGuid;
            data.AccountID = account.AccountID;
            data.DisplayName = "Player" + account.AccountID;
            data.Gold = settings.Gold;
            data.Gems = settings.Gems;
            data.Orbs = settings.Orbs;
            data.Dust = settings.Dust;
            data.Tokens = settings.Tokens;
            data.PlayerLevel = settings.PlayerLevel;
            data.Trophies = settings.Trophies;
            data.CampaignDifficulty = settings.CampaignDifficulty;
            data.TutorialProgress = settings.TutorialProgress;
            data.StandardItemCrates = settings.StandardItemCrates;
            data.StandardCharacterCrates = settings.StandardCharacterCrates;
            data.Flags = settings.Flags;
            data.AccountCreationTimestamp = DateTime.UtcNow;
            foreach (CharacterData start in settings.StartingCharacters)
            {
                data.CHaracters.Add(new CharacterData(start.CharacterId, start.Level, start.Evolution));
            }
            // Battle flag 1 is the one the client falls back to (Account.Init_Shop); every account owns it.
            data.BattleFlags.Add(1);
            data.ActiveBattleFlagID = 1;
            // The next free rewarded ad (the client's reading of LastAdWatched): a new account has
            // none saved up, its first is free now.
            data.LastAdWatched = data.AccountCreationTimestamp;
            return account;
        }
        #endregion

        #region Game data and account data
        private void LoadGameMetadata(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            answers.Add(new ServerOperationItemModel
            {
                op = GameServerOps.GameMetadataLoaded,
                sequence = op.sequence,
                data = _gameData.CompressedMetadata,
            });
        }

        private void RequestLanguageData(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            int languageId = Read<int>(op);
            byte[] table;
            if (!_gameData.CompressedStrings.TryGetValue(languageId, out table))
            {
                // A language without a table gets the first one, under the id asked for.
                table = _gameData.CompressedStrings.Values.First();
            }
            Answer(answers, op, GameServerOps.LanguageDataReceived, new LanguageData { Id = languageId, Data = table });
        }

        private void SetLanguage(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (connection.Account != null)
                connection.Account.Data.account.ActiveLanguageId = Read<int>(op);
        }

        private void ReloadAccountData(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            if (connection.Account == null)
                return;
            connection.Account.Data.account.CurrentServerTime = DateTime.UtcNow;
            UpdateRewards(connection.Account.Data.account);
            Answer(answers, op, GameServerOps.AccountDataLoaded, connection.Account.Data);
        }

        private void AccountHeartbeat(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
        }

        private void LogClientError(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            var error = Read<ClientErrorLogModel>(op);
            Console.WriteLine("[conn {0}] client error: {1}", connection.Id, error.ErrorMessage);
        }

        /// <summary>
        /// The payload is bool[] { terms of service, privacy }.
        /// </summary>
        private void UpdateEUAgreements(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            bool[] agreements = Read<bool[]>(op);
            if (connection.Account == null || agreements == null || agreements.Length < 2)
                return;
            connection.Account.Data.account.EUToSAgreement = agreements[0];
            connection.Account.Data.account.EUPrivacyAgreement = agreements[1];
        }

        /// <summary>
        /// The workshop's first visit ends its tutorial by giving the account an item.
        /// </summary>
        private void SetContextualTutorialCompleted(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            var tutorial = Read<ContextualTutorials>(op);
            if (connection.Account != null && !connection.Account.Data.account.ContextualTutorials.Contains(tutorial))
            {
                connection.Account.Data.account.ContextualTutorials.Add(tutorial);
                if (tutorial == ContextualTutorials.FirstWorkshop)
                    GiveFirstWorkshopItem(connection.Account.Data.account, op, answers);
            }
        }
        #endregion

        #region Mail (nothing is kept yet: the mailbox is empty)
        private void GetSystemMailbox(Connection connection, ClientOperationItemModel op, List<ServerOperationItemModel> answers)
        {
            Answer(answers, op, GameServerOps.SystemMailboxReceived, new List<SystemMessage>());
        }
        #endregion
    }
}
