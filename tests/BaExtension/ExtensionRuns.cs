using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Brimerel.Tests.BurnEngine;
using Xunit;

namespace Brimerel.Tests.BaExtension
{
    /// <summary>
    /// The extension (005) as the bootstrapper's proxy loads it from the bundle configuration, in
    /// runs of the Burn engine stand-in on a copy of the sample bundle. The host's sequence-queue
    /// status file is written where the extension reads it: [CommonAppDataFolder], the engine's
    /// machine folder in the copy.
    /// </summary>
    public sealed class ExtensionRuns : IDisposable
    {
        /// <summary>
        /// These constants are only the leading text of the blocker messages, so the asserts match
        /// them as substrings after "DisplayText: ".
        /// </summary>
        private const string FirewallBlocker = "We cannot determine the current status of the Windows Firewall";
        private const string QueueBlocker = "There are sequences or sequence queue operations running";

        /// <summary>
        /// The field initializer runs once per test instance, so every test starts from an
        /// unmodified bundle.
        /// </summary>
        private readonly string m_Bundle = SampleBundleRuns.CopySampleBundle();

        public void Dispose()
        {
            Directory.Delete(m_Bundle, true);
        }

        private string Run(params string[] arguments)
        {
            return SampleBundleRuns.Run(m_Bundle, arguments);
        }

        /// <summary>The host's status file in its plainest form, with the given number of running queues.</summary>
        private void WriteStatusFile(int runningQueues)
        {
            // The verbatim part contains a backslash, so on Windows Path.Combine yields two nested
            // folders below ProgramData.
            string folder = Path.Combine(m_Bundle, "Machine", "ProgramData", @"Mivotor\Chromeleon");
            Directory.CreateDirectory(folder);
            // For example, WriteStatusFile(2) saves a root element holding one RunningQueues
            // element whose value attribute is "2".
            new XElement("LocalInstrumentServerStatus", new XElement("RunningQueues", new XAttribute("value", runningQueues)))
                .Save(Path.Combine(folder, "LocalInstrumentServerStatus.xml"));
        }

        private bool Installed()
        {
            string path = Path.Combine(m_Bundle, "BurnEngineState.xml");
            // Installed is true only when the state file exists and its root has at least one
            // Package element; a missing file gives false without any load.
            return File.Exists(path) && XDocument.Load(path).Root.Elements("Package").Any();
        }

        [Fact]
        public void AtStartupTheLoadedExtensionSetsAccountVariablesAndLogsTheWaitTime()
        {
            string log = Run("/ib");

            Assert.Contains("Creating Type: Brimerel.Chromeleon.BaExtension.Extension", log);
            Assert.Contains(@"Variable: BaAccountIdentityBuiltinAdministrators = BUILTIN\Administrators", log);
            Assert.Contains("Variable: BaAccountNameBuiltinAdministrators = Administrators", log);
            // \s+ allows padded columns, and \b keeps a value such as 10 from matching as 1.
            Assert.Matches(new Regex(@"WaitTimeMinutesForSequenceQueuesIdle\s+: 1\b"), log);
        }

        [Fact]
        public void ExtensionTypeThatCannotBeLoadedGivesAFatalBlocker()
        {
            string data = Path.Combine(m_Bundle, "BootstrapperApplicationData.xml");
            // Matching up to the closing quote renames only the type name that ends the attribute
            // value, so the configured type cannot be found.
            File.WriteAllText(data, File.ReadAllText(data).Replace("BaExtension.Extension\"", "BaExtension.Missing\""));

            string log = Run("/ib");

            Assert.Contains("Severity: Fatal, DisplayText: The setup extension could not be loaded", log);
            // With no "[BaExtension]" lines in the log, none of the extension's own code has run.
            Assert.DoesNotContain("[BaExtension]", log);
            Assert.False(Installed());
        }

        [Fact]
        public void FirewallStatusThatCannotBeDeterminedBlocksAndNoStatusFileNoQueueBlocker()
        {
            // This run has no arguments and no status file, so the firewall error blocker is not
            // ignored and the install stops.
            string log = Run();

            Assert.Contains("Severity: Error, DisplayText: " + FirewallBlocker, log);
            Assert.DoesNotContain("System detection has failed", log);
            Assert.Contains("LocalInstrumentServerStatus.xml does not exist", log);
            Assert.DoesNotContain(QueueBlocker, log);
            Assert.False(Installed());
        }

        [Fact]
        public void RunningQueueGivesAnErrorBlockerThatIgnoreBlockersPasses()
        {
            // One running queue, together with /ib, shows that an error blocker is logged and then
            // passed, so the install still happens.
            WriteStatusFile(1);

            string log = Run("/ib");

            Assert.Contains("Severity: Error, DisplayText: " + QueueBlocker, log);
            Assert.Contains("[Blocker] Error blockers are ignored", log);
            Assert.True(Installed());
        }

        [Fact]
        public void RunningQueueUnattendedGivesAWarningThatIsNotIgnorable()
        {
            WriteStatusFile(2);

            // A wait time of zero with two running queues turns the blocker into a warning that
            // cannot be resolved, and nothing gets installed.
            string log = Run("WaitTimeMinutesForSequenceQueuesIdle=0");

            Assert.Contains("Severity: Warning, IsUserResolvable: False, DisplayText: " + QueueBlocker, log);
            Assert.False(Installed());
        }

        [Fact]
        public void IdleQueueGivesNoBlocker()
        {
            // Zero running queues must log the idle message and raise no queue blocker.
            WriteStatusFile(0);

            string log = Run("/ib");

            Assert.Contains("[SequenceQueues] No active queues detected", log);
            Assert.DoesNotContain(QueueBlocker, log);
        }
    }
}
