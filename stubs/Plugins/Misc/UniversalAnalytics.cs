// Replacement for the UniversalAnalytics (Google Analytics) plug-in (stubs/Plugins): sends nothing; it
// initialises when given a tracking id and otherwise ignores every call.
public static class UniversalAnalytics
{
    public static bool initialized { get; private set; }

    public static string userId { get; set; }

    public static void Initialize(string trackingID, string appName, string appVersion, string clientID, bool useStringEscaping)
    {
        // Only the tracking id is looked at. The app name, version, client id and escaping flag
        // are dropped here, unlike the plug-in, which sends them with its hits.
        initialized = !string.IsNullOrEmpty(trackingID);
    }

    public static void StartSessionOnNextHit()
    {
    }

    public static void EndSessionOnNextHit()
    {
    }

    public static void LogScreenView(string screenName)
    {
    }

    public static void LogEvent(string eventCategory, string eventAction)
    {
    }

    public static void LogEvent(string eventCategory, string eventAction, string eventLabel, long eventValue)
    {
    }

    public static void LogTransaction(string transactionId, string affiliation, string name, string sku, string category, double price, string currencyCode)
    {
    }

    public static void LogItem(string transactionId, string affiliation, string name, string sku, string category, double price, long quantity, string currencyCode)
    {
    }

    public static void LogException(string exceptionDescription, bool isFatal)
    {
    }

    public static void LogTiming(string timingCategory, string timingName, string timingLabel, long timingInterval)
    {
    }
}
