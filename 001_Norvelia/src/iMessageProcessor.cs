using System;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using ICSharpCode.SharpZipLib.BZip2;
using ProtoBuf;
using ProtoBuf.Meta;
using TorlaNex.AppUtilities;
using TorlaNex.Network.Models;

/// <summary>
/// Message processor responsible for taking an incoming byte stream and invoking a callback once the necessary length
/// has been attained.
/// </summary>
public class iMessageProcessor
{
    /// <summary>
    /// Delegate type that provides a callback for when a full message has been constructed
    /// and is ready for processing.
    /// </summary>
    /// <param name="msg">Network message object that was constructed from the message buffer.</param>
    public delegate void iAction_Message(NetworkMessage msg);

    /// <summary>
    /// Public fields let callers invoke or replace the handler list directly, without the event
    /// accessors.
    /// </summary>
    public iAction_Message OnMessage_Invoker;
    /// <summary>
    /// Invoked when a full message has been constructed
    /// </summary>
    public virtual event iAction_Message OnMessage
    {
        add { OnMessage_Invoker += value;  }
        remove { OnMessage_Invoker -= value; }
    }

    public iAction_Exception OnError_Invoker;
    /// <summary>
    /// Invoked when an exception is encountered by the message processing process (specifically deserialization errors)
    /// </summary>
    public event iAction_Exception OnError
    {
        add { OnError_Invoker += value; }
        remove { OnError_Invoker -= value; }
    }

    /// <summary>
    /// Specifies the maximum length of messages processed by this instance
    /// </summary>
    public int MaxMessageSize { get; private set; }

    /// <summary>
    /// Default Constructor attaches to the ReadIncomingMessage method as its listeners to the OnDataReceived event.
    /// </summary>
    public iMessageProcessor(iTcpNetworkClient provider)
    {
        // Default limit is 1 MB. msgSize values above it are rejected as invalid.
        MaxMessageSize = 1024 * 1024;

        Provider = provider;
        Provider.OnDataReceived += ReadIncomingMessage;
    }

    /// <summary>
    /// Alternative constructor that allows the maximum message length to be specified at construction.
    /// </summary>
    /// <param name="maxMessageSize">Maximum serialized message size in bytes</param>
    public iMessageProcessor(iTcpNetworkClient provider, int maxMessageSize)
    {
        MaxMessageSize = maxMessageSize;

        Provider = provider;
        Provider.OnDataReceived += ReadIncomingMessage;
    }

    protected virtual void OnMessageInternal(NetworkMessage msg)
    {
        if (OnMessage_Invoker != null) 
            OnMessage_Invoker(msg);
    }

    protected iTcpNetworkClient Provider;

    // Define a vest sized buffer for message accumulation
    byte[] _msgBuffer = new byte[8*1024];
    int _msgBufferPosition = 0;

