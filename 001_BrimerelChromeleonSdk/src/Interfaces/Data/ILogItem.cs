namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// One message of a log.
    /// </summary>
    public interface ILogItem
    {
        LogLevel Level { get; }
        string Message { get; }
    }

    /// <summary>
    /// The level of a log message.
    /// </summary>
    public enum LogLevel
    {
        Info,
        Warning,
        Error
    }
}
