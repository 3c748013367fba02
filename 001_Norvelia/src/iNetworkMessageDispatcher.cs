using System;
using System.IO;
using System.Collections.Generic;
using TorlaNex.AppUtilities;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.Network.Models;
using ProtoBuf;
using ProtoBuf.Meta;

/// <summary>
/// Network message dispatcher which is responsible for deserializing incoming server messages and
/// passing them off to the correct internal object/method such as the GameOperationsManager.
/// </summary>
public class iNetworkMessageDispatcher
{
    /// <summary>
    /// Delegate for generic message handling
    /// </summary>
    /// <param name="msg">Message received from the network layer.</param>
    public delegate void MessageHandler(NetworkMessage msg);

    /// <summary>
    /// Delegate for error capture and reporting.
    /// </summary>
    /// <param name="msg">Message in process when the error condition occurred.</param>
    /// <param name="ex">Exception encapsulating the error that caused the callback to fire.</param>
    public delegate void iAction_MessageError(NetworkMessage msg, Exception ex);

    public iAction_MessageError OnMessageError_Invoker;
    public event iAction_MessageError OnMessageError
    {
        add { OnMessageError_Invoker += value; }
        remove { OnMessageError_Invoker -= value; }
    }

    public iAction_Exception OnError_Invoker;
    public event iAction_Exception OnError
    {
        add { OnError_Invoker += value; }
        remove { OnError_Invoker -= value; }
    }

    /// <summary>
    /// Keyed by the Int32 value of NetworkMessageTypes, so DispatchMessage's cast of MessageType
    /// finds the same entry.
    /// </summary>
    public Dictionary<int, MessageHandler> HandlerMappings;

    private MessageHandler DefaultHandler;

    public iNetworkMessageDispatcher()
    {
        HandlerMappings = new Dictionary<int, MessageHandler>();
    }

    public bool AddHandler(NetworkMessageTypes key, MessageHandler handler)
    {
        int castKey = Convert.ToInt32(key);
        // A duplicate key returns false and keeps the handler already mapped.
        if (HandlerMappings.ContainsKey(castKey))
            return false;

        HandlerMappings.Add(castKey, handler);

        return true;
    }

    /// <summary>
    /// Sets the handler used for message types that have no mapped handler.
    /// </summary>
    /// <param name="handler"></param>
    public void SetDefaultHandler(MessageHandler handler)
    {
        DefaultHandler = handler;
    }

    /// <summary>
    /// Deserializes a ServerOpResponseModel from the message body and passes it to the handler
    /// </summary>
    /// <param name="msg"></param>
    public void HandleMessage(NetworkMessage msg, iAction_ServerOpResponseModel handler)
    {
        try {
            using (MemoryStream ms = new MemoryStream(msg.Data)) {
                MnMSerializer ser = new MnMSerializer();
                // The body holds the model with no length prefix, unlike the outer frame.
                ServerOpResponseModel model = (ServerOpResponseModel)ser.Deserialize(ms, null, typeof(ServerOpResponseModel));
                handler(model);
            }
        } catch (Exception ex) {
            // Only one error path runs: OnMessageError first, then OnError. With neither set, the
            // exception propagates.
            if (OnMessageError_Invoker != null)
                OnMessageError_Invoker(msg, ex);
            else if (OnError_Invoker != null)
                OnError_Invoker(ex);
            else
                throw;
        }
    }

    /// <summary>
    /// Delegate for typed deserialized messages.
    /// 
    /// Note:  See the HandleMessage() method.
    /// </summary>
    /// <param name="model"></param>
    public delegate void iAction_ServerOpResponseModel(ServerOpResponseModel model);

    /// <summary>
    /// Dispatch a generic NetworkMessage derived object to the type specific handler method.
    /// 
    /// Note: Exceptions are caught and reported through the error callbacks
    /// </summary>
    /// <param name="msg"></param>
    public void DispatchMessage(NetworkMessage msg)
    {
        TryDispatchMessage(msg);
    }

    public bool TryDispatchMessage(NetworkMessage msg)
    {
        try {
            int key = (int)msg.MessageType;

            // A mapped type with a null handler returns false and does not fall back to
            // DefaultHandler.
            if (HandlerMappings.ContainsKey(key)) {
                MessageHandler handler = HandlerMappings[key];

                if (handler != null) {
                    handler(msg);
                    return true;
                }
            } else {
                if (DefaultHandler != null) {
                    DefaultHandler(msg);
                    return true;
                }
            }
        } catch (Exception ex) {
            // Unlike HandleMessage, this method never rethrows. With no error handlers, a failure
            // is lost and only the false return shows it.
            if (OnMessageError_Invoker != null)
                OnMessageError_Invoker(msg, ex);
            else if (OnError_Invoker != null)
                OnError_Invoker(ex);
        }

        return false;
    }
}
