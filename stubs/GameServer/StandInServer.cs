// Part of the game's server stand-in (stubs/GameServer): one 127.0.0.1 port that answers the routing host's HTTP post and speaks the game's framed TCP protocol.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using ProtoBuf;
using TorlaNex.MightAndMayhem.Client.Models;
using TorlaNex.Network.Models;

namespace GameServer
{
    /// <summary>
    /// A connection whose first bytes read "POST" or "GET " is the routing host's HTTP request
    /// (GameValidator); anything else is the game protocol, whose first four bytes are a frame length.
    /// </summary>
    public class StandInServer
    {
        private TcpListener _listener;
        private CancellationTokenSource _stopping;
        private readonly OpHandlers _handlers;
        private int _nextConnectionId;

        public int Port { get; private set; }

        /// <summary>
        /// The op handlers and through them the accounts, for tests that look at the server's state.
        /// </summary>
        public OpHandlers Handlers
        {
            get { return _handlers; }
        }

        public StandInServer(string dataFolder = null)
        {
            _handlers = new OpHandlers(GameData.Load(dataFolder ?? AppContext.BaseDirectory));
        }

        /// <summary>
        /// Port 0 picks a free port; Port tells which.
        /// </summary>
        public void Start(int port)
        {
            _stopping = new CancellationTokenSource();
            _listener = new TcpListener(IPAddress.Loopback, port);
            _listener.Start();
            Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
            _ = AcceptLoop(_stopping.Token);
        }

        public void Stop()
        {
            _stopping.Cancel();
            _listener.Stop();
        }

        private async Task AcceptLoop(CancellationToken token)
        {
            while (!token.IsCancellationRequested)
            {
                TcpClient client;
                try
                {
                    client = await _listener.AcceptTcpClientAsync(token);
                }
                catch (Exception)
                {
                    return;
                }
                int id = Interlocked.Increment(ref _nextConnectionId);
                _ = Task.Run(() => Serve(client, id, token));
            }
        }

        private async Task Serve(TcpClient client, int id, CancellationToken token)
        {
            using (client)
            {
                NetworkStream stream = client.GetStream();
                try
                {
                    byte[] head = new byte[4];
                    if (!await ReadExactly(stream, head, token))
                        return;

                    string text = Encoding.ASCII.GetString(head);
                    if (text == "POST" || text == "GET ")
                    {
                        await AnswerRoutingRequest(stream, head, token);
                    }
                    else
                    {
                        await ServeGameProtocol(stream, head, new Connection(id), token);
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is OperationCanceledException || ex is ObjectDisposedException)
                {
                }
                catch (Exception ex)
                {
                    Console.WriteLine("[conn {0}] closed after an error: {1}", id, ex);
                }
            }
        }

        #region Routing host
        /// <summary>
        /// Reads the request line, headers and body (form fields ag, pi, av, st) and answers with the
        /// ServerInfo text that points the client at this port on 127.0.0.1.
        /// </summary>
        private async Task AnswerRoutingRequest(NetworkStream stream, byte[] head, CancellationToken token)
        {
            var bytes = new List<byte>(head);
            byte[] one = new byte[1];
            while (!EndsWithBlankLine(bytes))
            {
                if (!await ReadExactly(stream, one, token))
                    return;
                bytes.Add(one[0]);
            }

            string headers = Encoding.ASCII.GetString(bytes.ToArray());
            int contentLength = 0;
            foreach (string line in headers.Split("\r\n"))
            {
                if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase))
                    contentLength = int.Parse(line.Substring("Content-Length:".Length).Trim());
            }
            byte[] body = new byte[contentLength];
            if (contentLength > 0 && !await ReadExactly(stream, body, token))
                return;

            string requestLine = headers.Substring(0, headers.IndexOf("\r\n", StringComparison.Ordinal));
            string[] parts = requestLine.Split(' ');
            string status = "200 OK";
            string answer;
            if (parts[0] == "POST" && parts.Length > 1 && parts[1].Split('?')[0].Equals("/default.aspx", StringComparison.OrdinalIgnoreCase))
            {
                answer = _handlers.RoutingAnswer(Port);
            }
            else
            {
                status = "404 Not Found";
                answer = string.Empty;
            }
            Console.WriteLine("[http] {0} [{1}] -> {2} [{3}]", requestLine, Encoding.UTF8.GetString(body), status, answer.Replace("\n", "; "));

