/*
 * Formats messages from the bootstrapper application and writes them to the Burn engine log. Each
 * message is prefixed with "[BA]", the current thread's name when it has one, and the managed
 * thread id. The error, warning, event and section helpers all pass through Log(LogLevel, string).
 * The main methods catch and discard their own exceptions, so a logging failure does not interrupt
 * setup.
 */
namespace Brimerel.Bootstrapper.Models
{
  using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
  using System;
  using System.Diagnostics;
  using System.Globalization;
  using System.Text;
  using System.Threading;
  using Brimerel.Bootstrapper.Interfaces;
  using Brimerel.Bootstrapper.Utilities;

  internal class BurnLogger : IBurnLogger
  {
    public string BoldSectionSeparator
    {
      get { return s_BoldSectionSeparator; }
    }
    public string SectionSeparator
    {
      get { return s_SectionSeparator; }
    }
    public void Log(LogLevel level, string message)
    {
      try
      {
        string threadName = Thread.CurrentThread.Name;
        // An unnamed thread uses the format without {0}, so thread id 7 and message "Done" give
        // "[BA] [7]: Done"; a thread named "UI" gives "[BA] UI [7]: Done".
        string headerFormat = string.IsNullOrEmpty(threadName) ? "[BA] [{1}]: {2}" : "[BA] {0} [{1}]: {2}";
        string messageToLog = string.Format(CultureInfo.InvariantCulture, headerFormat, Thread.CurrentThread.Name, Thread.CurrentThread.ManagedThreadId, message);

        ChromeleonBa.Bootstrapper.Engine.Log(level, messageToLog);
      }
      catch
      {
      }
    }
    /// <summary>
    /// ERROR and WARNING entries are both written at LogLevel.Error. A blank errorInformation skips
    /// the text line, and a null exception ends the method after it.
    /// </summary>
    public void Log(string errorInformation, bool isCriticalError, Exception exception)
    {
      try
      {
        string errorMessageLabel = isCriticalError ? "ERROR" : "WARNING";

        if (!string.IsNullOrWhiteSpace(errorInformation))
        {
          Log(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "[{0}] {1}", errorMessageLabel, errorInformation));
        }

        if (exception == null)
        {
          return;
        }

        // The exception entry starts on a new line, followed by the text from GetMessages and then
        // the stack trace.
        Log(LogLevel.Error, string.Format(CultureInfo.InvariantCulture, "[{0}] Exception: {1}", errorMessageLabel, new StringBuilder().AppendLine().AppendLine(exception.GetMessages()).Append(exception.StackTrace)));
      }
      catch
      {
      }
    }
    public void LogEvent()
    {
      try
      {
        Log(LogLevel.Standard, SectionSeparator);
        // Frame 1 is the caller of LogEvent, so the logged line is the name of the method that
        // reported the event.
        Log(LogLevel.Standard, new StackTrace().GetFrame(1).GetMethod().Name);
        Log(LogLevel.Standard, SectionSeparator);
      }
      catch
      {
      }
    }
    public void LogError(Exception exception)
    {
      Log(string.Empty, isCriticalError: true, exception: exception);
    }
    public void LogError(string errorInformation)
    {
      Log(errorInformation, isCriticalError: true, exception: null);
    }
    public void LogError(string errorInformation, Exception exception)
    {
      Log(errorInformation, isCriticalError: true, exception: exception);
    }
    public void LogEvent(string argument)
    {
      try
      {
        Log(LogLevel.Standard, SectionSeparator);
        Log(LogLevel.Standard, string.Format(CultureInfo.InvariantCulture, "{0} {1}", new StackTrace().GetFrame(1).GetMethod().Name, argument));
        Log(LogLevel.Standard, SectionSeparator);
      }
      catch
      {
      }
    }
    public void LogSection(string name)
    {
      // For "Plan", "==== Plan" is 9 characters, so it gets a space and 54 '=' for a 64-character
      // line; a prefixed name of 63 characters or more is logged unpadded.
      const int HeaderLineLength = MaxLineLength - 2;

      // Insert a header separator and pad a section header for a more pleasing log display
      name = string.Format(CultureInfo.InvariantCulture, "{0} {1}", new string('=', 4), name);
      Log(LogLevel.Standard, name.Length >= HeaderLineLength ? name : string.Format(CultureInfo.InvariantCulture, "{0} {1}", name, new string('=', HeaderLineLength - name.Length)));
    }
    public void LogWarning(string warningInformation)
    {
      Log(warningInformation, isCriticalError: false, exception: null);
    }
    public void LogWarning(string warningInformation, Exception exception)
    {
      Log(warningInformation, isCriticalError: false, exception: exception);
    }
    /// <summary>
    /// Both separators are 65 characters long, one of '=' and one of '-'.
    /// </summary>
    private static readonly string s_BoldSectionSeparator = new string('=', MaxLineLength);
    private static readonly string s_SectionSeparator = new string('-', MaxLineLength);
    private const int MaxLineLength = 65;
  }
}
