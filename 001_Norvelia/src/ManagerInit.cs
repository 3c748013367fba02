/*
 * Bootstraps the client and persists across scene loads. Start, a coroutine, applies device
 * settings and publishes itself as ins. It then creates helper objects as its children and waits
 * for Google expansion files (Google production build only) and for GameValidator. After that it
 * hands control to Game.Init and Game.Run. It also forwards errors to the server with a rate
 * limit, disconnects after long pauses, keeps the network alive on input, toggles the command
 * console and tracks average frame rate.
 */
using TorlaNex.Authentication.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.MightAndMayhem.Client.Models;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ManagerInit : MonoBehaviour
{
    /// <summary>
    /// Holds send times of recent error reports, oldest first, at most 10. OnLogError uses it to
    /// allow no more than 10 reports in any 10-second span.
    /// </summary>
    private static List<DateTime> _clientErrorLogThrottler = new List<DateTime>();

    public ServerTypes ConnectionType = ServerTypes.CPR;

    public float _gameVersion;
    public int _gameVersionCode;
    public InAppBilling.BillingAPIs DefaultBillingAPI;

    /// <summary>
    /// 900 seconds. On resume, a pause longer than this forces a disconnect.
    /// </summary>
    public float disconnectTimeout = 15f * 60f;

    /// <summary>
    /// MaxValue means no pause has been recorded yet.
    /// </summary>
    DateTime sleepTimer = DataUtils.MaxValue;

    public static float GameVersion
    {
        get
        {
            // Returns 0 until Start has assigned ins.
            if (ins == null)
                return 0;

            return ins._gameVersion;
        }
    }

    public static int GameVersionCode
    {
        get
        {
            if (ins == null)
                return 0;

            return ins._gameVersionCode;
        }
    }

    public static ServerTypes SelectedServerOption = ServerTypes.CPR;

    public static ManagerInit ins;
    [HideInInspector]
    public bool HasDisconnected;

    private bool consoleToggleReady = true;

    IEnumerator Start()
    {
        Application.logMessageReceived += OnLogError;

        AppDomain.CurrentDomain.UnhandledException += UnhandledExceptionHandler;

        DontDestroyOnLoad(gameObject);

        // -1 is Unity's never-sleep value, which keeps the screen on.
        Screen.sleepTimeout = -1;

        Application.targetFrameRate = 60;

        InAppBilling.BillingAPI = DefaultBillingAPI;

        // This must come before the AddChild calls below, because AddChild does nothing while ins
        // is null.
        ins = this;

        SelectedServerOption = ConnectionType;
        NetworkManager._serverType = SelectedServerOption;

        StartCoroutine(TrackFPS());

        // Destroy the battle manager if one exists; for designer conveniance.
        GameObject bm = GameObject.Find("BattleManager");

        if (bm != null)
        {
            Destroy(bm);
        }

        // On the Google production build, requests the main OBB if its path is missing. It then
        // polls once per frame until a path appears, however long that takes.
        if (SelectedServerOption == ServerTypes.PRD_GOOG && DefaultBillingAPI == InAppBilling.BillingAPIs.Google)
        {
            String expPath = GooglePlayDownloader.GetExpansionFilePath();
            String mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);

            yield return null;

            if (mainPath == null)
            {
                GooglePlayDownloader.FetchOBB();
            }

            while (mainPath == null)
            {
                mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
                yield return null;
            }
        }

        LogManager logManager = gameObject.GetComponent<LogManager>();

        if (logManager == null)
            logManager = gameObject.AddComponent<LogManager>();

        SpriteMap.Init();

        TimeManager timeManager = gameObject.GetComponent<TimeManager>();

        if (timeManager == null)
            timeManager = gameObject.AddComponent<TimeManager>();

        if (InAppBilling.instance == null)
            Debug.Log("Failed to initialize InAppBilling.");

        if (Localization.instance == null)
            Debug.Log("Failed to initialize Localization.");

        GameObject mecanimHelperObj = GameObject.Find("MecanimHelper");

        if (mecanimHelperObj == null)
        {
            mecanimHelperObj = new GameObject("MecanimHelper");
            AddChild(mecanimHelperObj.transform);
        }

        MecanimEventSetupHelper mecanimHelper = mecanimHelperObj.GetComponent<MecanimEventSetupHelper>();

        if (mecanimHelper == null)
        {
            mecanimHelper = mecanimHelperObj.AddComponent<MecanimEventSetupHelper>();
        }

        GameObject fingerGesturesObj = GameObject.Find("FingerGestures");

        if (fingerGesturesObj == null)
        {
            GameObject fingerGesturesPrefab = Resources.Load("Tools/Prefabs/FingerGestures", typeof(GameObject)) as GameObject;

            if (fingerGesturesPrefab != null)
            {
                fingerGesturesObj = Instantiate(fingerGesturesPrefab);
            }

            if (fingerGesturesObj == null)
            {
                Debug.LogError("ManagerInit.Start : Unable to instantiate Finger Gestures Controller. This could cause some serious issues.");
            }
            else
            {
                fingerGesturesObj.name = "FingerGestures";
                AddChild(fingerGesturesObj.transform);
            }
        }

        StartCoroutine(GameValidator.StartGameValidation());

        // Counts elapsed time from frame deltas. If validation is still incomplete after just over
        // 10 seconds, Start shows DisconnectedMenu and ends without starting the game.
        float timeout = 0.0f;
        while (!GameValidator.Complete)
        {
            timeout += Time.deltaTime;

            yield return null;

            if (timeout > 10.0f)
            {
                Debug.LogError("Failed to connect to server routing host.");
                DisconnectedMenu.Show();
                yield break;
            }
        }

        Game.Init(this);
        Game.Run();
    }

    public static void AddChild(Transform child)
    {
        if (child == null)
            return;

        if (ins == null)
            return;

        if (ins.gameObject == null)
            return;

        // Passing worldPositionStays as true keeps the child's world pose. Parenting under this
        // object also brings the child under DontDestroyOnLoad.
        child.SetParent(ins.gameObject.transform, true);
    }

    private static void UnhandledExceptionHandler(object sender, UnhandledExceptionEventArgs args)
    {
        // Reports the innermost exception's message together with the outer exception's stack
        // trace.
        var e = (Exception)args.ExceptionObject;
        OnLogError(e.GetBaseException().Message, e.StackTrace, LogType.Exception);
    }

    private static void OnLogError(String first, String second, LogType type)
    {
        // Warnings, asserts and ordinary log messages are ignored.
        if (type != LogType.Error && type != LogType.Exception)
            return;

        // Example: with 10 stored times, if the oldest is 4 seconds old the message is dropped. If
        // it is 12 seconds old, it is removed and the message is sent, so the list stays at 10.
        if (_clientErrorLogThrottler.Count >= 10)
        {
            if ((ServerTime.Now - _clientErrorLogThrottler[0]).TotalSeconds < 10)
                return;

            _clientErrorLogThrottler.RemoveAt(0);
        }

        var clientErrorLogModel = new ClientErrorLogModel
        {
            AccountGuid = AuthManager.accountGuid,
            ApplicationGuid = AuthManager.ApplicationGuid,
            DeviceGuid = AuthManager.deviceGuid,
            TimeStamp = ServerTime.Now,
            ErrorMessage = first,
            StackTrace = second,
        };

        var errLog = new ClientOperationItem
        {
            op = GameClientOps.LogClientError,
            data = OpSerializer<ClientErrorLogModel>.Serialize(clientErrorLogModel),
            priority = GameOpPriorities.Immediate
        };

        GameOperationsManager.ins.FlushClient(errLog);

        // Recorded after the flush, so a report only counts toward the limit once FlushClient has
        // returned.
        _clientErrorLogThrottler.Add(ServerTime.Now);
    }

    void OnApplicationQuit()
    {
        Game.TransitionGameState(GameRunningState.Shutdown);
    }

    void OnApplicationPause(bool status)
    {
        if (status)
        {
            sleepTimer = DateTime.UtcNow;
        }
        else
        {
            // A resume with no recorded pause is ignored.
            if (sleepTimer == DataUtils.MaxValue)
                return;

            // Example: a 20-minute pause (1200 s) exceeds 900 and forces a disconnect, while a
            // 10-minute pause does nothing.
            if ((DateTime.UtcNow - sleepTimer).TotalSeconds > disconnectTimeout)
            {
                NetworkManager.ins.ForceDisconnect ("Application entered sleep mode.");
            }
        }
    }

    void OnDestroy()
    {
        Application.logMessageReceived -= OnLogError;

        AppDomain.CurrentDomain.UnhandledException -= UnhandledExceptionHandler;

        Analytics.Unload();
    }

    float accum = 0;
    float frames = 0;
    void Update()
    {
        // Adds this frame's rate scaled by timeScale. At 60 fps with timeScale 1, each frame adds
        // 60, and TrackFPS divides the sum by frames.
        accum += Time.timeScale / Time.deltaTime;
        ++frames;

        if ((Input.touchCount > 0) || Input.GetMouseButtonDown(0))
        {
            NetworkManager.KeepAlive();
        }

        if (Input.GetKeyDown(KeyCode.BackQuote))
        {
            ModalCommandConsole.ToggleConsole();
        }

        // A five-finger touch keeps the count at 5 over many frames. consoleToggleReady blocks
        // repeated toggles until ResetToggle restores it a second later.
        if (Input.touchCount ==  5 && consoleToggleReady)
        {
            consoleToggleReady = false;
            StartCoroutine(ResetToggle());
            ModalCommandConsole.ToggleConsole();
        }
    }

    IEnumerator ResetToggle()
    {
        yield return new WaitForSeconds(1f);
        consoleToggleReady = true;
    }

    public static float AverageFPS
    {
        get
        {
            // Before the first sample exists, returns 0 instead of dividing by zero.
            if (ins.totalFrameCounts == 0f)
                return 0f;

            var avgFrames = ins.totalFrames / ins.totalFrameCounts;
            return avgFrames;
        }
    }

    float frequency = 10f; // measurements will be taken every X seconds

    float totalFrames = 0f;       // Total number of frames for device run.
    float totalFrameCounts = 0f;  // Number of frame count measurements.

    /// <summary>
    /// Every frequency seconds (10 by default), turns the frames since the last sample into one
    /// rounded average and adds it to the running totals. If no frames arrived in that window, it
    /// is skipped.
    /// </summary>
    IEnumerator TrackFPS()
    {
        while (true)
        {
            if (frames > 0)
            {
                var curFrame = Mathf.Round(accum / frames);
                totalFrames += curFrame;
                totalFrameCounts++;

                accum = 0f;
                frames = 0f;
            }

            yield return new WaitForSeconds(frequency);
        }
    }
}
