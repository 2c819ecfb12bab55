/*
 * Maps the Chromeleon procedure creation log level onto the SDK log level, so creation messages
 * can be reported as SDK log items.
 */
using Dionex.Chromeleon.VisualComponents.Procedures;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;

namespace Brimerel.Chromeleon.Sdk.Data
{
    internal static class LogExtensions
    {
        public static LogLevel GetSdkLogLevel(this CreationLogLevel level)
        {
            switch (level)
            {
                case CreationLogLevel.Info:
                    return LogLevel.Info;
                case CreationLogLevel.Warning:
                    return LogLevel.Warning;
                case CreationLogLevel.Error:
                    return LogLevel.Error;
            }

            // Any level other than Info, Warning or Error ends here instead of falling back to a
            // default.
            throw new System.ArgumentOutOfRangeException("level");
        }
    }
}
