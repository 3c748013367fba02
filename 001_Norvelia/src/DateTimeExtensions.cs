using System;

public static class DateTimeExtensions
{
    /// <summary>
    /// A server (UTC) time in the device's local time: the clock time for today, otherwise the
    /// date.
    /// </summary>
    public static string AutoConvertTimeToDate(this DateTime time)
    {
        DateTime local = time.ToLocalTime();

        if (local.Date == DateTime.Now.Date)
        {
            return local.ToShortTimeString();
        }

        return local.ToShortDateString();
    }
}
