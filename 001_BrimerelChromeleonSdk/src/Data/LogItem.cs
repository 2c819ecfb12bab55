using Brimerel.Chromeleon.Sdk.Interfaces.Data;

namespace Brimerel.Chromeleon.Sdk.Data
{
  /// <summary>
  /// One message of a sequence creation, with its level.
  /// </summary>
  internal class LogItem : ILogItem
  {
    public LogItem(LogLevel level, string message)
    {
      Level = level;
      Message = message;
    }

    public LogLevel Level { get; private set; }

    public string Message { get; private set; }
  }
}
