/*
 * Starts the engine executable under mono as a separate process on a temporary copy of the sample
 * bundle, then checks the log text, the engine's state XML and the files that runs leave in the
 * copy. xUnit makes a new instance for each test, so the m_Bundle initializer gives every test its
 * own copy, and Dispose deletes it. Run builds the quoted command line, waits for the process and
 * returns the log. State and InstalledPackages read BurnEngineState.xml from the copy. Tests that
 * run the engine more than once rely on the state left by their earlier runs in the same folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Brimerel.Tests.BurnEngine
{
    /// <summary>
    /// The setup jobs as the README's start command runs them: the Burn engine stand-in started on a
    /// copy of the sample bundle, creating and driving the bootstrapper application. Each copy keeps
    /// its own state file. The firewall check of the bundle's extension always blocks on this
    /// machine, so runs that must install pass /ib.
    /// </summary>
    public sealed class SampleBundleRuns : IDisposable
    {
        /// <summary>
        /// Set up per instance, so no two tests share a folder, a state file or an earlier install.
        /// </summary>
        private readonly string m_Bundle = CopySampleBundle();

        /// <summary>A copy of the sample bundle without its runs' files; the folder's path is short: the application refuses an install folder path past its length limit.</summary>
        internal static string CopySampleBundle()
        {
            // "sb" plus the first 8 hex digits of a GUID, such as sb1a2b3c4d, keeps the temp path
            // short and unique for each copy.
            string bundle = Path.Combine(Path.GetTempPath(), "sb" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(bundle);
            // Leaves out .log files and files whose names end in State.xml, so each copy starts
            // with no recorded installs and no old logs; only the folder's top-level files are
            // copied.
            foreach (string file in Directory.GetFiles(Path.Combine(RepositoryRoot, "examples", "SampleBundle")).Where(item => !item.EndsWith(".log") && !item.EndsWith("State.xml")))
                File.Copy(file, Path.Combine(bundle, Path.GetFileName(file)));
            return bundle;
        }

        public void Dispose()
        {
            // Recursive, so the state, logs and reports that runs wrote into the copy go with it.
            Directory.Delete(m_Bundle, true);
        }

        private static string RepositoryRoot
        {
            get
            {
                string folder = Path.GetDirectoryName(typeof(SampleBundleRuns).Assembly.Location);
                while (!File.Exists(Path.Combine(folder, "Brimerel.sln"))) folder = Path.GetDirectoryName(folder);
                return folder;
            }
        }

        /// <summary>Runs the engine unattended with a log file of its own; returns the log's text.</summary>
        internal static string Run(string bundle, params string[] arguments)
        {
            // A new log name for each call, so a test that runs the engine several times reads
            // only that run's output.
            string log = Path.Combine(bundle, "run" + Guid.NewGuid().ToString("N") + ".log");
            // Every argument, including the executable path and the bundle folder, is wrapped in
            // double quotes so paths with spaces stay single arguments.
            var start = new ProcessStartInfo("mono", string.Join(" ", new[] { Path.Combine(RepositoryRoot, "stubs", "BurnEngine", "bin", "Debug", "BurnEngine.exe"), bundle, "-quiet", "-log", log }.Concat(arguments).Select(item => "\"" + item + "\"")))
            {
                UseShellExecute = false,
                // As the README's start command: the application looks for its data in the current folder first.
                WorkingDirectory = RepositoryRoot,
            };
            // Keeps these variables from reaching the child process, so the test environment
            // cannot redirect where the engine keeps its data; State looks for the file in the
            // bundle copy.
            start.EnvironmentVariables.Remove("BURNENGINE_STATEFOLDER");
            start.EnvironmentVariables.Remove("BURNENGINE_MACHINEFOLDER");
            using (var process = Process.Start(start))
                Assert.True(process.WaitForExit(120000), "the engine did not finish");
            return File.ReadAllText(log);
        }

        private XElement State(string bundle)
        {
            string path = Path.Combine(bundle, "BurnEngineState.xml");
            // With no state file yet, an empty root is returned, so callers see zero Package and
            // Bundle elements instead of an exception.
            return File.Exists(path) ? XDocument.Load(path).Root : new XElement("BurnEngineState");
        }

        private string[] InstalledPackages(string bundle)
        {
            // Sorted by Id, so the assertions can compare against alphabetical arrays whatever
            // order the engine wrote.
            return State(bundle).Elements("Package").Select(item => (string)item.Attribute("Id")).OrderBy(item => item).ToArray();
        }

        [Fact]
        public void InstallRecordsTheDefaultComponentsConfiguresQualifiesAndLogs()
        {
            string log = Run(m_Bundle, "/ib");

            Assert.Equal(new[] { "SampleClient", "SampleCore" }, InstalledPackages(m_Bundle));
            Assert.Single(State(m_Bundle).Elements("Bundle"));
            Assert.Contains("[Configuration] Complete, State: Success", log);
            // The qualification report is written into the bundle copy.
            Assert.Contains("Result=\"NotInstalled\"", File.ReadAllText(Path.Combine(m_Bundle, "InstallationQualificationReport.xml")));
            Assert.Contains("Exit code: 0x0,", log);
        }

        [Fact]
        public void ListComponentsNamesTheSelectableItemsAndInstallsNothing()
        {
            // /lc only lists components; the empty package list shows that nothing was installed.
            string log = Run(m_Bundle, "/lc");

            Assert.Contains("Client (Client)", log);
            Assert.Contains("Tools (Tools)", log);
            Assert.Empty(InstalledPackages(m_Bundle));
        }

        [Fact]
        public void HelpWritesTheOverridablePropertiesAndSwitchesAndInstallsNothing()
        {
            string log = Run(m_Bundle, "/?");

            Assert.Contains("\t\tInstallFolder", log);
            Assert.Contains(" /ib, /ignoreblockers", log);
            Assert.Empty(InstalledPackages(m_Bundle));
        }

        [Fact]
        public void ResponseFilePicksComponentsPropertiesAndConfigurationTask()
        {
            // The response file comes from the copied bundle; the test expects Core and Tools
            // instead of the default Client and Core.
            string log = Run(m_Bundle, "/ib", "/rf:" + Path.Combine(m_Bundle, "Response.xml"));

            Assert.Equal(new[] { "SampleCore", "SampleTools" }, InstalledPackages(m_Bundle));
            Assert.Contains("Custom Suite", log);
            Assert.Equal("Local", (string)XDocument.Load(Path.Combine(m_Bundle, "Configuration.xml")).Root.Element("Task").Attribute("Value"));
        }

        [Fact]
        public void SecondRunRepairsAndUninstallRemovesTheBundle()
        {
            Run(m_Bundle, "/ib");

            // This run finds the first install recorded in the state file, so the engine plans a
            // repair.
            string repair = Run(m_Bundle, "/ib");
            Assert.Contains("Plan action: Repair", repair);
            Assert.Contains("Applied execute package: SampleCore, action: Repair", repair);

            Run(m_Bundle, "-uninstall", "/ib");
            Assert.Empty(InstalledPackages(m_Bundle));
            Assert.Empty(State(m_Bundle).Elements("Bundle"));
        }

        [Fact]
        public void SameVersionOfAnotherBundleBlocksUnlessBlockersAreIgnored()
        {
            Run(m_Bundle, "/ib");
            string data = Path.Combine(m_Bundle, "BootstrapperApplicationData.xml");
            // Changes one identifier in the copied bundle data, so the next run no longer matches
            // the bundle recorded by the first run.
            File.WriteAllText(data, File.ReadAllText(data).Replace("{5B0C1E7A-3D51-4C7F-9F0E-2A6E1C4B7D10}", "{9D4E2B61-7A3C-4E8F-B5D2-1C6A9E0F3B72}"));

            // Without /ib the run stops at the blocker and records no second Bundle.
            string blocked = Run(m_Bundle);
            Assert.Contains("The same version of this product is already installed", blocked);
            Assert.Single(State(m_Bundle).Elements("Bundle"));

            Run(m_Bundle, "/ib");
            // With /ib the blocker is ignored, and a second Bundle entry is added next to the
            // first.
            Assert.Equal(2, State(m_Bundle).Elements("Bundle").Count());
        }
    }
}