    /// <summary>
    /// Method that accumulates an incoming byte stream into a full message buffer
    /// </summary>
    /// <param name="buffer">Incoming byte buffer source</param>
    /// <param name="offset">Offset into the input buffer to begin reading from</param>
    /// <param name="size">Number of bytes to read from the input buffer</param>
    public void ReadIncomingMessage(byte[] buffer, int offset, int size)
    {
        // Each frame is a 4-byte Int32 body length, read with BitConverter in host byte order,
        // followed by the body. msgSize includes the 4 header bytes: a header of 100 gives msgSize
        // 104.
        int msgSize = 0;

        // Temporary accumulation buffer is empty
        if (_msgBufferPosition == 0) {
            if (size < 4) {
                _msgBufferPosition = size;
                System.Buffer.BlockCopy(buffer, offset, _msgBuffer, 0, size);
                return;
            }
            // Read the length data directly from the incoming byte buffer
                msgSize = BitConverter.ToInt32(buffer, offset) + 4;

                // On an invalid size the rest of this chunk is discarded. The position stays 0, so
                // the next chunk is read as the start of a new frame.
                if (msgSize < 4 || msgSize > MaxMessageSize) {
                    SystemLogger.LogError(string.Format("Expected message size [{0}] is invalid", msgSize), "MessageProcessor");
                    return;
                }
                if (msgSize > _msgBuffer.Length)
                    Array.Resize(ref _msgBuffer, msgSize);

                // Dump out each full message in the incoming data buffer
                while (size >= msgSize) {
                    // The slice includes the 4-byte prefix, because DeserializeBuffer reads it as
                    // a Fixed32 length.
                    DeserializeBuffer(buffer, offset, msgSize);

                    offset += msgSize;
                    size -= msgSize;

                    // If there's not enough data for another full message read left over bytes into the beginning
                    // of the temporary accumulation buffer
                    if (size >= 4) {
                        msgSize = BitConverter.ToInt32(buffer, offset) + 4;
                        if (msgSize < 4 || msgSize > MaxMessageSize) {
                            SystemLogger.LogError(string.Format("Expected message size [{0}] is invalid", msgSize), "MessageProcessor");
                            return;
                        }
                        if (msgSize > _msgBuffer.Length)
                            Array.Resize(ref _msgBuffer, msgSize);
                    } else {
                        _msgBufferPosition = size;
                        System.Buffer.BlockCopy(buffer, offset, _msgBuffer, 0, _msgBufferPosition);
                        // Bail out because we still need to read msgSize from the buffer
                        break;
                    }
                }

                // Whatever is left becomes the start of the accumulator. With 0 bytes left, the
                // position is 0 and the next call reads a fresh header.
                _msgBufferPosition = size;
                System.Buffer.BlockCopy(buffer, offset, _msgBuffer, 0, _msgBufferPosition);
        } else { // Need to append new input data to the accumulating message buffer
            // We don't have the message length data yet
            if (_msgBufferPosition < 4) {
                // First completes the 4-byte header. For example, with 1 byte held, 3 more are
                // copied before the length can be read.
                int headerBytesToCopy = 4 - _msgBufferPosition;
                if (headerBytesToCopy > size) {
                    System.Buffer.BlockCopy(buffer, offset, _msgBuffer, _msgBufferPosition, size);
                    _msgBufferPosition += size;
                    return;
                }
                System.Buffer.BlockCopy(buffer, offset, _msgBuffer, _msgBufferPosition, headerBytesToCopy);

                offset += headerBytesToCopy;
                size -= headerBytesToCopy;
                _msgBufferPosition += headerBytesToCopy;
            }

            // Get the expected size of the current message
            msgSize = BitConverter.ToInt32(_msgBuffer, 0) + 4;
            if (msgSize < 4 || msgSize > MaxMessageSize) {
                SystemLogger.LogError(string.Format("Expected message size [{0}] is invalid", msgSize), "MessageProcessor");
                // An invalid length discards the partial frame and restarts framing at the next
                // chunk.
                _msgBufferPosition = 0;
                return;
            }

            if (msgSize > _msgBuffer.Length)
                Array.Resize(ref _msgBuffer, msgSize);

            // Bytes to copy needed to complete the current message in the accumulation buffer 
            int bytesToCopy = msgSize - _msgBufferPosition;
            // dump stays true only if this chunk supplies every missing byte of the frame.
            bool dump = true;
            
            // We don't have enough data in the incoming stream to complete the message buffer
            if (bytesToCopy > size) {
                bytesToCopy = size;
                dump = false;
            } 

            // Do the appending
            System.Buffer.BlockCopy(buffer, offset, _msgBuffer, _msgBufferPosition, bytesToCopy);

            // Update buffer management vars
            _msgBufferPosition += bytesToCopy;
            offset += bytesToCopy;
            size -= bytesToCopy;

            // If we have a full message dump it into the message processor
            if (dump) {
                // The accumulator holds exactly one whole frame at this point, prefix included.
                DeserializeBuffer(_msgBuffer, 0, msgSize);

                // Dump out each full message in the incoming data buffer
                while (size >= 4) {
                    // Frames after the completed one are read straight from the incoming chunk, as
                    // in the empty-accumulator branch.
                    msgSize = BitConverter.ToInt32(buffer, offset) + 4;

                    if (msgSize < 4 || msgSize > MaxMessageSize) {
                        SystemLogger.LogError(string.Format("Expected message size [{0}] is invalid", msgSize), "MessageProcessor");
                        _msgBufferPosition = 0;
                        return;
                    } else if (size >= msgSize) {
                        DeserializeBuffer(buffer, offset, msgSize);

                        offset += msgSize;
                        size -= msgSize;
                    } else {
                        if (msgSize > _msgBuffer.Length)
                            Array.Resize(ref _msgBuffer, msgSize);
                        _msgBufferPosition = size;
                        System.Buffer.BlockCopy(buffer, offset, _msgBuffer, 0, _msgBufferPosition);
                        // Bail out because we need to read the rest of the message
                        break;
                    }
                }

                // If we're here we have a full message available, and enough data was given
                // to this call to read the length out.
                _msgBufferPosition = size;
                System.Buffer.BlockCopy(buffer, offset, _msgBuffer, 0, _msgBufferPosition);
            }

            // size goes negative only if the header copy took more bytes than the chunk held.
            // Framing restarts at the next chunk.
            if (size < 0) {
                _msgBufferPosition = 0;
                SystemLogger.LogError(string.Format("Logic error; expectedMsgSize [{0}]; _msgBufferPosition [{1}]; bytesToCopy [{2}]; size [{3}]; offset [{4}]",
                    msgSize, _msgBufferPosition, bytesToCopy, size, offset), "MessageProcessor");
            }
        }
    }

