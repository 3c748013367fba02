using System;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    /// <summary>
    /// A length of time an alliance boost can be bought for, with the gem cost of that length.
    /// A bare TimeSpan converts to one with no cost.
    /// </summary>
    public struct DurationSpecifier
    {
        public DurationSpecifier(TimeSpan length, int cost)
        {
            Length = length;
            Cost = cost;
        }

        public TimeSpan Length { get; private set; }

        public int Cost { get; private set; }

        public static implicit operator DurationSpecifier(TimeSpan length)
        {
            return new DurationSpecifier(length, 0);
        }

        /// <summary>
        /// Gives the cost and this duration; false when the duration has no length, so there is
        /// nothing to buy.
        /// </summary>
        public bool TryGetCost(out int cost, out DurationSpecifier duration)
        {
            cost = Cost;
            duration = this;
            return Length > TimeSpan.Zero;
        }
    }
}
