/*
 * Runs the client's startup handshake and login, and keeps local character data in step with the
 * server. RequestGameValidation queues the first request. GameValidationServerOp records the
 * versions the server expects, clears Unity's cache when the game version changes, and stops at
 * the outdated-app or maintenance screen; otherwise it starts player authentication. The
 * authentication, registration and session-validation handlers store session info through
 * AuthManager.SetAuthSessionInfo when the reply carries a non-empty SessionGuid, then move Game to
 * GameMetadataLoad; an empty or missing session goes to FatalException. The failure handlers
 * either raise events for the UI or send the game to the login, device registration or
 * locked-account state. The last block replaces or adds characters and removes items that an
 * upgrade used up.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using TorlaNex.Authentication.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.MightAndMayhem.Client.Auth;
using TorlaNex.AppUtilities;
using TorlaNex.Social.Models;
using Facebook.Unity;

//This is a partial class, so add your GameOpration Client requests here //
//or make a new partial class if you have a lot of server requests to make //
public static partial class GameOperations
{
    #region SERVER OPERATIONS

    /// <summary>
    /// Each success event is raised after the session info is stored and before the game state
    /// changes. The failure events carry the server's error code and message.
    /// </summary>
    public static event Action OnAccountAuthenticated;
    public static event Action<AccountServerResponseCode, string> OnAccountAuthenticationFailed;
    public static event Action OnAccountRegistered;
    public static event Action<AccountServerResponseCode, string> OnAccountRegistrationFailed;
    public static event Action OnSessionValidated;
    public static event Action OnSessionValidationFailed;

    public static void GameValidationServerOp(ServerOperationItemModel sop)
    {
        var data = OpSerializer<ValidateGameResponseModel>.Deserialize(sop.data);

        ExpectedClientVersion = data.GameVersion;
        ExpectedMetadataVersion = data.MetadataVersion;

        // The hash is copied into a new array rather than kept by reference. A null hash leaves
        // ExpectedMetadataHash unchanged.
        if (data.MetadataHash != null)
        {
            ExpectedMetadataHash = new byte[data.MetadataHash.Length];
            data.MetadataHash.CopyTo(ExpectedMetadataHash, 0);
        }

        // On first launch the stored version is set to 0, so the comparison below clears the cache
        // unless the server reports version 0.
        if (!PlayerPrefs.HasKey("GameVersion")) PlayerPrefs.SetInt("GameVersion", 0);

        // Any difference, higher or lower, clears Unity's asset cache and stores the server's
        // version. For example, stored 0 and server 12 clears the cache and stores 12.
        if (PlayerPrefs.GetInt("GameVersion") != data.GameVersion)
        {
            UnityEngine.Caching.CleanCache();
            PlayerPrefs.SetInt("GameVersion", data.GameVersion);
        }


        // This check comes after the version is stored, so an outdated client has still recorded
        // the new version. A server version above ManagerInit.GameVersionCode stops here; an equal
        // or lower one goes on.
        if (data.GameVersion > ManagerInit.GameVersionCode)
        {
            OutdatedAppMenu.Show();
            return;
        }

        // The maintenance check is reached only when the app is up to date.
        if (data.SystemOffline) //Checks to see if the server is down
        {
            ModalSystemMaintenance.Show();
            return;
        }

        // Authentication starts only when both checks pass.
        AuthManager.StartPlayerAuthentication();
    }
    public static void AccountAuthenticatedServerOp(ServerOperationItemModel sop)
    {
        var authResponse = OpSerializer<AuthSessionResponseModel>.Deserialize(sop.data);
        // An empty SessionGuid counts as a fatal error, not as an authentication failure.
        if (authResponse.SessionGuid != System.Guid.Empty)
        {
            AuthManager.SetAuthSessionInfo(authResponse);
            if (OnAccountAuthenticated != null) OnAccountAuthenticated.Invoke();
            Game.TransitionGameState(GameRunningState.GameMetadataLoad);
            return;
        }
        Game.TransitionGameState(GameRunningState.FatalException);
    }
    public static void AccountAuthenticationFailedServerOp(ServerOperationItemModel sop)
    {
        // With a subscriber, the error is passed on, and a null, empty or whitespace-only message
        // becomes "Login Failed"; for example, "  " is replaced. With no subscriber, the stored
        // device data is wiped and the game goes back to device registration, and the payload is
        // never read.
        if (OnAccountAuthenticationFailed != null)
        {
            var error = OpSerializer<AuthErrorResponseModel>.Deserialize(sop.data);
            OnAccountAuthenticationFailed(error.ErrorCode, string.IsNullOrEmpty((error.ResponseMessage ?? string.Empty).Trim()) ? "Login Failed" : error.ResponseMessage);
        }
        else
        {
            AuthManager.WipeDevData();
            Game.TransitionGameState(GameRunningState.DeviceRegistration);
        }

    }
    public static void AccountRegisteredServerOp(ServerOperationItemModel sop)
    {
        var authResponse = OpSerializer<AuthSessionResponseModel>.Deserialize(sop.data);
        if (authResponse.SessionGuid != System.Guid.Empty)
        {
            AuthManager.SetAuthSessionInfo(authResponse);
            if (OnAccountRegistered != null) OnAccountRegistered.Invoke();
            // Unlike authentication, registration triggers a metadata load only if metadata is not
            // loaded yet, so registering mid-game does not reload it.
            if (!GameMetadata.GameMetadataLoaded)
            {
                Game.TransitionGameState(GameRunningState.GameMetadataLoad);
            }
            return;
        }
        Game.TransitionGameState(GameRunningState.FatalException);
    }
    public static void AccountRegistrationFailedServerOp(ServerOperationItemModel sop)
    {
        // The payload is always deserialized, but the game state is left to subscribers and the
        // message is passed on as received.
        var error = OpSerializer<AuthErrorResponseModel>.Deserialize(sop.data);
        if (OnAccountRegistrationFailed != null)
        {
            OnAccountRegistrationFailed(error.ErrorCode, error.ResponseMessage);
        }
    }
    public static void SessionValidationCompletedServerOp(ServerOperationItemModel sop)
    {
        // A null payload and an empty SessionGuid both end in FatalException.
        if (sop.data != null)
        {
            var authResponse = OpSerializer<AuthSessionResponseModel>.Deserialize(sop.data);
            if (authResponse.SessionGuid != System.Guid.Empty)
            {
                AuthManager.SetAuthSessionInfo(authResponse);
                if (OnSessionValidated != null) OnSessionValidated.Invoke();
                Game.TransitionGameState(GameRunningState.GameMetadataLoad);
                return;
            }
        }
        Game.TransitionGameState(GameRunningState.FatalException);
    }
    public static void SessionValidationFailedServerOp(ServerOperationItemModel sop)
    {
        if (sop.data != null)
        {
            var error = OpSerializer<AuthErrorResponseModel>.Deserialize(sop.data);
            // AccountLocked shows the locked-account menu. INVALID_SESSION_ID logs in again with
            // the stored device credentials if any exist, or else goes to the login screen.
            // NO_SESSION_EXISTS does nothing, FAILED only logs, and any other code does nothing.
            switch (error.ErrorCode)
            {
                case AccountServerResponseCode.AccountLocked:
                    LockedAccountMenu.Show();
                    break;
                case AccountServerResponseCode.INVALID_SESSION_ID:
                    if (AuthManager.HaveAuthData == true)
                    {
                        RequestAuthenticateDevice();
                    }
                    else
                    {
                        Debug.Log("Validation failed [INVALID_SESSION_ID]. Going to Login Screen.");
                        Game.TransitionGameState(GameRunningState.LoginScreen);
                    }

                    break;
                case AccountServerResponseCode.NO_SESSION_EXISTS:
                    break;
                case AccountServerResponseCode.FAILED:
                    SystemLogger.LogError(error.ResponseMessage, string.Empty);
                    break;
            }
        }
        else if (AuthManager.HaveAuthData == true)
        {
            // A null payload is handled like an invalid session.
            RequestAuthenticateDevice();
        }
        else
        {
            Debug.Log("Validation failed. [sop.data is null] Going to Login Screen.");
            Game.TransitionGameState(GameRunningState.LoginScreen);
        }
        // This event is raised on every path, after the branch above has run.
        if (OnSessionValidationFailed != null)
        {
            OnSessionValidationFailed.Invoke();
        }
    }
    public static void DeviceRegisteredServerOp(ServerOperationItemModel sop)
    {
        // Device registration success shares the session-validation handling, so its payload must
        // be an AuthSessionResponseModel.
        SessionValidationCompletedServerOp(sop);
    }
    public static void DeviceRegistrationFailedServerOP(ServerOperationItemModel sop)
    {
        Game.TransitionGameState(GameRunningState.FatalException);
    }

    #endregion

    #region CLIENT OPERATIONS

    public static void RequestGameValidation()
    {
        ValidateGameRequestModel request = new ValidateGameRequestModel()
        {
            ApplicationGuid = AuthManager.ApplicationGuid,
            DeviceTypeID = Game.DeviceTypeID,
        };

        // Validation uses Immediate priority, like most of the auth requests here.
        var clientOp = new ClientOperationItem()
        {
            op = GameClientOps.GameValidation,
            data = OpSerializer<ValidateGameRequestModel>.Serialize(request),
            priority = GameOpPriorities.Immediate
        };

        GameOperationsManager.EnqueueClient(clientOp);
    }
    public static void RequestRegisterDevice()
    {
        Debug.Log("Registering Device Info");

        // The device description is newline-separated label/value text built from Unity's
        // SystemInfo.
        var device_info = " [Model] " + UnityEngine.SystemInfo.deviceModel + "\n";
        device_info += " [Name]  " + UnityEngine.SystemInfo.deviceName + "\n";
        device_info += " [Type]  " + UnityEngine.SystemInfo.deviceType + "\n";
        device_info += " [OS] " + SystemInfo.operatingSystem + "\n";
        device_info += " [# of Processors] " + SystemInfo.processorCount + "\n";
        device_info += " [Processor Type] " + SystemInfo.processorType + "\n";
        device_info += " [Total System Memory] " + SystemInfo.systemMemorySize + "\n";

        // A new DeviceGuid is generated on every call, so calling again registers a different
        // device id. AuthManager.deviceGuid is not updated here.
        var request = new DeviceRegistrationRequestModel()
        {
            ApplicationGuid = AuthManager.ApplicationGuid,
            DeviceGuid = System.Guid.NewGuid(),
            DeviceTypeID = Game.DeviceTypeID,
            DeviceInfo = device_info,
        };

        var clientOp = new ClientOperationItem()
        {
            op = GameClientOps.RegisterDevice,
            priority = GameOpPriorities.Immediate,
            data = OpSerializer<DeviceRegistrationRequestModel>.Serialize(request),
        };

        GameOperationsManager.EnqueueClient(clientOp);

        Debug.Log("Device Info Op sent to server.");
    }
    public static void RequestAuthenticateDevice()
    {
        SystemLogger.LogDebug("RequestAuthenticateDevice called for ", string.Empty);

        // The account is identified only by the stored application, device and account GUIDs; no
        // credentials are sent.
        AuthenticateUserRequestModel request = new AuthenticateUserRequestModel()
        {
            ApplicationGuid = AuthManager.ApplicationGuid,
            DeviceGuid = AuthManager.deviceGuid,
            AccountGuid = AuthManager.accountGuid,
        };

        // No priority is set, so this op uses ClientOperationItem's default, unlike the other auth
        // requests.
        var clientOp = new ClientOperationItem()
        {
            op = GameClientOps.AuthenticateUser,
            data = OpSerializer<AuthenticateUserRequestModel>.Serialize(request),
        };

        GameOperationsManager.EnqueueClient(clientOp);
    }
    public static void RequestAuthenticateUser(string Username, string Password)
    {
        SystemLogger.LogDebug("RequestAuthenticateUser called for " + Username, string.Empty);

        // AccountGuid is set to Guid.Empty, so the account is identified by the email and
        // password, not by a stored account.
        AuthenticateUserRequestModel request = new AuthenticateUserRequestModel()
        {
            Email = Username,
            Password = Password,
            ApplicationGuid = AuthManager.ApplicationGuid,
            DeviceGuid = AuthManager.deviceGuid,
            AccountGuid = Guid.Empty
        };

        var clientOp = new ClientOperationItem()
        {
            op = GameClientOps.AuthenticateUser,
            data = OpSerializer<AuthenticateUserRequestModel>.Serialize(request),
            priority = GameOpPriorities.Immediate
        };

        GameOperationsManager.EnqueueClient(clientOp);
    }
    public static void RequestAuthenticateSocialUser(SocialNetworkProviders provider)
    {
        // Only Facebook sends anything. Any other provider, or Facebook without an active login,
        // returns without queuing a request or raising an event.
        switch (provider)
        {
            case SocialNetworkProviders.Facebook:
                if (FB.IsLoggedIn)
                {

                    AuthenticateUserRequestModel request = new AuthenticateUserRequestModel()
                    {
                        ApplicationGuid = AuthManager.ApplicationGuid,
                        DeviceGuid = AuthManager.deviceGuid,
                        SocialProvider = SocialNetworkProviders.Facebook,
                        SocialAccountID = AccessToken.CurrentAccessToken.UserId,
                        SocialNetworkToken = AccessToken.CurrentAccessToken.TokenString
                    };

                    var clientOp = new ClientOperationItem()
                    {
                        op = GameClientOps.AuthenticateUser,
                        data = OpSerializer<AuthenticateUserRequestModel>.Serialize(request),
                        priority = GameOpPriorities.Immediate
                    };

                    GameOperationsManager.EnqueueClient(clientOp);
                }

                break;
        }
    }
    public static void BindSocialAccountRequest(SocialNetworkProviders provider)
    {
        SystemLogger.LogDebug(string.Format("Binding social token with displayname {0}", Account.DisplayName), "SOCIAL");

        switch (provider)
        {
            case SocialNetworkProviders.Facebook:
                if (FB.IsLoggedIn)
                {

                    // The social token is bound to the current AuthManager account, with the
                    // display name and its language id taken from Account.
                    BindSocialTokenRequest request = new BindSocialTokenRequest()
                    {
                        AccountGuid = AuthManager.accountGuid,
                        Provider = provider,
                        SocialAccountID = AccessToken.CurrentAccessToken.UserId,
                        SocialToken = AccessToken.CurrentAccessToken.TokenString,
                        DisplayName = Account.DisplayName,
                        DisplayNameLanguageId = Account.DisplayNameLanguageId
                    };

                    var clientOp = new ClientOperationItem()
                    {
                        op = GameClientOps.ConnectToFaceBook,
                        data = OpSerializer<BindSocialTokenRequest>.Serialize(request),
                        priority = GameOpPriorities.Immediate
                    };

                    GameOperationsManager.EnqueueClient(clientOp);
                }

                break;
        }
    }
    public static void RequestRegisterUser(string Email, string DisplayName, string Password)
    {
        // Email registration sends the current AccountGuid and SessionGuid with the credentials,
        // but no DeviceGuid or ApplicationGuid; the Facebook variant below sends all four.
        RegisterUserRequestModel request = new RegisterUserRequestModel()
        {
            AccountGuid = AuthManager.accountGuid,
            Email = Email,
            Password = Password,
            DisplayName = DisplayName,
            DisplayNameLanguageId = Localization.CurrentLanguage,
            SessionGuid = AuthManager.authSessionGuid,
        };

        var clientOp = new ClientOperationItem()
        {
            op = GameClientOps.RegisterUser,
            data = OpSerializer<RegisterUserRequestModel>.Serialize(request),
            priority = GameOpPriorities.Immediate
        };

        GameOperationsManager.EnqueueClient(clientOp);
    }
    public static void RequestRegisterSocialUser(SocialNetworkProviders provider, string DisplayName)
    {
        switch (provider)
        {
            case SocialNetworkProviders.Facebook:
                if (FB.IsLoggedIn)
                {
                    // The Facebook user id and token come from the SDK's current access token,
                    // which exists only while FB.IsLoggedIn is true.
                    RegisterUserRequestModel request = new RegisterUserRequestModel()
                    {
                        AccountGuid = AuthManager.accountGuid,
                        DeviceGuid = AuthManager.deviceGuid,
                        ApplicationGuid = AuthManager.ApplicationGuid,
                        SessionGuid = AuthManager.authSessionGuid,
                        DisplayName = DisplayName,
                        DisplayNameLanguageId = Localization.CurrentLanguage,
                        SocialAccountID = AccessToken.CurrentAccessToken.UserId,
                        SocialProvider = provider,
                        SocialToken = AccessToken.CurrentAccessToken.TokenString
                    };

                    var clientOp = new ClientOperationItem()
                    {
                        op = GameClientOps.RegisterUser,
                        data = OpSerializer<RegisterUserRequestModel>.Serialize(request),
                        priority = GameOpPriorities.Immediate
                    };

                    GameOperationsManager.EnqueueClient(clientOp);
                }
                break;
        }

    }
    public static void RequestValidateSession(Guid SessionGuid)
    {
        // The request carries AuthManager.authSessionGuid and is sent with the SetSessionID op.
        var request = new ValidateSessionRequestModel()
        {
            SessionGuid = AuthManager.authSessionGuid,
        };

        var clientOp = new ClientOperationItem()
        {
            op = GameClientOps.SetSessionID,
            data = OpSerializer<ValidateSessionRequestModel>.Serialize(request),
            priority = GameOpPriorities.Immediate
        };

        GameOperationsManager.EnqueueClient(clientOp);
    }

    #endregion
}

public static partial class GameOperations
{
    /// <summary>
    /// This event is raised only when an existing character is replaced, not when a new one is
    /// added.
    /// </summary>
    public static event Action<Guid> OnCharacterModified;

    #region SERVER OPS

    public static void CharacterUpgradedServerOp(ServerOperationItemModel sop)
    {
        var result = OpSerializer<CharacterUpgradeResponseModel>.Deserialize(sop.data);
        // A null result or null RemovedItems list ends the handler. Otherwise every listed item
        // guid is removed from the account; the upgraded character itself is not updated here.
        if (result == null || result.RemovedItems == null) return;

        foreach (var guid in result.RemovedItems)
        {
            Account.RemoveItem(guid);
        }
    }
    public static void CharacterModifiedServerOp(ServerOperationItemModel sop)
    {
        var result = OpSerializer<CharacterData>.Deserialize(sop.data);
        bool found = false;
        // A linear search by CharacterGuid replaces the first match with the server's copy.
        for (int i = 0; i < Account.account.CHaracters.Count; i++)
        {
            if (Account.account.CHaracters[i].CharacterGuid == result.CharacterGuid)
            {
                Account.account.CHaracters[i] = result;
                found = true;
                break;
            }
        }

        // The barracks default target is set for both replaced and new characters.
        BarracksMenu.DefaultCharacterTarget = result.CharacterGuid;

        // A character that is not found is added through Account.AddCharacter, and
        // OnCharacterModified is not raised for it.
        if (!found)
        {
            Account.AddCharacter(result);
        }
        else if (OnCharacterModified != null) OnCharacterModified(result.CharacterGuid);
    }
    #endregion
}
