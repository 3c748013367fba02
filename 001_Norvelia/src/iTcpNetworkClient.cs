/*
 * Wraps one TCP socket for a game client and reports its progress through events. BeginConnect
 * stores the server info, resolves the instance server and tries an IPv4 connection. A failed
 * lookup, a lookup with no IPv4 address, or a failed connect falls back to an IPv6 connection to
 * the relay server. The socket that connects becomes ClientSocket, after which Start begins a
 * receive loop that hands each chunk to OnDataReceived, while BeginSend or Send push bytes out.
 * Most send or receive failures go through Reset, which closes the socket and raises
 * OnDisconnected.
 */
using UnityEngine;
using TorlaNex.AppUtilities;
using System;
using System.Net.Sockets;
using System.Net;
using System.Threading;
using TorlaNex.MightAndMayhem.Client.Data;

public class iTcpNetworkClient {
	/// <summary>
	/// Each event writes into a public invoker field, so callers can also assign or invoke the
	/// delegate directly; raising code checks the field for null before calling.
	/// </summary>
	public iAction_Object OnConnectComplete_Invoker;
	public event iAction_Object OnConnectComplete
	{
		add { OnConnectComplete_Invoker = (iAction_Object)Delegate.Combine(OnConnectComplete_Invoker, value); }
		remove { OnConnectComplete_Invoker = (iAction_Object)Delegate.Remove(OnConnectComplete_Invoker, value); }
	}

	public iAction_Exception OnConnectError_Invoker;
	public event iAction_Exception OnConnectError
	{
		add { OnConnectError_Invoker  = (iAction_Exception)Delegate.Combine(OnConnectError_Invoker, value); }
		remove { OnConnectError_Invoker= (iAction_Exception)Delegate.Remove(OnConnectError_Invoker, value); }
	}

	public iAction_Exception OnNetworkClientError_Invoker;
	public event iAction_Exception OnNetworkClientError
	{
		add { OnNetworkClientError_Invoker = (iAction_Exception)Delegate.Combine(OnNetworkClientError_Invoker, value); }
		remove { OnNetworkClientError_Invoker = (iAction_Exception)Delegate.Remove(OnNetworkClientError_Invoker, value); }
	}

	public iAction_Object OnDisconnected_Invoker;
	public event iAction_Object OnDisconnected
	{
		add { OnDisconnected_Invoker = (iAction_Object)Delegate.Combine(OnDisconnected_Invoker, value); }
		remove { OnDisconnected_Invoker = (iAction_Object)Delegate.Remove(OnDisconnected_Invoker, value); }
	}

	public iAction_DataReceived OnDataReceived_Invoker;
	public event iAction_DataReceived OnDataReceived
	{
		add { OnDataReceived_Invoker = (iAction_DataReceived)Delegate.Combine(OnDataReceived_Invoker, value); }
		remove { OnDataReceived_Invoker = (iAction_DataReceived)Delegate.Remove(OnDataReceived_Invoker, value); }
	}

	public iAction_Object OnSendComplete_Invoker;
	public event iAction_Object OnSendComplete
	{
		add{ OnSendComplete_Invoker = (iAction_Object)Delegate.Combine(OnSendComplete_Invoker, value); }
		remove{ OnSendComplete_Invoker = (iAction_Object)Delegate.Remove(OnSendComplete_Invoker, value); }
	}

	public IPEndPoint ClientEndPoint { get; private set; }
	
	/// <summary>
	/// Updated with Interlocked because send completions can arrive on other threads.
	/// </summary>
	long _totalBytesSent = 0L;
	public Socket ClientSocket { get; set; }

	byte[] _readBuffer;    
	int _bufferSize;

	public bool Connected { get{ return ClientSocket != null ? ClientSocket.Connected : false; } }

	#region  Constructor
	/// <summary>
	/// The default buffer is 8 * 1024 = 8192 bytes; each receive reads at most this many into the
	/// one shared read buffer.
	/// </summary>
	public iTcpNetworkClient(int bufferSize = 8 * 1024)
	{
		ClientEndPoint = null;
		_init(bufferSize);
	}

	public iTcpNetworkClient(IPEndPoint Endpoint,int bufferSize = 8 * 1024)
	{
		ClientEndPoint = Endpoint;
		_init(bufferSize);
	}

	void _init(int bufferSize)
	{
		_bufferSize = bufferSize;
		_readBuffer = new byte[bufferSize];
	}
	#endregion

	#region Public Methods
	/// <summary>
	/// Kept because the DNS and connect callbacks read the server names and ports from it, and the
	/// IPv6 fallback may run well after BeginConnect returns.
	/// </summary>
	ServerInfo cachedServerInfo;
	public void BeginConnect(TorlaNex.MightAndMayhem.Client.Data.ServerInfo serverInfo)
	{
		cachedServerInfo = serverInfo;

		Debug.LogFormat("instance [{0}] port [{1}] relay [{2}] port [{3}]",
			serverInfo._instanceServer,
			serverInfo._instancePort,
			serverInfo._relayServer,
			serverInfo._relayPort
		);

		BeginConnectIPv4();
	}
	#endregion