    /// <summary>
    /// Helper method for deserializing message objects.
    /// 
    /// Note: operates on supplied buffer starting at offset and ending after size bytes have been read.
    /// </summary>
    /// <param name="buffer">Byte buffer to deserialize the message from.</param>
    /// <param name="offset">Offset into byte buffer to begin deserialization from.</param>
    /// <param name="size">Length of data to deserialize starting at offset.</param>
    private void DeserializeBuffer(byte[] buffer, int offset, int size)
    {
        // The stream wraps the slice without copying it.
        using (MemoryStream ms = new MemoryStream(buffer, offset, size)) {
            try {
                // PrefixStyle.Fixed32 matches the 4-byte length that SerializeWithPrefix writes.
                // Field 0 means the prefix has no field header.
                NetworkMessage msg = (NetworkMessage)new MnMSerializer().DeserializeWithLengthPrefix(ms,
                                                                                                     null,
                                                                                                     typeof(NetworkMessage),
                                                                                                     PrefixStyle.Fixed32,
                                                                                                     0);
                OnMessageInternal(msg);
            } catch (Exception ex) {
                // Errors go to OnError if it has handlers; otherwise they propagate to the
                // data-received caller.
                if (OnError_Invoker != null)
                    OnError_Invoker(ex);
                else
                    throw;
            }
        }
    }

    /// <summary>
    /// Send the supplied NetworkMessage object (does not use the built in byte buffering).
    /// </summary>
    /// <param name="msg">The NetworkMessage derived object to send.</param>
    public virtual void Send(NetworkMessage msg)
    {
        byte[] bytes = SerializeWithPrefix(msg);
        // Sends directly through the provider, bypassing NetworkManager's queue and pump.
        Provider.Send(bytes, 0, bytes.Length, null);
    }

    /// <summary>
    /// Flush currently operates as a stub.
    /// </summary>
    public virtual void Flush()
    {
    }