            byte[] answerBytes = Encoding.UTF8.GetBytes(answer);
            string responseHead = "HTTP/1.1 " + status + "\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + answerBytes.Length + "\r\nConnection: close\r\n\r\n";
            await stream.WriteAsync(Encoding.ASCII.GetBytes(responseHead), token);
            await stream.WriteAsync(answerBytes, token);
        }

        private static bool EndsWithBlankLine(List<byte> bytes)
        {
            int n = bytes.Count;
            return n >= 4 && bytes[n - 4] == '\r' && bytes[n - 3] == '\n' && bytes[n - 2] == '\r' && bytes[n - 1] == '\n';
        }
        #endregion

        #region Game protocol
        /// <summary>
        /// Frames as iMessageProcessor does: a little-endian Int32 body length, then the protobuf
        /// NetworkMessage (PrefixStyle.Fixed32, field 0). A Client message carries a
        /// GameOpRequestModel; the answers go back as one ServerOpMessage holding a ServerOpResponseModel.
        /// </summary>
        private async Task ServeGameProtocol(NetworkStream stream, byte[] head, Connection connection, CancellationToken token)
        {
            Console.WriteLine("[conn {0}] game client connected", connection.Id);
            connection.Stream = stream;
            _handlers.Connected(connection);
            try
            {
                await ServeFrames(stream, head, connection, token);
            }
            finally
            {
                _handlers.Disconnected(connection);
            }
            Console.WriteLine("[conn {0}] game client disconnected", connection.Id);
        }

        private async Task ServeFrames(NetworkStream stream, byte[] head, Connection connection, CancellationToken token)
        {
            while (true)
            {
                int length = BitConverter.ToInt32(head, 0);
                byte[] body = new byte[length];
                if (length > 0 && !await ReadExactly(stream, body, token))
                    break;

                NetworkMessage message = Serializer.Deserialize<NetworkMessage>(new MemoryStream(body));
                if (message.MessageType == NetworkMessageTypes.Client)
                {
                    var request = Serializer.Deserialize<GameOpRequestModel>(new MemoryStream(message.Data ?? new byte[0]));
                    ServerOpResponseModel response = _handlers.Handle(connection, request);
                    if (response.Ops.Count > 0)
                    {
                        connection.Send(response);
                    }
                }
                else
                {
                    Console.WriteLine("[conn {0}] <- message type {1} ignored", connection.Id, message.MessageType);
                }

                if (!await ReadExactly(stream, head, token))
                    break;
            }
        }

        internal static byte[] Serialize<T>(T model)
        {
            var ms = new MemoryStream();
            Serializer.Serialize(ms, model);
            return ms.ToArray();
        }
        #endregion

        private static async Task<bool> ReadExactly(NetworkStream stream, byte[] buffer, CancellationToken token)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = await stream.ReadAsync(buffer, read, buffer.Length - read, token);
                if (n == 0)
                    return false;
                read += n;
            }
            return true;
        }
    }

    /// <summary>
    /// One game client's TCP connection and the account it has signed in as.
    /// </summary>
    public class Connection
    {
        public Connection(int id)
        {
            Id = id;
        }

        public int Id { get; private set; }

        public StandInAccount Account { get; set; }

        internal Stream Stream { get; set; }

        /// <summary>
        /// Writes the ops to this client as one ServerOpMessage frame: the answers to its own
        /// requests, and ops pushed to it from another client's request. One frame at a time.
        /// </summary>
        public void Send(ServerOpResponseModel response)
        {
            var reply = new NetworkMessage
            {
                MessageType = NetworkMessageTypes.ServerOpMessage,
                Data = StandInServer.Serialize(response),
            };
            var frame = new MemoryStream();
            Serializer.SerializeWithLengthPrefix(frame, reply, PrefixStyle.Fixed32, 0);
            lock (this)
            {
                Stream.Write(frame.ToArray());
            }
        }
    }
}
