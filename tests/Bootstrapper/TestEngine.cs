using System;
using System.IO;
using System.Reflection;
using Brimerel.Bootstrapper;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Brimerel.Tests.Bootstrapper
{
    /// <summary>
    /// Test helper: the Burn engine stand-in on the test bundle data (BootstrapperApplicationData.xml
    /// beside the tests), so the bootstrapper's models run without the engine's thread. Start()
    /// fills the application's shared parts as Run() does.
    /// </summary>
    internal static class TestEngine
    {
        internal static global::BurnEngine.Engine Start()
        {
            string folder = Path.GetDirectoryName(typeof(TestEngine).Assembly.Location);
            var engine = new global::BurnEngine.Engine(global::BurnEngine.Bundle.Load(folder), new global::BurnEngine.State(Path.Combine(folder, "BurnEngineState.xml")), Path.Combine(folder, "Bootstrapper.log"));
            var application = new ChromeleonBootstrapperApplication();
            var flags = BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public;
            typeof(BootstrapperApplication).GetProperty("Engine", flags).SetValue(application, Activator.CreateInstance(typeof(Engine), flags, null, new object[] { engine }, null));
            object command = new Command();
            typeof(Command).GetField("action", flags).SetValue(command, LaunchAction.Install);
            typeof(Command).GetField("display", flags).SetValue(command, Display.None);
            typeof(BootstrapperApplication).GetProperty("Command", flags).SetValue(application, command);

            ChromeleonBa.Bootstrapper = application;
            ChromeleonBa.Logger = new Brimerel.Bootstrapper.Models.BurnLogger();
            ChromeleonBa.Burn = new Brimerel.Bootstrapper.Models.BurnModel();
            ChromeleonBa.Burn.Initialize();
            return engine;
        }
    }
}