    /// <summary>
    /// Helper method for serializing NetworkMessage derived objects that can be sent to the server.
    /// 
    /// Note: Prepends the length of the message first.
    /// </summary>
    /// <param name="msg">The object to serialize</param>
    public byte[] SerializeWithPrefix(NetworkMessage msg)
    {
        try {
            using (MemoryStream ms = new MemoryStream()) {
                MnMSerializer ser = new MnMSerializer();
                ser.SerializeWithLengthPrefix(ms, msg, typeof(NetworkMessage), PrefixStyle.Fixed32, 0);
                // The result starts with the 4-byte Fixed32 length that ReadIncomingMessage
                // expects.
                return ms.ToArray();
            }
        } catch (Exception ex) {
            SystemLogger.LogException(ex, string.Empty);
            if (OnError_Invoker != null) {
                OnError_Invoker(ex);
                // Returns null when an error handler is set; callers must handle a null array.
                return null;
            } else {
                throw;
            }
        }
    }

    /// <summary>
    /// Helper method for constructing NetworkMessage objects from incoming byte buffers.
    /// </summary>
    /// <param name="buffer">The input byte stream buffer.</param>
    /// <param name="offset">Offset in the incoming byte stream to start reading from.</param>
    /// <param name="size">Number of bytes to read from the input buffer</param>
    /// <returns></returns>
    public NetworkMessage CreateMessage(byte[] buffer, int offset, int size)
    {
        if (size > MaxMessageSize || size < 0)
            throw new ArgumentException("Invalid message size specified", "size");

        NetworkMessage msg = new NetworkMessage();
        // The bytes are copied, so the caller may reuse its buffer afterwards.
        msg.Data = new byte[size];
        msg.Options = NetworkMessageOptions.None;

        Buffer.BlockCopy(buffer, offset, msg.Data, 0, size);

        return msg;
    }

    /// <summary>
    /// Get the configured Rinjdael cryptographic provider
    /// </summary>
    /// <param name="iv">Initialization vector to use for encryption/decryption.</param>
    /// <param name="key">Encryption key to use for encryption/decryption.</param>
    /// <returns></returns>
    private RijndaelManaged getCryptoProvider(byte[] iv, byte[] key) 
    {
        RijndaelManaged rmCrypto = new RijndaelManaged();
        // Sizes come from the arrays: a 16-byte IV gives a 128-bit block, and 16, 24 or 32-byte
        // keys give 128, 192 or 256 bits. Other lengths make the setters throw.
        rmCrypto.BlockSize = iv.Length * 8;
        rmCrypto.KeySize = key.Length * 8;
        rmCrypto.Key = key;
        rmCrypto.IV = iv;
        rmCrypto.Mode = CipherMode.CBC;
        rmCrypto.Padding = PaddingMode.PKCS7;
        return rmCrypto;
    }

    /// <summary>
    /// Perform AES symmetric key encryption on a message object.
    /// </summary>
    /// <param name="msg">The message to encrypt.</param>
    /// <param name="iv">Initialization vector to use for encryption/decryption.</param>
    /// <param name="key">Encryption key to use for encryption/decryption.</param>
    /// <returns>A new message object who's body is encrypted and who's options are flagged to indicate this.</returns>
    public NetworkMessage Encrypt(NetworkMessage msg, byte[] iv, byte[] key)
    {
        RijndaelManaged cryptoProv = getCryptoProvider(iv, key);

        using (MemoryStream ms = new MemoryStream()) {
            using (CryptoStream cs = new CryptoStream(ms, cryptoProv.CreateEncryptor(), CryptoStreamMode.Write)) {
                cs.Write(msg.Data, 0, msg.Data.Length);
                // FlushFinalBlock writes the padded last block before ToArray. With PKCS7 and a
                // 16-byte block, 20 bytes of data become 32.
                cs.FlushFinalBlock();
                // The same object is changed and returned; no new message is created.
                msg.Data = ms.ToArray();
            }
        }

        msg.Options |= NetworkMessageOptions.Encrypted;
        return msg;
    }

