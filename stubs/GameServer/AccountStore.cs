// Part of the game's server stand-in (stubs/GameServer): the accounts, devices and sessions, kept in memory only.
using System;
using System.Collections.Generic;
using System.Linq;
using TorlaNex.MightAndMayhem.Client.Auth;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.Social.Models;

namespace GameServer
{
    /// <summary>
    /// One player account: a device's guest account until RegisterUser gives it an e-mail and password.
    /// </summary>
    public class StandInAccount
    {
        public Guid AccountGuid { get; set; }
        public int AccountID { get; set; }
        public Guid DeviceGuid { get; set; }
        public string Email { get; set; }
        public string Password { get; set; }
        public bool IsRegistered { get; set; }

        /// <summary>
        /// The role the account's sessions carry (AuthManager.IsModOrAdmin reads it).
        /// </summary>
        public string Role { get; set; }
        public FullAccountData Data { get; set; }
        public Dictionary<int, FriendshipTypes> Friends { get; } = new Dictionary<int, FriendshipTypes>();
        public List<GameMessage> Inbox { get; } = new List<GameMessage>();

        public string DisplayName
        {
            get { return Data.account.DisplayName; }
        }
    }

    public class AccountStore
    {
        private readonly List<StandInAccount> _accounts = new List<StandInAccount>();
        private readonly Dictionary<Guid, StandInAccount> _sessions = new Dictionary<Guid, StandInAccount>();

        public StandInAccount Add(StandInAccount account)
        {
            account.AccountID = _accounts.Count + 1;
            _accounts.Add(account);
            return account;
        }

        public StandInAccount ByGuid(Guid accountGuid)
        {
            return _accounts.FirstOrDefault(a => a.AccountGuid == accountGuid);
        }

        public IEnumerable<StandInAccount> All
        {
            get { return _accounts; }
        }

        public StandInAccount ById(int accountId)
        {
            return _accounts.FirstOrDefault(a => a.AccountID == accountId);
        }

        public StandInAccount ByEmail(string email)
        {
            return _accounts.FirstOrDefault(a => a.Email != null && string.Equals(a.Email, email.Trim(), StringComparison.OrdinalIgnoreCase));
        }

        public StandInAccount BySession(Guid sessionGuid)
        {
            StandInAccount account;
            return _sessions.TryGetValue(sessionGuid, out account) ? account : null;
        }

        /// <summary>
        /// Starts a new session for the account and returns what the client stores in its auth config.
        /// </summary>
        public AuthSessionResponseModel OpenSession(StandInAccount account)
        {
            Guid sessionGuid = Guid.NewGuid();
            _sessions[sessionGuid] = account;
            return SessionInfo(account, sessionGuid);
        }

        public AuthSessionResponseModel SessionInfo(StandInAccount account, Guid sessionGuid)
        {
            return new AuthSessionResponseModel
            {
                SessionGuid = sessionGuid,
                AccountGuid = account.AccountGuid,
                DeviceGuid = account.DeviceGuid,
                IsRegistered = account.IsRegistered,
                DisplayName = account.DisplayName,
                AccountID = account.AccountID,
                AccountEmail = account.Email,
                Role = account.Role,
            };
        }
    }
}
