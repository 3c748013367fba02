// Replacement for the Adjust SDK (stubs/Plugins, compiled with the game because AdjustEnvironment lives in
// 001_Norvelia/src): nothing is tracked or sent; starting it only prints a line to the log delegate, if any.
using System;

namespace com.adjust.sdk
{
    public enum AdjustLogLevel
    {
        Suppress
    }

    public class AdjustConfig
    {
        internal readonly AdjustEnvironment environment;
        internal AdjustLogLevel? logLevel;
        internal Action<string> logDelegate;

        public AdjustConfig(string appToken, AdjustEnvironment environment, bool allowSuppressLogLevel)
        {
            this.environment = environment;
        }

        public void setLogLevel(AdjustLogLevel logLevel)
        {
            this.logLevel = logLevel;
        }

        public void setLogDelegate(Action<string> logDelegate)
        {
            this.logDelegate = logDelegate;
        }
    }

    public static class Adjust
    {
        public static void start(AdjustConfig adjustConfig)
        {
            if (adjustConfig.logDelegate != null && adjustConfig.logLevel != AdjustLogLevel.Suppress)
            {
                adjustConfig.logDelegate(string.Format("[Adjust stand-in] started in {0}; nothing is tracked.", adjustConfig.environment));
            }
        }
    }
}