    /// <summary>
    /// Performs AES symmetric key decryption on a message object.
    /// </summary>
    /// <param name="msg">The message to decypt.</param>
    /// <param name="iv">Initialization vector to use for encryption/decryption.</param>
    /// <param name="key">Encryption key to use for encryption/decryption.</param>
    /// <returns>A new message object who's body is decrypted and who's options are flagged to indicate this.</returns>
    public NetworkMessage Decrypt(NetworkMessage msg, byte[] iv, byte[] key)
    {
        RijndaelManaged cryptoProv = getCryptoProvider(iv, key);

        using (MemoryStream ms = new MemoryStream(msg.Data)) {
            using (CryptoStream cs = new CryptoStream(ms, cryptoProv.CreateDecryptor(), CryptoStreamMode.Read)) {
                // dest has the ciphertext's length. With PKCS7 and a 16-byte block, that is 1 to
                // 16 bytes more than the plaintext.
                byte[] dest = new byte[msg.Data.Length];
                using (MemoryStream outMs = new MemoryStream()) {
                    int read;
                    while ((read = cs.Read(dest, 0, dest.Length)) > 0)
                        outMs.Write(dest, 0, read);
                    cs.Flush();
                    msg.Data = outMs.ToArray();
                }
            }
        }

        msg.Options &= ~NetworkMessageOptions.Encrypted;
        return msg;
    }

    /// <summary>
    /// Performs AES symmetric key decryption on a message object using the IV present in the message body
    /// </summary>
    /// <param name="msg">Network message body to decrypt</param>
    /// <param name="key">Secret key to use in the encryption/decryption operation</param>
    /// <returns>Network message object with decrypted body</returns>
    /// <exception cref="InvalidOperationException">Thrown if the message does not specify an ecryption vector in its options bit flags.</exception>
    public NetworkMessage Decrypt(NetworkMessage msg, byte[] key)
    {
        // Both the EncryptionVector flag and msg.IV are required. Without the flag this throws
        // instead of decrypting.
        if ((msg.Options & NetworkMessageOptions.EncryptionVector) == NetworkMessageOptions.EncryptionVector)
            return Decrypt(msg, msg.IV, key);
        else
            throw new InvalidOperationException("Can not perform message decryption without an initialization vector");
    }

    /// <summary>
    /// Compress a message body.
    /// </summary>
    /// <param name="msg">The message whos body is to be compressed.</param>
    /// <param name="level">The compression level to use when compressing the message body.</param>
    /// <returns>A new message object who's body is compressed and who's options are flagged to indicate this.</returns>
    public NetworkMessage Compress(NetworkMessage msg, int level = 5)
    {
        using (MemoryStream ms = new MemoryStream(msg.Data)) {
            using (MemoryStream outMs = new MemoryStream()) {
                // The true argument lets BZip2 close both streams. ToArray still works on a closed
                // MemoryStream.
                BZip2.Compress(ms, outMs, true, level);
                msg.Data = outMs.ToArray();
            }
        }

        msg.Options |= NetworkMessageOptions.Compressed;
        return msg;
    }

    /// <summary>
    /// Decompress a message body.
    /// </summary>
    /// <param name="msg">The message who's body is to be decompressed.</param>
    /// <returns>A new message object whose body is decompressed and who's options are flagged to reflect this.</returns>
    public NetworkMessage DeCompress(NetworkMessage msg)
    {
        using (MemoryStream ms = new MemoryStream(msg.Data)) {
            using (MemoryStream outMs = new MemoryStream()) {
                BZip2.Decompress(ms, outMs, true);
                msg.Data = outMs.ToArray();
            }
        }

        msg.Options &= ~NetworkMessageOptions.Compressed;
        return msg;
    }

    /// <summary>
    /// Performs pre-start initializations.
    /// </summary>
    public virtual void Start()
    {
        SystemLogger.LogTrace("Message Processor execution started", GetType().Name);
    }

    /// <summary>
    /// Performs pre-stop cleanup.
    /// </summary>
    public virtual void Stop()
    {
        SystemLogger.LogTrace("Message Processor execution stopped", GetType().Name);
    }

}
