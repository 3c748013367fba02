using System;
using System.Globalization;

namespace TorlaNex.MightAndMayhem.Client.Data
{
    /// <summary>
    /// Conversions and limits shared by the account and the menus. The prices here are the
    /// library's own base values; sales adjust them afterwards through the game metadata.
    /// </summary>
    public static class DataUtils
    {
        /// <summary>
        /// Stands for "never" in time fields, e.g. a CompletionTime of a training that was never
        /// started.
        /// </summary>
        public static readonly DateTime MaxValue = DateTime.MaxValue;

        public const int MaximumCharacterLevel = 100;

        private const int GoldPerGem = 100;
        private const int SecondsPerGem = 60;

        /// <summary>
        /// One gem per started minute; nothing for no time.
        /// </summary>
        public static int ConvertTimeToGems(int seconds)
        {
            if (seconds <= 0)
            {
                return 0;
            }

            return (seconds + SecondsPerGem - 1) / SecondsPerGem;
        }

        /// <summary>
        /// One gem per 100 gold. Rounded up when roundUp is set (the price of buying that gold),
        /// down otherwise.
        /// </summary>
        public static int ConvertGoldToGems(int gold, bool roundUp = true)
        {
            if (gold <= 0)
            {
                return 0;
            }

            return roundUp ? (gold + GoldPerGem - 1) / GoldPerGem : gold / GoldPerGem;
        }

        /// <summary>
        /// Base gold reward of a mission of the given level.
        /// </summary>
        public static int ConvertLevelToGold(int level)
        {
            return Math.Max(0, level) * 10 + 20;
        }

        /// <summary>
        /// Base orb reward of a mission of the given level.
        /// </summary>
        public static int ConvertLevelToOrbs(int level)
        {
            return Math.Max(0, level) * 6 + 15;
        }

        /// <summary>
        /// Most gold an account of the given player level can store.
        /// </summary>
        public static int GetGoldCap(int playerLevel)
        {
            return Math.Max(1, playerLevel) * 1000 + 4000;
        }

        public static int GetCharacterCrateCost(CharacterCrateTypes type)
        {
            switch (type)
            {
                case CharacterCrateTypes.Standard:
                    return 100;
                case CharacterCrateTypes.Premium:
                    return 300;
                case CharacterCrateTypes.Elite:
                    return 1000;
                default:
                    return 0;
            }
        }

        public static int GetItemCrateCost(ItemCrateTypes type)
        {
            switch (type)
            {
                case ItemCrateTypes.Standard:
                    return 100;
                case ItemCrateTypes.Premium:
                    return 300;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// "d.hh:mm:ss", with the days left out when there are none.
        /// </summary>
        public static string TimeSpanToString(TimeSpan span)
        {
            return span.Days != 0 ? span.ToString(@"d\.hh\:mm\:ss", CultureInfo.InvariantCulture) : span.ToString(@"hh\:mm\:ss", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A message time stamp for display: only the time for today's, the month and day for
        /// this year's, the full date for older ones. Shown in local time.
        /// </summary>
        public static string AutoConvertTimeToDate(DateTime timestamp)
        {
            DateTime local = timestamp.ToLocalTime();
            DateTime now = ServerTime.Now.ToLocalTime();
            if (local.Date == now.Date)
            {
                return local.ToString("t", CultureInfo.CurrentCulture);
            }

            if (local.Year == now.Year)
            {
                return local.ToString("MMM d", CultureInfo.CurrentCulture);
            }

            return local.ToString("d", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// How long ago a time was, in whole days: "Today", "1 day ago", "5 days ago".
        /// </summary>
        public static string DaysElapsedString(DateTime since)
        {
            int days = (int)(ServerTime.Now - since).TotalDays;
            if (days <= 0)
            {
                return "Today";
            }

            return days == 1 ? "1 day ago" : days + " days ago";
        }
    }
}
