using System;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    /// <summary>
    /// The server's clock as the client sees it: the local UTC time corrected by the offsets the
    /// account data reported.
    /// </summary>
    public static class ServerTime
    {
        private static long offsetTicks;

        public static DateTime Now
        {
            get { return DateTime.UtcNow.AddTicks(-offsetTicks); }
        }

        /// <summary>
        /// Takes how far Now ran ahead of a server time stamp, in ticks, and corrects Now by it.
        /// The correction adds to those given before, since the caller measures against the
        /// already corrected Now; 0 leaves the clock as it is.
        /// </summary>
        public static void SetServerTimeOffset(long ticksAhead)
        {
            offsetTicks += ticksAhead;
        }
    }
}
