// Part of the engine stand-in (stubs/UnityEngine): Debug, log lines to stdout/stderr, each also raised through Application.logMessageReceived.
using System;

namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Assert = 1,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Write(LogType.Log, ToText(message), null);
        }

        public static void Log(object message, Object context)
        {
            // The context object is dropped in this stub; Unity keeps it with the log entry so the
            // editor can point at that object.
            Log(message);
        }

        public static void LogFormat(string format, params object[] args)
        {
            Log(string.Format(format, args));
        }

        public static void LogWarning(object message)
        {
            Write(LogType.Warning, ToText(message), null);
        }

        public static void LogWarning(object message, Object context)
        {
            LogWarning(message);
        }

        public static void LogWarningFormat(string format, params object[] args)
        {
            LogWarning(string.Format(format, args));
        }

        public static void LogError(object message)
        {
            Write(LogType.Error, ToText(message), null);
        }

        public static void LogError(object message, Object context)
        {
            LogError(message);
        }

        public static void LogErrorFormat(string format, params object[] args)
        {
            LogError(string.Format(format, args));
        }

        public static void LogException(Exception exception)
        {
            Write(LogType.Exception, exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        }

        public static void LogException(Exception exception, Object context)
        {
            LogException(exception);
        }

        static string ToText(object message)
        {
            return message == null ? "Null" : message.ToString();
        }

        /// <summary>Prints the line; a null stackTrace means the caller's stack, taken only when someone listens for log messages.</summary>
        static void Write(LogType type, string text, string stackTrace)
        {
            if (type == LogType.Log)
            {
                Console.Out.WriteLine(text);
            }
            else
            {
                Console.Error.WriteLine(type + ": " + text);
                if (type == LogType.Exception)
                {
                    Console.Error.WriteLine(stackTrace);
                }
            }
            if (Application.HasLogListeners)
            {
                Application.RaiseLog(text, stackTrace ?? Environment.StackTrace, type);
            }
        }
    }
}
