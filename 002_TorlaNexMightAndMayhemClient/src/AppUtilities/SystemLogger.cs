using System;

namespace TorlaNex.AppUtilities
{
    /// <summary>
    /// Library-wide log. It writes nothing itself: each level is handed to the handlers attached to
    /// its event, and with none attached the call does nothing. The category, when given, is put
    /// in front of the message as "[category] ".
    /// </summary>
    public static class SystemLogger
    {
        public static event iAction_String OnLogDebug;

        public static event iAction_String OnLogInformation;

        public static event iAction_String OnLogWarning;

        public static event iAction_String OnLogError;

        public static event iAction_Exception OnLogException;

        /// <summary>
        /// Trace output goes to the debug handlers.
        /// </summary>
        public static void LogTrace(string message, object category)
        {
            Raise(OnLogDebug, message, category);
        }

        public static void LogDebug(string message, object category)
        {
            Raise(OnLogDebug, message, category);
        }

        public static void Log(string message, object category)
        {
            Raise(OnLogInformation, message, category);
        }

        public static void LogWarning(string message, object category)
        {
            Raise(OnLogWarning, message, category);
        }

        public static void LogError(string message, object category)
        {
            Raise(OnLogError, message, category);
        }

        public static void LogException(Exception ex)
        {
            iAction_Exception handler = OnLogException;
            if (handler != null)
            {
                handler(ex);
            }
        }

        /// <summary>
        /// The exception goes to the exception handlers; a non-empty category is also written as
        /// an error line.
        /// </summary>
        public static void LogException(Exception ex, object category)
        {
            LogException(ex);
            string text = category == null ? string.Empty : category.ToString();
            if (text.Length > 0)
            {
                Raise(OnLogError, ex.Message, text);
            }
        }

        private static void Raise(iAction_String handler, string message, object category)
        {
            if (handler == null)
            {
                return;
            }

            string text = category == null ? string.Empty : category.ToString();
            handler(text.Length > 0 ? "[" + text + "] " + message : message);
        }
    }
}
