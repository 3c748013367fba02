namespace TorlaNex.Network.Models
{
    /// <summary>
    /// Queue of messages waiting to be sent to the server.
    /// </summary>
    public interface INetworkMessageQueue
    {
        int Count { get; }

        void Enqueue(NetworkMessage item);

        NetworkMessage Dequeue();

        bool TryEnqueue(NetworkMessage item);

        bool TryDequeue(out NetworkMessage item);

        void Reset();
    }
}
