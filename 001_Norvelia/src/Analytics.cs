/*
 * Static wrapper around UniversalAnalytics that initializes lazily on the first logging call,
 * picking a tracking id from the selected server option. It then forwards screens, events,
 * transactions, items, exceptions and timings. Every forwarding method returns quietly while
 * initialization has not succeeded.
 */
using TorlaNex.MightAndMayhem.Client.Data;
using UnityEngine;

public class Analytics 
{
    public static bool AnalyticsEnabled = true;
    public static bool SessionActive;
    static bool _Initializd = false;
    
    public static bool Init()
    {
        if (!_Initializd)
        {
            var trackingId = string.Empty;
            // Any option not listed here leaves trackingId empty, and Local, PC and Test share one
            // id.
            switch(ManagerInit.SelectedServerOption.ToString())
            {
                case "Local":
                case "PC":
                case "Test":
                    trackingId = "UA-00000000-3";
                    break;
                case "QA":
                    trackingId = "UA-00000000-4";
                    break;
                case "Steam":
                    trackingId = "UA-00000000-2";
                    break;
                case "Production":
                    trackingId = "UA-00000000-1";
                    break;
            }

            UniversalAnalytics.Initialize(trackingId, "Might And Mayhem", ManagerInit.GameVersion.ToString(), AuthManager.accountGuid.ToString(), true);

            // Only a successful initialization is remembered; if UniversalAnalytics reports
            // failure, the next logging call tries again.
            _Initializd = UniversalAnalytics.initialized;
        }
        return _Initializd;
    }

    public static void StartSession()
    {
        if (!Init()) return;
        // Unregistered players get no userId, while registered ones are identified by their
        // display name.
        if (AuthManager.IsRegistered) UniversalAnalytics.userId = AuthManager.displayName;
        UniversalAnalytics.StartSessionOnNextHit();
        UniversalAnalytics.LogEvent("Application", "Launch");
        SessionActive = true;
    }

    public static void Unload()
    {
        if (!SessionActive) return;
        // The flag is cleared before logging so a second Unload does nothing until StartSession
        // runs again.
        SessionActive = false;
        UniversalAnalytics.EndSessionOnNextHit();
        UniversalAnalytics.LogEvent("Application", "Exit");
    }

    ///<summary>
    ///  Logs a screen name.
    ///</summary>
    ///<param name="title">screen name</param>
    public static void LogScreen(string title)
    {
        if (!Init()) return;
        UniversalAnalytics.LogScreenView(title);
    }


    public static void LogEvent(string eventCategory, string eventAction, string eventLabel = "", long value = 0)
    {
        if (!Init()) return;
        UniversalAnalytics.LogEvent(eventCategory, eventAction, eventLabel, value);
    }

    public static void LogTransaction(string transactionId, string source, string name, string sku, string category, double price,
        string currencyCode = "")
    {
        if (!Init()) return;
        UniversalAnalytics.LogTransaction(transactionId, source, name, sku, category, price, currencyCode);
    }

    public static void LogItem(string transactionId, string source, string name, string sku, string category, double price, long quantity = 1, string currencyCode = "")
    {
        if (!Init()) return;
        UniversalAnalytics.LogItem(transactionId, source, name, sku, category, price, quantity, currencyCode);
    }

    public static void LogException(string exceptionDescription, bool isFatal)
    {
        if (!Init()) return;
        UniversalAnalytics.LogException(exceptionDescription, isFatal);
    }

    public static void LogTiming(string timingCategory, string timingName, string timingLabel)
    {
        // Takes the seconds from account creation to the current server time, truncated by the
        // cast (90.7 becomes 90); this is computed even when Init then fails.
        double seconds = (ServerTime.Now - Account.account.AccountCreationTimestamp).TotalSeconds;

        if (!Init()) return;
        UniversalAnalytics.LogTiming(timingCategory, timingName, timingLabel, (long)seconds);
    }
    /// <summary>
    /// Overload for callers that supply their own interval.
    /// </summary>
    public static void LogTiming(string timingCategory, string timingName, string timingLabel, long timingInterval)
    {
        if (!Init()) return;
        UniversalAnalytics.LogTiming(timingCategory, timingName, timingLabel, timingInterval);
    }
}