	#region IPv6 PreEmpterino
	/// <summary>
	/// Creates an IPv6 socket and begins connecting to the relay server.
	/// The socket is passed as the state of the callback.
	/// </summary>
	public void BeginConnectIPv6()
	{
		try
		{
			Socket ClientSocket = new Socket(
				AddressFamily.InterNetworkV6, 
				SocketType.Stream, 
				ProtocolType.Tcp
			);

			// The new socket is a local and travels as the async state, so ClientSocket changes
			// only once EndConnectIPv6 runs.
			ClientSocket.BeginConnect(cachedServerInfo._relayServer,cachedServerInfo._relayPort, new AsyncCallback(EndConnectIPv6), ClientSocket);
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
			// A setup failure goes to OnConnectError if any handler is attached, otherwise to
			// OnNetworkClientError, never to both.
			if(OnConnectError_Invoker != null) 
				OnConnectError_Invoker(ex);
			else if(OnNetworkClientError_Invoker != null)
				OnNetworkClientError_Invoker(ex);
		}
	}

	/// <summary>
	/// Ends connecting over IPv6 and keeps the connected socket as the client socket.
	/// </summary>
	/// <param name="ar">Current CallBack <see cref="System.IAsyncResult"/>The ar.</param>
	public void EndConnectIPv6(IAsyncResult ar)
	{
		try
		{
			ClientSocket = (Socket)ar.AsyncState;
			ClientSocket.EndConnect(ar);
			if (ClientSocket.Connected)
			{
				// When EndConnect returns but the socket reports not connected, no event is
				// raised.
				if (OnConnectComplete_Invoker != null) OnConnectComplete_Invoker(ar.AsyncState);
			}		
			return;
		}
		catch (Exception ex)
		{
			Debug.LogException(ex);
			if(OnConnectError_Invoker != null) OnConnectError_Invoker(ex);
		}
	}
	#endregion
	
	
	#region IPv4
	/// <summary>
	/// Begins resolving the cached instance server so that it can be connected to over IPv4.
	/// </summary>
	public void BeginConnectIPv4()
	{
		// No state object is passed; EndGetHostEntry reads the host and port from
		// cachedServerInfo, so BeginConnect must have run first.
		Dns.BeginGetHostEntry(cachedServerInfo._instanceServer, new System.AsyncCallback(EndGetHostEntry), null);
	}

	public void EndGetHostEntry(IAsyncResult ar)
    {
        IPHostEntry host;
        try
        {
            host = Dns.EndGetHostEntry(ar);
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
            BeginConnectIPv6();
            return;
        }

        cachedIPv4EndPoint = null;
        // When several IPv4 addresses resolve, the loop overwrites the endpoint each time, so the
        // last one listed is used.
        foreach (IPAddress address in host.AddressList)
        {
            if (address.AddressFamily == AddressFamily.InterNetwork)
            {
            	cachedIPv4EndPoint = new IPEndPoint(address,cachedServerInfo._instancePort);
            }
        }

        if (cachedIPv4EndPoint == null)
        {
            BeginConnectIPv6();
            return;
        }

        Debug.LogFormat("IPv4 Connect: [{0}]",cachedIPv4EndPoint.Address);

        Socket ClientSocket = new Socket(
            AddressFamily.InterNetwork, 
            SocketType.Stream, 
            ProtocolType.Tcp
        );
            	
    	try
    	{
        	 ClientSocket.BeginConnect(cachedIPv4EndPoint, new AsyncCallback(EndConnectIPv4), ClientSocket);
    	}
    	catch(Exception ex)
    	{
    		Debug.LogException(ex);
    		BeginConnectIPv6();
    	}

    }

