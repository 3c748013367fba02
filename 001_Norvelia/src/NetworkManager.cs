using UnityEngine;
using System;
using System.Collections;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Collections.Generic;
using System.Threading;
using System.Net.Sockets;
using System.Linq;
using Facebook.Unity;
using System.Text;
using TorlaNex.Network.Models;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.Authentication.Client.Models;
using TorlaNex.MightAndMayhem.Client.Data;
using TorlaNex.AppUtilities;
using TorlaNex.Social.Models;

/// <summary>
/// Network manager.
/// </summary>
public class NetworkManager : MonoBehaviour {
    /// <summary>
    /// Awake assigns this field directly and does not go through the ins setter, so a second Awake
    /// replaces the instance instead of throwing.
    /// </summary>
    public static NetworkManager singleton ;

    // A Queue<T> class. NOT thread safe, so enqueues and dequeues must be synced
    public NetworkMessageQueue _queue;
    // The connection information for the instance server we'll be connecting to
    public static ServerInfo _serverInfo;

    public static ServerTypes _serverType = ServerTypes.InstanceServer;

    // The asynchronous socket instance we'll use to connect to the instance server
    public iTcpNetworkClient instanceClient;
    // The message processor instance we'll use to deserialize what comes back from the server
    public iMessageProcessor netMessageProc;
    // The network message dispatcher instance we'll use to match deserialized instance server responses with game logic
    public iNetworkMessageDispatcher netMessageHandler;

    public static bool FacebookInit;
    private string lastResponse;

    /// <summary>
    /// Volatile because the connect callbacks set it, possibly off the main thread, while the
    /// ConnectToGameServer coroutine polls it.
    /// </summary>
    private volatile bool _serverConnectionComplete;

    private long _recvPending;

    [NonSerialized]
    public volatile bool stopping;

    /// <summary>
    /// DataUtils.MaxValue turns the idle-disconnect check in NetworkDataPump off; Awake and
    /// KeepAlive set it to the current UTC time, which starts the countdown.
    /// </summary>
    public DateTime sleepTimer = DataUtils.MaxValue;

    /// <summary>
    /// Only the idle check sets this, and it sets it to true, so the idle disconnect fires at most
    /// once per instance.
    /// </summary>
    private bool HasDisconnected;

    [HideInInspector]
    public int _socketBufferSize = 1024 * 1024;   // 1MB - or about 1200 inventory items

    private string ApiQuery = string.Empty;

    /// <summary>
    /// The setter accepts only the first assignment and throws after that. Awake writes the field
    /// directly, so the setter's check does not apply there.
    /// </summary>
    public static NetworkManager ins
    {
        get
        {
            return singleton;
        }
        set
        {
            if (singleton == null) {
                singleton = value;
            } else {
                throw new Exception("Network manager has already been initialized.");
            }
        }
    }

    void FacebookInitHandler() {
        TorlaNex.AppUtilities.SystemLogger.LogDebug("Facebook plugin initialized.", string.Empty);
        FacebookInit = true;

        if (FB.IsLoggedIn) {
            Debug.Log(string.Format("Facebook logged in for user {0}", AccessToken.CurrentAccessToken.UserId));
        } else {
            Debug.Log("Facebook not currently logged in");
        }
    }

    /// <summary>
    /// Callback that fires when Graph calls such as inviting a friend are handled
    /// </summary>
    void FacebookResultHandler(IResult result) {
        if (result.Error != null) {
            lastResponse = "Error Response:\n" + result.Error;
        } else if (!ApiQuery.Contains("/picture")) {
            lastResponse = "Success Response:\n" + result.RawResult;
        } else {
            lastResponse = "Success Response:\n" + result.RawResult;
        }

        SystemLogger.LogDebug(lastResponse, string.Empty);
    }

    /// <summary>
    /// Delegate that fires when a message is sent to the game server.
    /// </summary>
    /// <param name="obj">The message that was sent.</param>
    void instanceClient_OnSendComplete(object obj)
    {
    }

