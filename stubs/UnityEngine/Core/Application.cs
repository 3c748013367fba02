// Part of the engine stand-in (stubs/UnityEngine): Application, the running program (data folder, frame rate, log event, quit).
using System;
using System.IO;

namespace UnityEngine
{
    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        /// <summary>Raised for every Debug.Log* message.</summary>
        public static event LogCallback logMessageReceived;

        static string s_DataPath;

        /// <summary>Frames per second the loop aims at; 0 or less means the loop's default.</summary>
        public static int targetFrameRate { get; set; } = -1;

        public static bool isPlaying
        {
            get { return true; }
        }

        /// <summary>True once Quit was called; the player stops its loop on it.</summary>
        internal static bool s_QuitRequested;

        public static NetworkReachability internetReachability
        {
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static SystemLanguage systemLanguage
        {
            get { return SystemLanguage.English; }
        }

        /// <summary>
        /// The data folder: the UNITY_DATA environment variable if set, else "norvelia-data" under the user's temp folder.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_DataPath == null)
                {
                    string path = Environment.GetEnvironmentVariable("UNITY_DATA");
                    if (string.IsNullOrEmpty(path))
                    {
                        path = Path.Combine(Path.GetTempPath(), "norvelia-data");
                    }
                    Directory.CreateDirectory(path);
                    s_DataPath = path;
                }
                return s_DataPath;
            }
        }

        public static void Quit()
        {
            s_QuitRequested = true;
        }

        /// <summary>Nothing is drawn, so there is nothing to capture; the request is logged.</summary>
        public static void CaptureScreenshot(string filename, int superSize)
        {
            Debug.Log("CaptureScreenshot: nothing is drawn, no file written (" + filename + ")");
        }

        /// <summary>There is no browser to hand the address to; the request is logged.</summary>
        public static void OpenURL(string url)
        {
            Debug.Log("OpenURL: " + url);
        }

        internal static bool HasLogListeners
        {
            get { return logMessageReceived != null; }
        }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            LogCallback handler = logMessageReceived;
            if (handler != null)
            {
                handler(condition, stackTrace, type);
            }
        }
    }
}
