using System;

namespace TorlaNex.AppUtilities
{
    public delegate void iAction_String(string message);

    public delegate void iAction_Exception(Exception ex);

    public delegate void iAction_Object(object obj);

    /// <summary>
    /// Raised with a received chunk: size bytes of buffer starting at offset.
    /// </summary>
    public delegate void iAction_DataReceived(byte[] buffer, int offset, int size);
}
