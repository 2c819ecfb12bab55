/*
 * Parses the bootstrapper's arguments into a CommandLine result and applies engine variable
 * overrides. Switches are found by reflection: each non-public instance method marked with
 * CommandLineSwitchAttribute is one switch. TryParse matches each switch against the argument
 * list, removes the matched argument and invokes the method, which records its effect on the
 * shared m_CommandLine. Remaining arguments are then tried as NAME=value overrides of the
 * manifest's overridable variables, and whatever is still left is reported as unknown. Errors are
 * collected instead of thrown, so a single call reports every problem. GetHelpMessage builds its
 * usage text from the same switch metadata.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

using Brimerel.Bootstrapper.BootstrapperApplicationData;
using Brimerel.Bootstrapper.Utilities;

namespace Brimerel.Bootstrapper.CommandLineParsing
{
  internal sealed class CommandLineParser
  {
    /// <summary>
    /// The query is deferred and repeats the reflection on every enumeration. GetMethods does not
    /// guarantee an order, so the order of switch processing and of help entries is not fixed here.
    /// </summary>
    private static IEnumerable<CommandLineSwitch> CommandLineSwitches
    {
      get
      {
        Type type = typeof(CommandLineParser);

        // Only non-public instance methods are searched, so a switch method made public or static
        // would not be found.
        MethodInfo[] methods = type.GetMethods(BindingFlags.Instance | BindingFlags.NonPublic);

        return
          from method in methods
          where Attribute.GetCustomAttribute(method, typeof(CommandLineSwitchAttribute)) is CommandLineSwitchAttribute
          select new CommandLineSwitch {Attribute = Attribute.GetCustomAttribute(method, typeof(CommandLineSwitchAttribute)) as CommandLineSwitchAttribute, Method = method};
      }
    }

    /// <summary>
    /// Loads the response file and lets it apply itself to the command line. On failure both the
    /// file and the path are cleared, and the error is rethrown as an ArgumentException, which
    /// TryParse unwraps from the reflection wrapper.
    /// </summary>
    private void ExtractResponseFile()
    {
      m_CommandLine.ResponseFile = null;

      // If there was no response file, we are done
      if (string.IsNullOrEmpty(m_CommandLine.ResponseFilePath))
        return;

      try
      {
        m_CommandLine.ResponseFile = ResponseFile.Load(m_CommandLine.ResponseFilePath);
        m_CommandLine.ResponseFile.CheckAndApply(m_CommandLine);
      }
      catch (Exception exception)
      {
        m_CommandLine.ResponseFile = null;
        m_CommandLine.ResponseFilePath = null;

        throw new ArgumentException(Properties.Resources.ErrorLoadingResponseFile.FormatLocalized(exception.GetMessages(Properties.Resources.ErrorMessageSeparator)));
      }
    }

    /// <summary>
    /// Splits at the first separator only, so the value may itself contain the separator.
    /// Everything after it is returned, which is empty when the separator ends the argument.
    /// </summary>
    private static string ExtractSwitchValue(string expression)
    {
      string value = expression;

      // Find the switch value portion from the string leaving the switch name portion out
      int valueIndex = value.IndexOf(CommandLineSwitchAttribute.Separator, StringComparison.Ordinal);

      if (valueIndex < 0)
        throw new ArgumentException(Properties.Resources.MissingValue.FormatLocalized(value));

      // Take the string after the name/value separator to be the value of the switch
      valueIndex++;
      value = value.Substring(valueIndex, value.Length - valueIndex);

      return value;
    }

    /// <summary>
    /// Lists overridable variable names, skipping nulls, blank names and names starting with "__",
    /// sorted ordinally, followed by one entry per switch.
    /// </summary>
    internal static string GetHelpMessage()
    {
      StringBuilder help = new StringBuilder();
      help.AppendLine(Properties.Resources.HelpMessagePart1);

      foreach (string variableName in ChromeleonBa.Burn.Manifest.OverridableVariables
                 .Where(value => value != null)
                 .Select(value => value.Name)
                 .Where(value => !string.IsNullOrWhiteSpace(value) && !value.StartsWith("__", StringComparison.InvariantCulture))
                 .OrderBy(value => value, StringComparer.Ordinal))
        help.AppendFormat("\t\t{0}", variableName).AppendLine();

      help.AppendLine()
        .AppendLine(Properties.Resources.HelpMessagePart2);

      foreach (CommandLineSwitch commandLineSwitch in CommandLineSwitches)
      {
        CommandLineSwitchAttribute commandLineSwitchAtt = commandLineSwitch.Attribute;
        // Flags show their short and long forms; valued switches show each form followed by the
        // separator and a value placeholder.
        string commandLineSwitchHelp = commandLineSwitchAtt.IsFlag ?
            commandLineSwitchAtt.ShortForm + Properties.Resources.StringJoinSeparator + commandLineSwitchAtt.LongForm :
            commandLineSwitchAtt.ShortForm + CommandLineSwitchAttribute.Separator + Properties.Resources.ValuePlaceholder + Properties.Resources.StringJoinSeparator + commandLineSwitchAtt.LongForm + CommandLineSwitchAttribute.Separator + Properties.Resources.ValuePlaceholder;

        help.AppendFormat(" {0}", commandLineSwitchHelp).AppendLine()
          .AppendFormat("\t{0}", commandLineSwitchAtt.Description).AppendLine();
      }

      return help.ToString();
    }

    private static void LogSwitchSet(string switchName)
    {
      ChromeleonBa.Logger.Log(LogLevel.Standard, string.Format("[CommandLine] {0}{1} switch is set", CommandLineSwitchAttribute.Marker, switchName));
    }

    private static readonly string s_OverrideSeparator = "=";

    /// <summary>
    /// Splitting with a count of 2 keeps later "=" in the value: "PATH=a=b" gives name "PATH" and
    /// value "a=b".
    /// </summary>
    private static bool TryExtractOverride(List<string> commandLine, string variableName, out string variableValue)
    {
      variableValue = string.Empty;

      // Collect all the option values that are equivalent to the specified variable name
      var matches = commandLine.Select(candidate =>
      {
        // Null or empty strings cannot be used, and there must be an equivalence mark
        if (string.IsNullOrEmpty(candidate) || !candidate.Contains(s_OverrideSeparator))
          return null;

        // Make sure the variable follows the expected format
        string[] parts = candidate.Split(new string[] {s_OverrideSeparator}, 2, StringSplitOptions.None);
        if (parts.Length != 2)
          return null;

        string name = parts[0];
        string value = parts[1];

        // Ignore case when comparing variable names
        if (!variableName.IsMatch(name))
          return null;

        // Keeps the whole argument so the exact text can be removed from the list afterwards.
        return new {Name = name, Value = value, Candidate = candidate};
      }).Where(elem => elem != null).ToList();

      // Variable was not specified ... 
      if (matches.Count == 0)
        return false;

      // Ambiguous arguments ...
      if (matches.Count > 1)
      {
        StringBuilder ambiguousVariableNames = new StringBuilder();
        ambiguousVariableNames.Append(Properties.Resources.MultipleMatchesForOverride);

        foreach (var match in matches)
        {
          ambiguousVariableNames.Append(0 < ambiguousVariableNames.Length ? ", " : string.Empty)
            .Append(match.Name);
        }

        // The throw happens before any removal, so ambiguous arguments stay in the list and are
        // also reported as unknown at the end of TryParse.
        throw new ArgumentException(ambiguousVariableNames.ToString());
      }

      // Removes every argument matching the chosen one, not just its first occurrence.
      commandLine.RemoveAll(option => option.IsMatch(matches.First().Candidate));
      variableValue = matches.First().Value;
      return true;
    }

    internal bool TryParse(string[] commandLineString, out CommandLine commandLine)
    {
      // A mutable copy: the extraction methods remove consumed arguments, so anything left over is
      // unrecognised.
      List<string> commandLineArguments = commandLineString.ToList();

      // Get our command line instance for convenient access
      commandLine = m_CommandLine;

      // Start with a new set of errors but reuse the command line instance to allow setting
      // the switch attributes. Only set the local command line instance when everything was
      // parsed successfully.
      commandLine.Errors.Clear();

      // Process command line switches
      string switchValue;

      foreach (CommandLineSwitch commandLineSwitch in CommandLineSwitches)
      {
        try
        {
          // Switch methods get an empty argument array when they are flags, and the extracted
          // value otherwise.
          if (TryExtractSwitch(commandLineArguments, commandLineSwitch.Attribute, out switchValue))
          {
            try
            {
              // If the switch is a flag, no need to pass in an argument
              commandLineSwitch.Method.Invoke(this, commandLineSwitch.Attribute.IsFlag ? new object[0] : new object[] {switchValue});
            }
            catch (TargetInvocationException invocationException)
            {
              // Rethrow any exceptions thrown by the target method rather than reflection.
              throw invocationException.InnerException is ArgumentException ? invocationException.InnerException : invocationException;
            }
          }
        }
        catch (Exception exception)
        {
          // Recording per switch lets the remaining switches still be processed after one fails.
          commandLine.Errors.Add(exception);
        }
      }

      // Process variable overrides next
      string variableValue;

      foreach (var overridableVariable in ChromeleonBa.Burn.Manifest.OverridableVariables)
      {
        try
        {
          if (TryExtractOverride(commandLineArguments, overridableVariable.Name, out variableValue))
          {
            ChromeleonBa.Logger.Log(LogLevel.Standard, string.Format("[CommandLine] Setting {0}: {1}", overridableVariable.Name, variableValue));
            // Overrides take effect in the engine immediately, so variables can already be changed
            // even when TryParse returns false.
            ChromeleonBa.Burn.Variables.Override(overridableVariable.Name, variableValue);
          }
        }
        catch (Exception exception)
        {
          commandLine.Errors.Add(exception);
        }
      }

      if (commandLineArguments.Any())
      {
        commandLine.Errors.Add(new ArgumentException((commandLineArguments.Count == 1 ? Properties.Resources.UnknownArgument : Properties.Resources.UnknownArguments).FormatLocalized(string.Join(Properties.Resources.StringJoinSeparator, commandLineArguments))));
      }

      // See if any errors where reported and return accordingly.
      foreach (var exception in commandLine.Errors)
      {
        ChromeleonBa.Logger.LogError("[CommandLine] Parsing error", exception);
      }

      // The out parameter is always the shared instance, even on failure; the return value alone
      // reports success.
      return !commandLine.Errors.Any();
    }

    /// <summary>
    /// Matching uses the attribute's Matches. For valued switches the argument is removed before
    /// its value is extracted, so a missing separator still consumes the argument and is reported
    /// as an error.
    /// </summary>
    private static bool TryExtractSwitch(List<string> commandLine, CommandLineSwitchAttribute switchAttribute, out string switchValue)
    {
      switchValue = string.Empty;

      // Collect all the options that satisfy the specified switch type
      List<string> matches = commandLine.Where(switchAttribute.Matches).ToList();

      // No occurrence ... 
      if (matches.Count == 0)
        return false;

      // Ambiguous switches ...
      if (matches.Count > 1)
      {
        StringBuilder ambiguousSwitchOptions = new StringBuilder();
        ambiguousSwitchOptions.Append(Properties.Resources.MultipleMatchesForSwitch);

        foreach (string match in matches)
        {
          ambiguousSwitchOptions.Append(0 < ambiguousSwitchOptions.Length ? ", " : string.Empty)
            .Append(match);
        }

        throw new ArgumentException(ambiguousSwitchOptions.ToString());
      }

      // Remove the switch option from the actual list and return the switch value if there is one
      commandLine.RemoveAll(option => option.IsMatch(matches.First()));

      if (!switchAttribute.IsFlag)
        switchValue = ExtractSwitchValue(matches.First());

      return true;
    }

    /// <summary>
    /// The task text is parsed into ConfigurationTasks and also stored unchanged in the engine
    /// variable "BaPostInstallationTasks".
    /// </summary>
    [CommandLineSwitch("c", "config", false)]
    private void ConfigurationArguments(string tasks)
    {
      LogSwitchSet("config");

      m_CommandLine.ConfigurationTasks.AddFromString(tasks);
      ChromeleonBa.Burn.Variables.SetString("BaPostInstallationTasks", tasks);
    }

    [CommandLineSwitch("ib", "ignoreblockers", true)]
    private void IgnoreBlockers()
    {
      LogSwitchSet("ignoreblockers");
      m_CommandLine.IgnoreBlockers = true;
    }

    [CommandLineSwitchAttribute("lc", "listcomponents", true)]
    private void ListSelectableItems()
    {
      LogSwitchSet("listcomponents");
      m_CommandLine.ListSelectableItemsRequested = true;
    }

    /// <summary>
    /// A relative path throws before anything is stored. An absolute path is loaded and applied
    /// immediately, while the remaining switches are still being processed.
    /// </summary>
    [CommandLineSwitch("rf", "responsefile", false)]
    private void SetResponseFilePath(string responseFilePath)
    {
      LogSwitchSet("responsefile");

      // Get the actual response file path and make sure we can handle it
      if (!System.IO.Path.IsPathRooted(responseFilePath))
        throw new ArgumentException(Properties.Resources.ResponseFilePathNotAbsolute);

      m_CommandLine.ResponseFilePath = responseFilePath;
      ExtractResponseFile();
    }

    [CommandLineSwitch("sc", "skipconfig", true)]
    private void SkipConfiguration()
    {
      LogSwitchSet("skipconfig");
      m_CommandLine.SkipConfiguration = true;
    }

    [CommandLineSwitch("sq", "skipiq", true)]
    private void SkipInstallationQualification()
    {
      LogSwitchSet("skipiq");
      m_CommandLine.SkipInstallationQualification = true;
    }

    /// <summary>
    /// The one result instance owned by this parser; switch methods write to it, and TryParse
    /// returns it.
    /// </summary>
    private readonly CommandLine m_CommandLine = new CommandLine();

    /// <summary>
    /// Pairs a discovered switch method with its attribute so TryParse can both match the switch
    /// and invoke the method.
    /// </summary>
    private class CommandLineSwitch
    {
      internal MethodInfo Method { get; set; }
      internal CommandLineSwitchAttribute Attribute { get; set; }
    }
  }
}
