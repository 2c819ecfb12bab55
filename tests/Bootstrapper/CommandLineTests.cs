/*
 * Checks how command-line parsing turns switches, name=value pairs and a response file into parsed
 * options and engine variables. Parsing writes into the engine that the field initializer starts
 * for each test instance, so the variables read back hold only that test's arguments. Refused
 * input shows up as entries in Errors, not as exceptions.
 */
using System.IO;
using System.Linq;
using Brimerel.Bootstrapper.CommandLineParsing;
using Xunit;

namespace Brimerel.Tests.Bootstrapper
{
    [Collection("Burn")]
    public class CommandLineTests
    {
        /// <summary>
        /// The field initializer runs in the constructor, so every test gets a newly started engine
        /// and reads its variables here.
        /// </summary>
        private readonly global::BurnEngine.Variables m_Variables = TestEngine.Start().Variables;

        private static CommandLine Parse(params string[] args)
        {
            CommandLine commandLine;
            // The TryParse result is discarded, and the tests judge the outcome by the Errors list
            // instead.
            new CommandLineParser().TryParse(args, out commandLine);
            return commandLine;
        }

        [Fact]
        public void ConfigSwitchSetsTasksAndTheirVariable()
        {
            var commandLine = Parse("/c:Wake-Up=yes,Calibrate=no");

            Assert.Empty(commandLine.Errors);
            // The /c value is split at commas into separate tasks, but BaPostInstallationTasks
            // receives the raw string unchanged.
            Assert.Equal(new[] { "Wake-Up=yes", "Calibrate=no" }, commandLine.ConfigurationTasks.Select(task => task.ToString()));
            Assert.Equal("Wake-Up=yes,Calibrate=no", m_Variables.Get("BaPostInstallationTasks"));
        }

        [Fact]
        public void FlagSwitchesSetTheirOptions()
        {
            var commandLine = Parse("/ib", "/lc", "/sc", "/sq");

            Assert.Empty(commandLine.Errors);
            Assert.True(commandLine.IgnoreBlockers);
            Assert.True(commandLine.ListSelectableItemsRequested);
            Assert.True(commandLine.SkipConfiguration);
            Assert.True(commandLine.SkipInstallationQualification);
        }

        [Fact]
        public void OverridableVariableIsSetAndOtherNamesAreRefused()
        {
            var commandLine = Parse(@"InstallFolder=C:\Apps", "WixBundleName=Other");

            Assert.Equal(@"C:\Apps", m_Variables.Get("InstallFolder"));
            // Only overridable names reach the variables. WixBundleName stays unset and produces
            // one error that quotes the whole argument, while the valid pair in the same call
            // still applies.
            Assert.Null(m_Variables.Get("WixBundleName"));
            Assert.Contains("WixBundleName=Other", Assert.Single(commandLine.Errors).Message);
        }

        [Fact]
        public void SwitchGivenTwiceIsAnError()
        {
            var commandLine = Parse("/sc", "/sc");

            // A repeated switch is not applied at all. SkipConfiguration stays false, and the
            // first error names both occurrences.
            Assert.False(commandLine.SkipConfiguration);
            Assert.StartsWith("A switch is given more than once, /sc, /sc", commandLine.Errors.First().Message);
        }

        [Fact]
        public void RelativeResponseFilePathIsRefused()
        {
            var commandLine = Parse("/rf:answers.xml");

            // A relative response-file path yields exactly one error and no ResponseFile.
            Assert.Null(commandLine.ResponseFile);
            Assert.Single(commandLine.Errors);
        }

        [Fact]
        public void ResponseFileSetsPropertiesTasksAndComponents()
        {
            // A random name in the temp folder gives the rooted path that /rf requires.
            var path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            File.WriteAllText(path,
                "<ResponseFile>" +
                "<Components><Component Name=\"tools\" RequestState=\"Absent\" /><Component Name=\"unknown\" RequestState=\"Present\" /></Components>" +
                "<ConfigurationTasks><Task Name=\"Wake-Up\" Value=\"yes\" /></ConfigurationTasks>" +
                "<Properties><Property Name=\"InstallFolder\" Value=\"D:\\Data\" /><Property Name=\"WixBundleName\" Value=\"x\" /></Properties>" +
                "</ResponseFile>");
            try
            {
                var commandLine = Parse("/rf:" + path);

                // Refusals inside the response file go to ResponseFile.Errors, so the command
                // line's own Errors stays empty. The unknown component is still listed among
                // Components.
                Assert.Empty(commandLine.Errors);
                Assert.Equal(new[] { "tools", "unknown" }, commandLine.ResponseFile.Components.Select(component => component.Name));
                Assert.Equal("D:\\Data", m_Variables.Get("InstallFolder"));
                Assert.Equal("Wake-Up=yes", m_Variables.Get("BaPostInstallationTasks"));
                // The property that may not be overridden and the unknown component are refused.
                Assert.Equal(2, commandLine.ResponseFile.Errors.Count);
                Assert.Null(m_Variables.Get("WixBundleName"));
            }
            finally
            {
                // The finally block removes the temp file even when an assertion fails.
                File.Delete(path);
            }
        }
    }
}
