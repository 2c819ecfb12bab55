using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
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
        private const string FirewallBlocker = "We cannot determine the current status of the Windows Firewall";
        private const string QueueBlocker = "There are sequences or sequence queue operations running";

        private readonly string m_Bundle = Path.Combine(Path.GetTempPath(), "be" + Guid.NewGuid().ToString("N").Substring(0, 8));

        public ExtensionRuns()
        {
            Directory.CreateDirectory(m_Bundle);
            foreach (string file in Directory.GetFiles(Path.Combine(RepositoryRoot, "examples", "SampleBundle")).Where(item => !item.EndsWith(".log") && !item.EndsWith("State.xml")))
                File.Copy(file, Path.Combine(m_Bundle, Path.GetFileName(file)));
        }

        public void Dispose()
        {
            Directory.Delete(m_Bundle, true);
        }

        private static string RepositoryRoot
        {
            get
            {
                string folder = Path.GetDirectoryName(typeof(ExtensionRuns).Assembly.Location);
                while (!File.Exists(Path.Combine(folder, "Brimerel.sln"))) folder = Path.GetDirectoryName(folder);
                return folder;
            }
        }

        /// <summary>Runs the engine unattended with a log file of its own; returns the log's text.</summary>
        private string Run(params string[] arguments)
        {
            string log = Path.Combine(m_Bundle, "run" + Guid.NewGuid().ToString("N") + ".log");
            string engine = Path.Combine(RepositoryRoot, "stubs", "BurnEngine", "bin", "Debug", "BurnEngine.exe");
            var start = new ProcessStartInfo("mono", string.Join(" ", new[] { engine, m_Bundle, "-quiet", "-log", log }.Concat(arguments).Select(item => "\"" + item + "\"")))
            {
                UseShellExecute = false,
                WorkingDirectory = RepositoryRoot,
            };
            start.EnvironmentVariables.Remove("BURNENGINE_STATEFOLDER");
            start.EnvironmentVariables.Remove("BURNENGINE_MACHINEFOLDER");
            using (var process = Process.Start(start))
                Assert.True(process.WaitForExit(120000), "the engine did not finish");
            return File.ReadAllText(log);
        }

        /// <summary>The host's status file in its plainest form, with the given number of running queues.</summary>
        private void WriteStatusFile(int runningQueues)
        {
            string folder = Path.Combine(m_Bundle, "Machine", "ProgramData", @"Mivotor\Chromeleon");
            Directory.CreateDirectory(folder);
            new XElement("LocalInstrumentServerStatus", new XElement("RunningQueues", new XAttribute("value", runningQueues)))
                .Save(Path.Combine(folder, "LocalInstrumentServerStatus.xml"));
        }

        private bool Installed()
        {
            string path = Path.Combine(m_Bundle, "BurnEngineState.xml");
            return File.Exists(path) && XDocument.Load(path).Root.Elements("Package").Any();
        }

        [Fact]
        public void AtStartupTheLoadedExtensionSetsAccountVariablesAndLogsTheWaitTime()
        {
            string log = Run("/ib");

            Assert.Contains("Creating Type: Brimerel.Chromeleon.BaExtension.Extension", log);
            Assert.Contains(@"Variable: BaAccountIdentityBuiltinAdministrators = BUILTIN\Administrators", log);
            Assert.Contains("Variable: BaAccountNameBuiltinAdministrators = Administrators", log);
            Assert.Matches(new Regex(@"WaitTimeMinutesForSequenceQueuesIdle\s+: 1\b"), log);
        }

        [Fact]
        public void ExtensionTypeThatCannotBeLoadedGivesAFatalBlocker()
        {
            string data = Path.Combine(m_Bundle, "BootstrapperApplicationData.xml");
            File.WriteAllText(data, File.ReadAllText(data).Replace("BaExtension.Extension\"", "BaExtension.Missing\""));

            string log = Run("/ib");

            Assert.Contains("Severity: Fatal, DisplayText: The setup extension could not be loaded", log);
            Assert.DoesNotContain("[BaExtension]", log);
            Assert.False(Installed());
        }

        [Fact]
        public void FirewallStatusThatCannotBeDeterminedBlocksAndNoStatusFileNoQueueBlocker()
        {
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

            string log = Run("WaitTimeMinutesForSequenceQueuesIdle=0");

            Assert.Contains("Severity: Warning, IsUserResolvable: False, DisplayText: " + QueueBlocker, log);
            Assert.False(Installed());
        }

        [Fact]
        public void IdleQueueGivesNoBlocker()
        {
            WriteStatusFile(0);

            string log = Run("/ib");

            Assert.Contains("[SequenceQueues] No active queues detected", log);
            Assert.DoesNotContain(QueueBlocker, log);
        }
    }
}