    /// <summary>
    /// Delegate that fires when there's a network error during communications with the game server.
    /// </summary>
    /// <param name="ex">The exception that was generated.</param>
    void instanceClient_OnNetworkClientError(Exception ex)
    {
        // Once Stop has set stopping, errors are ignored. Without this guard, errors raised while
        // closing the socket would reset again and send the game to NetworkError again.
        if (!stopping) {
            Debug.LogWarning("Network Client Error - Resetting Network Manager");
            Game.TransitionGameState(GameRunningState.NetworkError);
            // Closing the socket, as ForceDisconnect does, can raise ObjectDisposedException in
            // pending I/O, so that exception is not logged.
            if (!(ex is ObjectDisposedException)) {
                SystemLogger.LogException(ex, string.Empty);
            }
            Reset();
        }
    }

    /// <summary>
    /// Delegate that fires when a disconnect from the game server is detected by the client.
    /// </summary>
    void instanceClient_OnDisconnected()
    {
        ModalAlert.ShowAlert(Localization.GetString(3342), Localization.GetString(3343), new Action(OnClientDisconnectedConfirmed));
    }

    /// <summary>
    /// Fired when the user confirms the loss of game server connectivity.
    /// </summary>
    void OnClientDisconnectedConfirmed()
    {
        Debug.LogWarning("Client Disconnected - Resetting Network Manager");
        // Queue and client are reset before the state change, so the NetworkError state starts
        // with no pending sends.
        Reset();
        Game.TransitionGameState(GameRunningState.NetworkError);
    }

    /// <summary>
    /// Handles a catchall message type
    /// </summary>
    /// <param name="msg">Network message.</param>
    public void NetworkErrorOpHandler(NetworkMessage msg)
    {
        SystemLogger.LogError("Unexpected network message type {0} received.", msg.MessageType);
    }

    /// <summary>
    /// Main unity execution entry point
    /// </summary>
    public void Start()
    {
        Run();
    }

    /// <summary>
    /// Begin the network data pump which will send messages from the outbound message queue to the instance server
    /// </summary>
    public void Run()
    {
        StartCoroutine(NetworkDataPump());
    }

    /// <summary>
    /// Main unity setup execution entry point
    /// </summary>
    public void Awake()
    {
        // The manager survives scene loads, and the socket and queue go with it.
        DontDestroyOnLoad(this);
        singleton = this;

        _queue = new NetworkMessageQueue();

        // Starts the idle countdown at creation, so the inactivity timeout counts from startup
        // until the first KeepAlive.
        sleepTimer = DateTime.UtcNow;

        instanceClient = new iTcpNetworkClient(_socketBufferSize);
        // Both the socket buffer and the maximum message size are 1 MB, so any frame the socket
        // can hold passes the size check.
        netMessageProc = new iMessageProcessor(instanceClient, 1024 * 1024);
        netMessageHandler = new iNetworkMessageDispatcher();

        // Set a default handler in case of unmapped message types
        netMessageHandler.SetDefaultHandler(NetworkErrorOpHandler);

        // Defines handling for all network message types.
        //
        // Note: New message types must be added here to be handled
        
        netMessageHandler.AddHandler(NetworkMessageTypes.ServerOpMessage, aMsg => 
            {
                netMessageHandler.HandleMessage(aMsg, GameOperationsManager.IncomingGameOpsHandler);
            }
        );

        netMessageHandler.AddHandler(NetworkMessageTypes.ClientOpMessage, aMsg => 
            {
                netMessageHandler.HandleMessage(aMsg, GameOperationsManager.IncomingGameOpsHandler);
            }
        );
        
        instanceClient.OnSendComplete += new iAction_Object(instanceClient_OnSendComplete);
        instanceClient.OnNetworkClientError += new iAction_Exception(instanceClient_OnNetworkClientError);

        // Completed frames flow from the processor into DispatchMessage, which picks the handler
        // by MessageType.
        netMessageProc.OnMessage += new iMessageProcessor.iAction_Message(netMessageHandler.DispatchMessage);

        FB.Init(FacebookInitHandler, null, null);
    }

