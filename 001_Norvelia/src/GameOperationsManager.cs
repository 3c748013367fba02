/*
 * Moves game ops between the game and the network layer through two queues, driven by a coroutine
 * on a persistent Unity object. EnqueueClient queues outgoing ClientOperationItems or sends them
 * at once. FlushClient batches up to MAX_OPS_PER_FLUSH of them into one serialized
 * GameOpRequestModel and hands it to NetworkManager. IncomingGameOpsHandler splits an incoming
 * response into ServerOperationItems, and FlushServer dispatches them through
 * GameOperations.ServerOpMappings. GameCommandPump, started in Start, runs both sides, adds
 * heartbeats on a timer, and exits once Stop or OnDisable sets stopping. Awake must run before any
 * static enqueue call, because it creates the queues and sets the singleton.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.Network.Models;
using TorlaNex.AppUtilities;
using System.Net.NetworkInformation;

public class GameOperationsManager : MonoBehaviour {

    /// <summary>
    /// Awake assigns this field directly and bypasses the guard in the ins setter, so a later
    /// instance's Awake replaces the earlier one.
    /// </summary>
    public static GameOperationsManager singleton;
    /// <summary>
    /// The setter accepts only the first value and throws on any later assignment. The getter
    /// returns null until an instance has woken.
    /// </summary>
    public static GameOperationsManager ins {
        get {
            return GameOperationsManager.singleton;
        }
        set {
            if( GameOperationsManager.singleton == null ) { 
                GameOperationsManager.singleton = value;
            } else {
                throw new Exception( "Game operations manager has already been initialized." );
            }
        }
    }

    /// <summary>
    /// Milliseconds between timed batch flushes. SetHeartbeatInterval also uses it as the lowest
    /// allowed heartbeat interval.
    /// </summary>
    public const int FLUSH_INTERVAL = 1000;
    /// <summary>
    /// Caps one batch. For example, 120 queued ops go out as 50, then 50, then 20 over successive
    /// flushes.
    /// </summary>
    public const int MAX_OPS_PER_FLUSH = 50;

    /// <summary>
    /// Handle to the running pump. The coroutine sets it back to null when its loop exits.
    /// </summary>
    public Coroutine _dataPump;
    public GameOperationsQueue _queueClient;
    public GameOperationsQueue _queueServer;

    /// <summary>
    /// Once true, both enqueue methods refuse new items and the pump leaves its loop. Only Start
    /// clears it.
    /// </summary>
    [System.NonSerialized]
    public bool stopping = false;

    /// <summary>
    /// Set by a High-priority enqueue or by the timer check in the pump. It is cleared only after a
    /// batch is handed to NetworkManager, so a failed flush is retried.
    /// </summary>
    [System.NonSerialized]
    public bool flushNow = false;

    /// <summary>
    /// Time of the last batch flush, measured in UTC like the heartbeat timer, though the
    /// two are never compared with each other.
    /// </summary>
    [System.NonSerialized]
    public DateTime LastOperation = DateTime.UtcNow;

    [System.NonSerialized]
    public bool SendHeartbeat = true;
    /// <summary>
    /// Milliseconds between heartbeats. SetHeartbeatInterval keeps it between FLUSH_INTERVAL and
    /// 60000.
    /// </summary>
    [System.NonSerialized]
    public int HeartbeatInterval = 30000;

    public void Start(  ) {
        stopping = false;
        _dataPump = StartCoroutine( GameCommandPump() );
    }

    /// <summary>
    /// DontDestroyOnLoad keeps this object across scene loads. The queues are created here, before
    /// Start launches the pump that reads them.
    /// </summary>
    public void Awake() {
        DontDestroyOnLoad( this );
        singleton = this;
        _queueClient = new GameOperationsQueue();
        _queueServer = new GameOperationsQueue();
    }

    /// <summary>
    /// Only sets the stop flag. The pump leaves its loop the next time it checks stopping.
    /// </summary>
    public void OnDisable() {
        Debug.LogWarning( "GameOperations Manager Disabled - Stopping Manager and falling out of loop." );
        this.Stop();
    }

    public void Stop() {
        SystemLogger.Log("Stopping game operations manager.", string.Empty);
        stopping = true;
    }
    /// <summary>
    /// When an item is given, sends that item alone and leaves both the queue and LastOperation
    /// untouched. Otherwise dequeues up to MAX_OPS_PER_FLUSH items into one request. If this fails,
    /// the dequeued batch is pushed back onto the queue's tail, behind any items added since. A
    /// single immediate item is not re-queued.
    /// </summary>
    public void FlushClient(IGameOperationItem item = null) {
        List<ClientOperationItem> ops = new List<ClientOperationItem>();
        try {
            if(item != null) {
                SystemLogger.Log("Sending immediate priority game op " + item.ToString(), string.Empty);
                ops.Add((ClientOperationItem)item);
            } else {
                // Takes the smaller of the queue count and the cap. For example, 7 queued gives 7,
                // and 80 queued gives 50.
                int count = _queueClient.Count < MAX_OPS_PER_FLUSH ? _queueClient.Count : MAX_OPS_PER_FLUSH;

                for(int i = 0;i < count; i++) {
                    IGameOperationItem queueItem = _queueClient.Dequeue();
                    ops.Add((ClientOperationItem)queueItem);
                }

                // Updated on every queue flush, even an empty one. With zero items, a request with
                // no ops is still serialized and sent.
                LastOperation = DateTime.UtcNow;
            }

            GameOpRequestModel opRequest = new GameOpRequestModel();

            foreach( var op in ops ) {
                ClientOperationItemModel opItem = new ClientOperationItemModel {
                    op = op.op,
                    data = op.data,
                    priority = op.priority,
                    sequence = op.sequence
                };
                opRequest.Ops.Add(opItem);
            }

            NetworkMessage message = new NetworkMessage {
                MessageType = NetworkMessageTypes.Client,
                Data = OpSerializer<GameOpRequestModel>.Serialize( opRequest )
            };

            NetworkManager.EnqueueMessage( message );
            // Reached only after the message is queued for sending. An exception above skips this
            // line, so flushNow stays set and the pump tries again.
            flushNow = false;
        } catch (Exception ex) {
            Debug.LogException(ex);
            if(item == null) {
                foreach(var op in ops)
                    _queueClient.TryEnqueue(op);
            }
        }
    }
    /// <summary>
    /// Drains the server queue completely in one call, dispatching each item in order. An Exception
    /// op is decoded as a string and logged instead of dispatched. Any exception thrown by a
    /// handler ends the drain, and the remaining items wait for the pump's next pass.
    /// </summary>
    public void FlushServer() {
        try {
            while (_queueServer.Count > 0) {
                IGameOperationItem serverOperationItem;
                if(_queueServer.TryDequeue(out serverOperationItem)) {
                    // The cast lets a null entry through, which the next check skips. An item of
                    // another type would throw here and end the drain.
                    var item = (ServerOperationItem)serverOperationItem;
                    if(item == null)
                        continue;

                    if (item.op == GameServerOps.Exception) {
                        //decode error message

                        //display to console
                        Debug.LogError(OpSerializer<string>.Deserialize(item.data));
                    } else {
                        if (GameOperations.ServerOpMappings.ContainsKey(item.op)) {
                            //perform the action for the creator of the resulting message
                            var func = GameOperations.ServerOpMappings[item.op];
                            if (func != null)
                                func(item);
                            else
                                Debug.LogWarning(string.Format("Received server operation: {0} for sequence {1} but no handler is registered", item.op.ToString(), item.sequence));
                        }
                    }
                } else {
                    Debug.LogError("Failed to dequeue an available server operations item [BUG]");
                }
            }
        } catch (Exception ex) {
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// Clamps the requested value. For example, 500 becomes 1000, 90000 becomes 60000, and 45000 is
    /// kept. Does nothing while no instance exists.
    /// </summary>
    public static void SetHeartbeatInterval(int interval) {
        if(ins != null) {
            if( interval < GameOperationsManager.FLUSH_INTERVAL ) {
                ins.HeartbeatInterval = GameOperationsManager.FLUSH_INTERVAL;
            } else if(interval > 60000) { 
                ins.HeartbeatInterval = 60000;
            } else {
                ins.HeartbeatInterval = interval;
            }
        }
    }

    /// <summary>
    /// Returns false when no instance exists or the manager is stopping. Normal and other
    /// priorities return the queue's result. High queues the item and asks the pump to flush.
    /// Immediate sends the item at once through FlushClient. Both of these return false even on
    /// success.
    /// </summary>
    public static bool EnqueueClient(ClientOperationItem item) {
        if (GameOperationsManager.ins == null)
            return false;

        if (ins.stopping)
            return false;

        switch (item.priority) {
        case GameOpPriorities.High:
            ins._queueClient.TryEnqueue( item );
            ins.flushNow = true;
            break;
        case GameOpPriorities.Immediate:
            ins.FlushClient(item);
            break;
        default:
            return ins._queueClient.TryEnqueue( item );
        }

        return false;
    }

    /// <summary>
    /// Returns false while stopping; otherwise returns the result of adding the item to the server
    /// queue.
    /// </summary>
    public static bool EnqueueServer(ServerOperationItem item) {
        if (ins.stopping)
            return false;

        return ins._queueServer.TryEnqueue( item );
    }

    /// <summary>
    /// Copies each model into a ServerOperationItem in arrival order. The enqueue result is
    /// ignored, so items that arrive while stopping are dropped.
    /// </summary>
    public static void IncomingGameOpsHandler(ServerOpResponseModel ops) {
        foreach (ServerOperationItemModel itemModel in ops.Ops) {
            var item = new ServerOperationItem {
                op = itemModel.op,
                sequence = itemModel.sequence,
                data = itemModel.data
            };
            EnqueueServer(item);
        }
    }

    /// <summary>
    /// LastServerUpdateOp is local to this coroutine, so the heartbeat timer restarts whenever the
    /// pump starts. The first heartbeat comes one full interval later.
    /// </summary>
    public IEnumerator GameCommandPump() {
        DateTime LastServerUpdateOp = DateTime.UtcNow;

        // Moves the startup screen's target progress to 0.2 as the pump begins.
        StartupScreen.TargetProgressValue = 0.2f;

        // Each pass handles server messages first, then either a forced flush or the heartbeat and
        // timer checks. The idle branch and a failed forced flush yield, so a successful forced
        // flush loops again in the same frame.
        while(!stopping) {
            if(_queueServer.Count > 0) {
                FlushServer();
            }
            

            if (flushNow) {
                //flush now
                FlushClient();
                // A flush that failed leaves flushNow set, so the pump waits 0.1 s before retrying
                // instead of looping hard.
                if (flushNow)
                    yield return new WaitForSeconds( 0.1f );
            } else {
                if(!stopping) {

                    if(SendHeartbeat) {
                        if((DateTime.UtcNow.Subtract(LastServerUpdateOp).TotalMilliseconds) >= this.HeartbeatInterval) {
                            // A heartbeat is queued only while the game is Running. The timer
                            // resets either way, so a skipped beat waits for the next full
                            // interval.
                            if(Game.gameState == GameRunningState.Running) {
                                ClientOperationItem item = new ClientOperationItem {
                                    op = GameClientOps.AccountHeartbeat,
                                    priority = GameOpPriorities.Normal
                                };
                                EnqueueClient(item);
                            }
                            
                            LastServerUpdateOp = DateTime.UtcNow;
                        }
                    }

                    // Asks for a flush when at least FLUSH_INTERVAL ms have passed since the last
                    // batch and the queue holds something. This branch does not yield, so the
                    // flush runs on the next loop pass in the same frame.
                    if((DateTime.UtcNow.Subtract(LastOperation).TotalMilliseconds) >= FLUSH_INTERVAL && _queueClient.Count > 0) {
                        flushNow = true;
                    } else {
                        yield return new WaitForSeconds( 0.1f );
                    }
                }
            }
        }

        // Clears the handle after the loop exits.
        _dataPump = null;
    }
}
