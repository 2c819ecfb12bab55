using System.Collections.Generic;

namespace Brimerel.Bootstrapper.CommandLineParsing
{
    // This class contains the internal result of a command line parse operation.  No XML
    // serialization is used, so that it does not need to be an XML serializable class and
    // its members do not need to be public.
    internal sealed class CommandLine {
    private ConfigurationTaskSet m_ConfigurationTasks;

    internal ConfigurationTaskSet ConfigurationTasks
    {
      // The task set is created on first access, so callers always get an instance and never null.
      get { return m_ConfigurationTasks ?? (m_ConfigurationTasks = new ConfigurationTaskSet()); }
    }

    internal List<System.Exception> Errors
    {
      get { return m_Errors; }
    }

    internal bool IgnoreBlockers { get; set; }

    internal bool ListSelectableItemsRequested { get; set; }

    internal ResponseFile ResponseFile { get; set; }

    internal string ResponseFilePath { get; set; }

    internal bool SkipConfiguration { get; set; }

    internal bool SkipInstallationQualification { get; set; }

    /// <summary>
    /// This list is readonly. TryParse clears it rather than replacing it, so the same instance is
    /// kept across parses.
    /// </summary>
    private readonly List<System.Exception> m_Errors = new List<System.Exception>();
    }
}
