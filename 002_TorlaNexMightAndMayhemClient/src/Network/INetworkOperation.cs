using System;

namespace TorlaNex.Network.Models
{
    /// <summary>
    /// An op envelope seen without its op enum: generic network code reads and sets the op as a
    /// boxed Enum.
    /// </summary>
    public interface INetworkOperation
    {
        Enum op { get; set; }

        long sequence { get; set; }

        byte[] data { get; set; }

        Guid destination { get; set; }
    }

    /// <summary>
    /// An op envelope whose op is of the enum type T.
    /// </summary>
    public interface INetworkOperation<T>
    {
        T op { get; set; }

        long sequence { get; set; }

        byte[] data { get; set; }

        Guid destination { get; set; }
    }
}