    /// <summary>
    /// Initializes the FB async call.
    ///
    /// Note: prevents possible hang ups in strange network cases where FB.Init() might not return
    /// </summary>
    IEnumerator InitFB() {
        FB.Init(FacebookInitHandler, null, null);
        // The wait does not cancel FB.Init. It only delays the log line, so the init handler can
        // still run after it.
        yield return new WaitForSeconds(10);
        TorlaNex.AppUtilities.SystemLogger.LogDebug("Abandoning FB.Init() after 10 seconds...", string.Empty);
    }

    /// <summary>
    /// Called when the Unity object is disabled
    /// </summary>
    public void OnDisable() {
        Debug.LogWarning("Network Manager Disabled - Resetting Network Manager");
        Reset();
    }

    /// <summary>
    /// Returns the graphical asset server url.
    /// </summary>
    /// <returns>The asset server URL.</returns>
    public static string GetAssetServerUrl()
    {
        // _serverInfo must be set before this call. For an asset server "h", the result is
        // "h/assets/mnm/android/".
        return _serverInfo._assetServer + "/assets/mnm/android/";
    }
    
    /// <summary>
    /// Begin execution of the server connection process
    /// </summary>
    public static void InitServerConnection()
    {
        ins.OpenGameServerConnection();
    }

    /// <summary>
    /// Method coroutine that initiates the game server connection process
    /// </summary>
    public IEnumerator ConnectToGameServer()
    {
        // These handlers are added on every call; Reset removes them with -= on equal delegates.
        // Without that, repeated connects would run the completion logic more than once.
        instanceClient.OnConnectComplete += new iAction_Object(instanceClient_OnConnectComplete);
        instanceClient.OnConnectError += new iAction_Exception(instanceClient_OnConnectError);

        // Cleared before BeginConnect, so a callback from this attempt is the only thing that ends
        // the wait loop.
        _serverConnectionComplete = false;
        instanceClient.BeginConnect(_serverInfo);
        StartupScreen.TargetProgressValue = .3f;

        // Polls every 0.1 s. The loop has no timeout of its own and ends only when one of the two
        // callbacks sets the flag.
        while (!_serverConnectionComplete) {
            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Handles errors during the connection process
    /// </summary>
    private void instanceClient_OnConnectError(Exception obj)
    {
        // Set first, so the waiting coroutine exits even if logging or the state transition
        // throws.
        _serverConnectionComplete = true;

        SystemLogger.LogException(obj, string.Empty);
        SystemLogger.Log(string.Format("Game server connection failed: {0}\n{1}\n", obj.Message, obj.StackTrace), string.Empty);

        Game.TransitionGameState(GameRunningState.NetworkError);
    }

    /// <summary>
    /// Listener that handles the result of the async connection to the game server.
    /// </summary>
    private void instanceClient_OnConnectComplete(object obj)
    {
        // A connect can complete without a connected socket, so the socket is checked before I/O
        // starts.
        if (instanceClient.ClientSocket.Connected) {
            instanceClient.Start();
            StartupScreen.TargetProgressValue = .2f;
            Game.TransitionGameState(GameRunningState.Authentication);
        } else {
            SystemLogger.Log("Game server connection failed", string.Empty);
            Game.TransitionGameState(GameRunningState.NetworkError);
        }

        _serverConnectionComplete = true;
    }

    /// <summary>
    /// Sends the request to connect to the game server.
    /// </summary>
    public void OpenGameServerConnection()
    {
        StartCoroutine(ConnectToGameServer());
    }

    /// <summary>
    /// Asynchronously sends a NetworkMessage derived object to the game server
    /// </summary>
    /// <param name="item">The NetworkMessage object to be sent.</param>
    public void BeginSendToInstanceServer(NetworkMessage item)
    {
        // Source is stamped before serialization, so it is part of the bytes sent.
        item.Source = new NetworkAddress {
            Application = AuthManager.ApplicationGuid,
            Client = AuthManager.accountGuid
        };

        try {
            byte[] serializedItem = netMessageProc.SerializeWithPrefix(item);
            // The message object is passed as state and comes back through OnSendComplete.
            instanceClient.BeginSend(serializedItem, 0, serializedItem.Length, item);
        } catch (Exception ex) {
            Debug.LogException(ex);
            // Any send failure drops the whole queue, stops the pump and moves to NetworkError.
            Reset();
            Game.TransitionGameState(GameRunningState.NetworkError);
        }
    }

    /// <summary>
    /// Forces the disconnect from the game server.
    /// </summary>
    /// <param name="msg">Diagnostic message</param>
    public void ForceDisconnect(string msg) {
        Debug.Log(msg);
        // Only closes the socket. Queue and pump state are left for the error or disconnect paths.
        instanceClient.ClientSocket.Close();
    }

    /// <summary>
    /// Handler for the forced disconnect alert confirmation dialog
    /// </summary>
    private void ForceDisconnectConfirmed()
    {
        instanceClient.ClientSocket.Close();
    }

    /// <summary>
    /// Stop the network data pump and all associated network I/O.
    /// 
    /// Note: Only used for shutdown.
    /// </summary>
    public void Stop()
    {
        SystemLogger.Log("Stopping Network Manager.", string.Empty);
        // Only sets the flag. The pump exits at its next check, and Run must be called again to
        // restart it.
        stopping = true;
    }

    /// <summary>
    /// Resets the sleep timer.
    /// 
    /// Note: used to prevent connection timeouts
    /// </summary>    
    public static void KeepAlive()
    {
        if (ins != null) {
            ins.sleepTimer = DateTime.UtcNow;
        }
    }

    /// <summary>
    /// Network data pump.  Reads from the message queue and asynchronously dispatches it to the instance server.
    /// 
    /// Note: called by the runtime.
    /// </summary>
    public IEnumerator NetworkDataPump()
    {
        // The pump sends queued messages back to back with no yield and yields for 0.1 s only when
        // the queue is empty. A full queue is therefore drained within one frame.
        StartupScreen.TargetProgressValue = .1f;

        // Cleared here so that Run after Reset starts a working pump. An earlier Stop is
        // overridden.
        stopping = false;
        while (!stopping) {
            bool canProceed = true;

            if (canProceed) {
                NetworkMessage qItem;
                if (_queue.TryDequeue(out qItem)) {
                    BeginSendToInstanceServer(qItem);
                } else {
                    if (!stopping) {
                        yield return new WaitForSeconds(.1f);

                        // ===========================================================
                        // Disconnect from the game server if we haven't been messaged
                        // by the user in a while...
                        if (instanceClient.Connected && !HasDisconnected) {
                            if (sleepTimer != DataUtils.MaxValue) {
                                float diff = (float)(DateTime.UtcNow - sleepTimer).TotalSeconds;
                                // Compares seconds since the last KeepAlive with
                                // ManagerInit.ins.disconnectTimeout. For example, a 300 s timeout
                                // with a last KeepAlive at 12:00:00 disconnects on the first check
                                // after 12:05:00.
                                if (diff > ManagerInit.ins.disconnectTimeout) {
                                    Debug.Log("****************************  Game Timed Out. Disconnecting Client. ******************");
                                    HasDisconnected = true;
    
                                    ForceDisconnect("Connection Timed Out due to inactivity.");
                                    // Restarts the countdown after the forced disconnect.
                                    sleepTimer = DateTime.UtcNow;
                                }
                            }
                        }

                    }
                }
            }
        }
    }

    /// <summary>
    /// Enqueues the NetworkMessage object for eventual dispatch to the instance server.
    /// </summary>
    /// <param name="item">The NetworkMessage object to queue.</param>
    public static bool EnqueueMessage(NetworkMessage item)
    {
        // Needs ins to be set. While stopping, the message is dropped and false is returned.
        if (!ins.stopping) {
            return ins._queue.TryEnqueue(item);
        } else {
            return false;
        }
    }

    /// <summary>
    /// Resets all network objects.
    /// 
    /// Note: currently used to reset the network state after an error condition.
    /// </summary>
    public void Reset()
    {
        SystemLogger.LogWarning("NetworkManager.Reset() called", "NET");
        // Order matters: pending messages are cleared, connect handlers are detached so a late
        // connect callback is ignored, the client is reset, and finally Stop ends the pump.
        if (_queue != null) {
            SystemLogger.LogWarning("Resetting network queue...", "NET");
            _queue.Reset();
        }

        try {
            if (instanceClient != null) {
                instanceClient.OnConnectComplete -= new iAction_Object(instanceClient_OnConnectComplete);
                instanceClient.OnConnectError -= new iAction_Exception(instanceClient_OnConnectError);
                SystemLogger.LogWarning("Resetting instanceClient...", "NET");
                instanceClient.Reset();
            }
        } catch( Exception ex ) {
            SystemLogger.LogException(ex, string.Empty);
        }

        // Interlocked so the write is atomic against other threads touching the counter.
        Interlocked.Exchange(ref _recvPending, 0);
        Stop();
    }
}

/// <summary>
/// Network message queue object
/// </summary>
public class NetworkMessageQueue : INetworkMessageQueue
{
    // The queue of messages to be dispatched to the instance server
    public Queue<NetworkMessage> _msgQueue;

    // Mutex container for thread safe message queue access
    private readonly object _queueLock = new object();

    public NetworkMessageQueue()
    {
        MsgQueue = new Queue<NetworkMessage>();
    }

    /// <summary>
    /// Thread safe setter/getter for the queue object
    /// </summary>
    public Queue<NetworkMessage> MsgQueue
    {
        get
        {
            // The lock covers only reading or replacing the queue reference. Enqueue, Dequeue,
            // Count and Clear on the returned queue run outside it.
            lock( _queueLock ) {
                return _msgQueue;
            }
        }
        set
        {
            lock( _queueLock ) {
                _msgQueue = value;
            }
        }
    }

    /// <summary>
    /// Generic enqueue method that enqueues the passed message object for later asynchronous dispatch
    /// </summary>
    /// <param name="item"></param>
    public void Enqueue(NetworkMessage item)
    {
        MsgQueue.Enqueue(item);
    }

    /// <summary>
    /// Retrieves queued NetworkMessage objects for dispatch
    /// </summary>
    public NetworkMessage Dequeue()
    {
        return MsgQueue.Dequeue();
    }

    /// <summary>
    /// Returns the current number of enqueued messages
    /// </summary>
    public int Count
    {
        get
        {
            return MsgQueue.Count();
        }
    }

    /// <summary>
    /// Attempts to enqueue the NetworkMessage object for asynchronous dispatch
    /// </summary>
    /// <param name="item">The NetworkMessage object to queue.</param>
    public bool TryEnqueue(NetworkMessage item)
    {
        try {
            MsgQueue.Enqueue(item);
            return true;
        } catch( Exception ex ) {
            SystemLogger.LogException(ex, "NetworkMessageQueue");
        }
        
        return false;
    }

    /// <summary>
    /// Attempts to dequeue the next message for asynchronous dispatch
    /// </summary>
    /// <param name="item">The enqueued NetworkMessage object.</param>
    public bool TryDequeue(out NetworkMessage item)
    {
        try {
            // The Count check avoids the InvalidOperationException that Dequeue throws on an empty
            // queue.
            if (MsgQueue.Count > 0) {
                item = MsgQueue.Dequeue();
                return true;
            }
        } catch( Exception ex ) {
            SystemLogger.LogException(ex, string.Empty);
        }

        item = null;
        return false;
    }

    /// <summary>
    /// Resets the message queue object.
    /// </summary>
    public void Reset()
    {
        // _queueLock is readonly and set at construction, so Clear runs whenever the queue exists.
        // Clearing keeps the same Queue instance.
        if (_queueLock != null && MsgQueue != null) {
            SystemLogger.LogWarning("Clearing Queue...", "NetworkMessageQueue");
            MsgQueue.Clear();
        } else {
            SystemLogger.LogWarning("Reinstantiating Queue...", "NetworkMessageQueue");
            MsgQueue = new Queue<NetworkMessage>();
        }
    }
}