    private IPEndPoint cachedIPv4EndPoint;
    /// <summary>
    /// Ends the connect IPv4 if successful continues on, else falls back to connecting over IPv6.
    /// </summary>
    /// <param name="ar">Current CallBack <see cref="System.IAsyncResult"/>The ar.</param>
	public void EndConnectIPv4(IAsyncResult ar)
    {
        try
        {
			ClientSocket = (Socket)ar.AsyncState;
			ClientSocket.EndConnect(ar);
            if (ClientSocket.Connected)
            {
                if (OnConnectComplete_Invoker != null) {
                	OnConnectComplete_Invoker(ar.AsyncState);
                }

                return;
            }
            // Turns a connect that ended without a connected socket into the same IPv6 fallback as
            // a thrown error.
            throw new Exception("Failed to determine the state of an async socket connect operation.");
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);

            BeginConnectIPv6(); // Fall back to the relay over IPv6
        }
    }
    #endregion


	#region Send
	public void BeginSend(byte[] buffer, object token=null) {
		BeginSend (buffer, 0, buffer.Length, token);
	}

	public void BeginSend(byte[] buffer, int offset, int size, object token = null)
	{
		// With no connected socket the call returns without sending or raising any event.
		if (ClientSocket == null || !ClientSocket.Connected) return;
        // Send from user-specified offsets, not from ZERO.
        ClientSocket.BeginSend(buffer, offset, size, SocketFlags.None, new AsyncCallback(CompleteSend), token);
	}



	protected void CompleteSend(IAsyncResult ar)
	{
		try
		{
			int bytesSent = ClientSocket.EndSend(ar);

			Interlocked.Add(ref _totalBytesSent, bytesSent);
			if(OnSendComplete_Invoker != null) OnSendComplete_Invoker(ar.AsyncState);
		}
		catch (Exception ex)
		{
			// A failed send closes the connection first, so OnDisconnected normally fires before
			// OnNetworkClientError.
			Reset();
			if(OnNetworkClientError_Invoker != null) OnNetworkClientError_Invoker(ex);
		}
	}
	#endregion

	#region Read
	/// <summary>
	/// Starts reading from the socket into the read buffer, always from offset 0.
	/// The received data is handled in the callback.
	/// </summary>
	public void BeginRead()
	{
		// Requires ClientSocket to be set, so call Start only after a connect has completed.
		ClientSocket.BeginReceive(_readBuffer, 0, _bufferSize, SocketFlags.None, new AsyncCallback(CompleteRead), null);
	}

	public void CompleteRead(IAsyncResult ar)
	{
		try
		{
			if (ar.IsCompleted)
			{
				try
				{
					int bytesRead = ClientSocket.EndReceive(ar);

					// Only if there are bytes to work with, pass them on and continue reading.
					// Otherwise the connection was closed, so disconnect the client.
					if (bytesRead > 0)
					{
						// The handler gets the shared read buffer with offset 0 and the byte
						// count. The next receive is posted only after it returns and reuses the
						// same buffer, so the data must be consumed or copied inside the handler;
						// for example, 300 bytes arrive as (buffer, 0, 300).
						if (OnDataReceived_Invoker != null)
							OnDataReceived_Invoker(_readBuffer, 0, bytesRead);
						
						ClientSocket.BeginReceive(_readBuffer, 0, _bufferSize, SocketFlags.None, new AsyncCallback(CompleteRead), null); //try and read again
					}
					else
					{
						Disconnect();
					}
				}
				catch (ObjectDisposedException)
				{
					// The socket was closed locally while a receive was pending, so the disconnect has already been handled.
				}
				catch (Exception ex)
				{
					// Unlike the send path, here the error is raised before Reset, so
					// OnNetworkClientError comes before OnDisconnected.
					if(OnNetworkClientError_Invoker != null) 
						OnNetworkClientError_Invoker(ex);
					
					Reset();
				}
			}
		}
		finally
		{
		}
	}
	#endregion
	#region Kill
	/// <summary>
	/// Swallows any exception from Disconnect so it can be called from error handlers without
	/// throwing again.
	/// </summary>
	public void Reset()
	{
		try
		{ 
			Disconnect();
		}
		catch { }
	}

	public void Disconnect()
	{
		if (ClientSocket != null)
		{
			// Shutdown is only attempted on a connected socket; Close runs either way.
			if (ClientSocket.Connected)
			{
				ClientSocket.Shutdown(SocketShutdown.Both);
			}
			ClientSocket.Close();
		}
		// Raised even when there was no socket, passing this client as the argument.
		if(OnDisconnected_Invoker != null) OnDisconnected_Invoker(this);
	}
	#endregion
	#region Server Bleeding
	/// <summary>
	/// Always true, so Send never reaches its error branch and behaves like BeginSend.
	/// </summary>
	public bool CanSend{ get {return true;} }

	public void Send(byte[] buffer, int offset, int size, object token = null)
	{
		if (CanSend)
			BeginSend(buffer, offset, size, token);
		else 
		{
			var ex = new InvalidOperationException ("TcpNetworkClient.Send() called while a send operation was pending");
			if (OnNetworkClientError_Invoker != null)
				OnNetworkClientError_Invoker (ex);
			else
				throw ex;
		}
	}
 
	/// <summary>
	/// Starts the receive loop, which keeps re-posting itself until a zero-byte read or an error
	/// ends it.
	/// </summary>
	public void Start() 
	{
		SystemLogger.LogTrace ("TcpNetworkClient Start() called.", "iTcpNetworkClient");
		BeginRead ();
	}

	public void Stop()
	{
		// Stops by closing the socket, which also raises OnDisconnected.
		Reset ();
	}
	#endregion
}
