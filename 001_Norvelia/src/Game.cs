/*
 * Drives the client's startup and connection flow as a state machine over GameRunningState, run by
 * a coroutine on the UI manager object. Init must come first: it hooks SystemLogger to Unity's
 * log, records the main thread ID, registers two server op handlers and finds or adds the network
 * and operations managers. Run then starts GameStateLoop, which calls the current state's handler
 * once, shows any screen queued in NextUI, and waits until TransitionGameState changes the state.
 * Some handlers change the state themselves; others start a request or show a screen and leave the
 * change to later code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using Facebook.MiniJSON;
using Facebook.Unity;
using TorlaNex.AppUtilities;
using TorlaNex.Authentication.Client.Models;
using TorlaNex.MightAndMayhem.Client.Models;
using UnityEngine;

public static class Game
{
    // Fields
    public static volatile bool Stopping = false;
    /// <summary>
    /// Zero until Init records it, so IsMainThread only compares against the real main thread after
    /// Init.
    /// </summary>
    public static int mainThreadID;
    /// <summary>
    /// Volatile so every read of the state, such as the loop's polling, fetches the latest value
    /// even when another thread wrote it.
    /// </summary>
    private static volatile GameRunningState _gameState;
    public static string StartupScreenRef = "StartupScreen";
    public static string LoadingScreenRef = "LoadingScreen";
    public static string LoginScreenRef = "Login";
    /// <summary>
    /// Name of the screen TransitionUI shows next, with empty meaning no change; it starts as the
    /// startup screen, so the first loop pass shows that.
    /// </summary>
    public static string NextUI = StartupScreenRef;
    public static SelrolinDeviceTypes DeviceTypeID = SelrolinDeviceTypes.UnityStandalone;
    public static bool SocialLoginAttempted = false;
    public static ManagerInit _uiManager;
    public static NetworkManager _networkManager;
    public static GameOperationsManager _gameOperationsManager;
    
    /// <summary>
    /// Set by OnFBFriendList and never cleared here, so only the first FacebookFriendListUpdate
    /// actually waits.
    /// </summary>
    private static bool flReady = false;

    public delegate void StateHandler();
    
    // Methods

    public static void StartupState()
    {
        NextUI = "StartupScreen";
    }

    public static void LaunchGame()
    {
        Game.NextUI = "LoadingScreen";
    }

    public static void Shutdown()
    {
        Game.Stopping = true;
    }

    public static void NetworkError()
    {
        Account.Reset();
    }

    public static void ResetNetworking()
    {
        // Moving back to Startup makes the loop run StartupState again, but only if the state was
        // something else.
        Game.TransitionGameState(GameRunningState.Startup);
        _networkManager.Run();
    }

    public static void GoAllSplodyNetHandler()
    {
        Game.GoAllSplodyOpHandler(null);
    }
    
    /// <summary>
    /// Used both as a server op handler and, with a null op, as the FatalException state handler;
    /// either way the account is reset and an error logged.
    /// </summary>
    public static void GoAllSplodyOpHandler(ServerOperationItemModel sop)
    {
        Account.Reset();
        SystemLogger.LogError("ERROR: Unhandled Null Reference Exception.", string.Empty);
    }

    public static bool IsMainThread
    {
        get
        {
            return System.Threading.Thread.CurrentThread.ManagedThreadId == Game.mainThreadID;
        }
    }

    public static void GameSyncMessage(ServerOperationItemModel op)
    {
        // The op payload is read as a serialized string and used as both the logged error and the
        // disconnect reason.
        string text = OpSerializer<string>.Deserialize(op.data);
        Debug.LogError(text);
        NetworkManager.ins.ForceDisconnect(text);
    }

    public static void Init(ManagerInit uiManager)
    {
        // Register all the SystemLogger events
        SystemLogger.OnLogDebug += new iAction_String(Debug.Log);
        SystemLogger.OnLogInformation += new iAction_String(Debug.Log);
        SystemLogger.OnLogException += new iAction_Exception(Debug.LogException);
        SystemLogger.OnLogError += new iAction_String(Debug.LogError);
        SystemLogger.OnLogWarning += new iAction_String(Debug.LogWarning);

        // We need this to keep track of whether or not we're potentially in a network thread
        // Network threads need to queue up callbacks (to be handled by the main thread) instead of
        // handling them because often the callback will ask for something from the Unity Engine, which
        // only works in the main thread!
        Game.mainThreadID = System.Threading.Thread.CurrentThread.ManagedThreadId;

        // Stores the 'Manager' object.
        Game._uiManager = uiManager;

        // Register operation handlers
        GameOperations.RegisterOpHandler(GameServerOps.NotifyAllClientSplode, new ServerOperationHandler(Game.GoAllSplodyOpHandler));
        GameOperations.RegisterOpHandler(GameServerOps.GameSyncCollection, new ServerOperationHandler(Game.GameSyncMessage));

        // Components already on the manager's GameObject are reused and added only when missing,
        // so ResetNetworking always has a NetworkManager to call.
        Game._networkManager = Game._uiManager.gameObject.GetComponent<NetworkManager>();
        if (Game._networkManager == null)
        {
            Game._networkManager = Game._uiManager.gameObject.AddComponent<NetworkManager>();
        }

        Game._gameOperationsManager = Game._uiManager.gameObject.GetComponent<GameOperationsManager>();
        if (Game._gameOperationsManager == null)
        {
            Game._gameOperationsManager = Game._uiManager.gameObject.AddComponent<GameOperationsManager>();
        }

        // Startup is set last, once the managers exist; no handler runs until Run starts the loop.
        TransitionGameState(GameRunningState.Startup);
    }

    // Updates UI based on the new game state
    private static void TransitionUI()
    {
        // Each NextUI value is consumed once: the matching screen is shown and the name cleared,
        // and a name not in the switch is cleared without showing anything. Both modal names open
        // the same disconnected menu.
        if (NextUI != string.Empty)
        {
            switch (NextUI)
            {
                case "StartupScreen":
                    StartupScreen.Show();
                    break;

                case "LoadingScreen":
                    LoadingScreen.Show();
                    break;

                case "Login":
                    LoginMenu.Show();
                    break;

                case "ModalDisconnected":
                    DisconnectedMenu.Show();
                    break;

                case "ModalUnableToConnect":
                    DisconnectedMenu.Show();
                    break;
            }

            NextUI = string.Empty;
        }
    }
    
    /// <summary>
    /// Returns the handler rather than running it, so GameStateLoop can wrap the call in its
    /// try/catch. NeedUpdateToPlay shows its alert here and returns null, and Shutdown,
    /// ZombieApocalypse or any unlisted state throws, which ends the loop.
    /// </summary>
    public static Game.StateHandler GameStateHandler()
    {
        switch (gameState)
        {
            case GameRunningState.Startup: 
                return new Game.StateHandler(StartupState);

            case GameRunningState.Authentication: 
                return new Game.StateHandler(AuthClientStartup);

            case GameRunningState.GameServerConnecting: 
                return new Game.StateHandler(GameServerConnection);

            case GameRunningState.DeviceRegistration: 
                return new Game.StateHandler(DeviceRegistration);

            case GameRunningState.LoginScreen: 
                return new Game.StateHandler(DisplayLoginScreen);

            case GameRunningState.InstanceRegistration: 
                return new Game.StateHandler(InstanceServerRegistration);

            case GameRunningState.GameMetadataLoad: 
                return new Game.StateHandler(GameDataStartup);

            case GameRunningState.AccountDataLoad: 
                return new Game.StateHandler(LoadAccountData);

            case GameRunningState.NetworkError: 
                return new Game.StateHandler(NetworkError);

            case GameRunningState.Running: 
                return new Game.StateHandler(LaunchGame);

            case GameRunningState.AutoSocialLogin: 
                return new Game.StateHandler(SocialAccountRegistration);

            case GameRunningState.FatalException: 
                return new Game.StateHandler(GoAllSplodyNetHandler);
                        
            case GameRunningState.NeedUpdateToPlay:
                ModalAlert.ShowAlert(Localization.GetString(LocalizationKeys.iGameUpdateRequiredHeader, new string[0]),
                                                Localization.GetString(LocalizationKeys.iGameUpdateRequiredDescription, new string[0]));
                return null;
                        
            case GameRunningState.Shutdown: 
            case GameRunningState.ZombieApocalypse: 
            default:
                throw new SystemException("The zombies are coming, grab a shotgun");
        }
    }

    /// <summary>
    /// True only for FatalException, NetworkError and ZombieApocalypse; TransitionGameState uses it
    /// to tell error exits from the login screen apart.
    /// </summary>
    public static bool IsErrorState(GameRunningState aState)
    {
        GameRunningState[] array = new GameRunningState[]
        {
            GameRunningState.FatalException, 
            GameRunningState.NetworkError, 
            GameRunningState.ZombieApocalypse
        };
        for (int i = 0; i < array.Length; i++)
        {
            GameRunningState gameRunningState = array[i];
            if (gameRunningState == aState)
            {
                return true;
            }
        }
        return false;
    }

    public static GameRunningState gameState
    {
        get
        {
            return Game._gameState;
        }
        set
        {
            Game._gameState = value;
        }
    }
    
    /// <summary>
    /// Does nothing if the state is unchanged. Leaving LoginScreen for a non-error state queues the
    /// startup screen, and any move into an error state queues a disconnect modal name. The new
    /// state's handler runs afterward and may overwrite NextUI: LoginScreen to Running queues
    /// StartupScreen, then LaunchGame replaces it with LoadingScreen before TransitionUI shows it.
    /// </summary>
    public static void TransitionGameState(GameRunningState newState)
    {
        if (Game.gameState != newState)
        {
            if (gameState == GameRunningState.LoginScreen && !Game.IsErrorState(newState))
            {
                NextUI = "StartupScreen";
                gameState = newState;
            }
            else if (Game.gameState != newState)
            {
                switch (newState)
                {
                    case GameRunningState.NetworkError:
                        NextUI = "ModalDisconnected";
                        break;

                    case GameRunningState.FatalException:
                        NextUI = "ModalUnableToConnect";
                        break;

                    case GameRunningState.ZombieApocalypse:
                        NextUI = "ModalUnableToConnect";
                        break;
                }
                gameState = newState;
            }
        }
    }
    
    public static IEnumerator GameStateLoop()
    {
        // prevState starts as the current state, so the first pass handles whatever state Init
        // left.
        var prevState = Game.gameState;
        while (!Game.Stopping)
        {
            try
            {
                var stateHandler = Game.GameStateHandler();
                if (stateHandler != null)
                {
                    stateHandler();
                }
            
            }
            catch (Exception ex)
            {
                UnityEngine.Debug.LogException(ex);
                // Any handler exception stops the state machine for good; Run has to be called
                // again to restart it.
                break;
            }
            
            Game.TransitionUI();
            // Polls ten times a second until the state differs. A handler that already changed the
            // state skips the wait, so the next handler runs in the same frame. Stopping is
            // checked only after a change, so Shutdown takes effect at the next transition.
            while (Game.gameState == prevState)
            {
                yield return new WaitForSeconds(0.1f);
            }
            prevState = Game.gameState;
        }
    }

    public static void Run()
    {
        // Needs Init first, since the coroutine is started on the stored UI manager.
        _uiManager.StartCoroutine(GameStateLoop());
    }

    public static void DisplayLoginScreen()
    {
        // Redirects to automatic social login at most once, since SocialLoginAttempted stays true
        // afterward; later visits show the login screen.
        if (NetworkManager.FacebookInit && FB.IsLoggedIn && !SocialLoginAttempted)
        {
            Debug.Log("Facebook is initialized and the user is logged in - need to transition to auto-registration");
            SocialLoginAttempted = true;
            TransitionGameState(GameRunningState.AutoSocialLogin);
            return;
        }
        NextUI = Game.LoginScreenRef;
    }

    public static void GameServerConnection()
    {
        NetworkManager.InitServerConnection();
    }

    public static void AuthClientStartup()
    {
        AuthManager.Init();
    }

    public static void DeviceRegistration()
    {
        GameOperations.RequestRegisterDevice();
    }

    public static void SocialAccountRegistration()
    {
        Debug.Log("Beginning Social Account Registration");
        if (FB.IsLoggedIn)
        {
            Debug.Log("Requesting username and email from Facebook");
            ModalWaitScreen.Show(Localization.GetString(LocalizationKeys.iSocialFacebookRequestLogin, new string[0]));
            // The state stays AutoSocialLogin while the Graph request runs, and OnFBUserData moves
            // it on.
            FB.API("me?fields=username,email", HttpMethod.GET, new FacebookDelegate<IGraphResult>(OnFBUserData), null);
            return;
        }
        Debug.Log("User is not logged in, this should not happen. Returning to Login Screen State.");
        TransitionGameState(GameRunningState.LoginScreen);
    }
    
    public static void OnFBUserData(IResult result)
    {
        ModalWaitScreen.Hide();
        // An error message made only of whitespace is ignored, so parsing continues.
        if (!string.IsNullOrEmpty(result.Error) && !string.IsNullOrEmpty(result.Error.Trim()))
        {
            Debug.LogError(string.Format("OnFBUserData Error: {0}", result.Error));
            TransitionGameState(GameRunningState.LoginScreen);
            return;
        }

        var userData = (Json.Deserialize(result.RawResult) as Dictionary<string, object>);
        
        string username;
        if (userData.ContainsKey("username"))
        {
            username = (userData["username"] as string);
        }
        else
        {
            // A missing username falls back to "Player"; a missing email leaves it empty, so no
            // attempt is made and the login screen follows all the same.
            username = "Player";
        }
        
        string email;
        if (userData.ContainsKey("email"))
        {
            email = (userData["email"] as string);
        }
        else
        {
            email = string.Empty;
        }
        
        if (!string.IsNullOrEmpty(username) && !string.IsNullOrEmpty(email))
        {
            Debug.LogWarning(string.Format("Attempting automatic account creation with: \nUserName: {0}\nEmail: {1}\n SocialAccountID: {2}", new object[]
            {
                username,
                email,
                AccessToken.CurrentAccessToken.UserId
            }));
        }
        // Every path returns to LoginScreen, and since SocialLoginAttempted is already set,
        // DisplayLoginScreen then shows the login menu instead of retrying.
        TransitionGameState(GameRunningState.LoginScreen);
    }
    
    public static IEnumerator FacebookFriendListUpdate()
    {
        if (FB.IsLoggedIn)
        {
            FB.API("fql?q=SELECT uid, name, is_app_user FROM user WHERE uid IN (SELECT uid2 FROM friend WHERE uid1 = me()) AND is_app_user = 1", HttpMethod.GET, new FacebookDelegate<IGraphResult>(OnFBFriendList), null);
            // Waits in one-second steps until OnFBFriendList sets flReady, which happens on errors
            // too.
            while (!flReady)
            {
                yield return new WaitForSeconds(1f);
            }
            
        }
    }

    public static void OnFBFriendList(IResult result)
    {
        flReady = true;
        if (result.Error != null && result.Error != string.Empty)
        {
            return;
        }
        Debug.Log("Facebook friends list request results: " + result.RawResult);
    }

    public static void InstanceServerRegistration()
    {
        GameOperations.RequestValidateSession(AuthManager.authSessionGuid);
    }
    public static void LoadAccountData()
    {
        // While localization isn't loaded the request is deferred: AlertManager gets CanLoad as
        // the condition and LoadAccountData_Ready, which sends the same request.
        if (!Localization.DefaultLanguageLoaded)
        {
            AlertManager.RegisterConditionalEvent(new AlertEventCondition(Game.CanLoad), new Action<object[]>(Game.LoadAccountData_Ready), new object[0]);
        }
        else
        {
            GameOperations.RequestAccountDataLoad();
        }
    }
    public static bool CanLoad()
    {
        return Localization.DefaultLanguageLoaded;
    }
    public static void LoadAccountData_Ready(object obj)
    {
        GameOperations.RequestAccountDataLoad();
    }
    public static void GameDataStartup()
    {
        // Already-loaded or locally cached metadata moves straight to AccountDataLoad; otherwise a
        // server copy is requested and the state stays GameMetadataLoad, so the loop keeps
        // waiting.
        if (GameMetadata.GameMetadataLoaded)
        {
            TransitionGameState(GameRunningState.AccountDataLoad);
            return;
        }
        if (!GameMetadata.LoadGameData())
        {
            Debug.LogWarning("Unable to load locally cached copy of metadata, requesting a new copy from the server");
            GameOperations.RequestGameDataLoad();
            return;
        }
        TransitionGameState(GameRunningState.AccountDataLoad);
    }
}
