/*
 * Defines a logging service for level-tagged, error and warning messages, any of which can carry
 * an exception, plus section headers that the two separator strings help mark out in the log.
 */
namespace Brimerel.Bootstrapper.Interfaces
{
    using System;
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

    public interface IBurnLogger
    {
        string BoldSectionSeparator { get; }

        string SectionSeparator { get; }

        void Log(LogLevel level, string message);

        void Log(string errorInformation, bool isCriticalError, Exception exception);

        void LogEvent();

        void LogEvent(string argument);

        void LogError(Exception exception);

        void LogError(string errorInformation);

        void LogError(string errorInformation, Exception exception);

        void LogSection(string name);

        void LogWarning(string warningInformation);

        void LogWarning(string warningInformation, Exception exception);
    }
}
