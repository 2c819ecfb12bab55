// Stand-in for the Burn engine's program: started on a bundle folder with a Burn command line,
// it sets the bundle's variables, creates the bootstrapper application through BootstrapperCore's
// factory, starts it and serves its requests until it quits.
//   BurnEngine.exe <bundle folder> [-quiet|-passive] [-uninstall|-repair|-modify|-layout] [-norestart|-forcerestart]
//                  [-log <file>] [application switches and Name=Value ...]
// Settings (BurnEngine.exe.config, or the environment variable BURNENGINE_<NAME>): StateFolder (the state file's folder, default: the bundle
// folder), LogFolder (default: the state folder), MachineFolder (the machine's known folders,
// default: Machine in the state folder).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace BurnEngine
{
    internal static class Program
    {
        private static int Main(string[] args)
        {
            if (args.Length == 0 || !Directory.Exists(args[0]))
            {
                Console.Error.WriteLine("Usage: BurnEngine.exe <bundle folder> [-quiet|-passive] [-uninstall|-repair|-modify] [-norestart] [-log <file>] [application switches]");
                return 87;
            }
            string bundleFolder = Path.GetFullPath(args[0]);
            if (AppDomain.CurrentDomain.IsDefaultAppDomain())
            {
                // BootstrapperCore's factory reads <wix.bootstrapper><host assemblyName=…/> from the
                // running program's configuration: as in Burn's host, the engine and the application
                // run in a domain whose configuration is the bundle's BootstrapperCore.config.
                var setup = new AppDomainSetup
                {
                    ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                    ConfigurationFile = Path.Combine(bundleFolder, "BootstrapperCore.config"),
                };
                return AppDomain.CreateDomain("Bundle", null, setup).ExecuteAssembly(Assembly.GetExecutingAssembly().Location, args);
            }
            var bundle = Bundle.Load(bundleFolder);

            var action = LaunchAction.Install;
            var display = Display.Full;
            var restart = Restart.Prompt;
            string logPath = null, layoutDirectory = null;
            var passThrough = new List<string>();
            for (int i = 1; i < args.Length; i++)
            {
                string arg = args[i];
                string name = arg.Length > 1 && (arg[0] == '-' || arg[0] == '/') ? arg.Substring(1).ToLowerInvariant() : null;
                switch (name)
                {
                    case "q": case "quiet": case "s": case "silent": display = Display.None; break;
                    case "passive": display = Display.Passive; break;
                    case "full": display = Display.Full; break;
                    case "uninstall": action = LaunchAction.Uninstall; break;
                    case "repair": action = LaunchAction.Repair; break;
                    case "modify": action = LaunchAction.Modify; break;
                    case "layout":
                        action = LaunchAction.Layout;
                        if (i + 1 < args.Length && !args[i + 1].StartsWith("-")) layoutDirectory = args[++i];
                        break;
                    case "help": case "?": case "h": action = LaunchAction.Help; break;
                    case "norestart": restart = Restart.Never; break;
                    case "forcerestart": restart = Restart.Always; break;
                    case "promptrestart": restart = Restart.Prompt; break;
                    case "l": case "log":
                        if (i + 1 < args.Length) logPath = Path.GetFullPath(args[++i]);
                        break;
                    default: passThrough.Add(arg); break;
                }
            }
            if (display != Display.Full && restart == Restart.Prompt) restart = Restart.Automatic;

            string stateFolder = Setting("StateFolder", bundleFolder);
            string machineFolder = Setting("MachineFolder", Path.Combine(stateFolder, "Machine"));
            if (logPath == null)
                logPath = Path.Combine(Setting("LogFolder", stateFolder), string.Concat((bundle.DisplayName ?? "Bundle").Where(char.IsLetterOrDigit)) + "_" + DateTime.Now.ToString("yyyyMMddHHmmssfff", CultureInfo.InvariantCulture) + ".log");
            Directory.CreateDirectory(Path.GetDirectoryName(logPath));

            var state = new State(Path.Combine(stateFolder, "BurnEngineState.xml"));
            // The configuration and qualification plug-in stand-ins run in this process and find the machine's state here.
            Environment.SetEnvironmentVariable("BURN_ENGINE_STATE_FILE", state.Path);
            var engine = new Engine(bundle, state, logPath);
            engine.WriteLog("i001", $"Burn engine stand-in, bundle: {bundle.DisplayName} {bundle.Version} ({bundle.Id}), folder: {bundleFolder}");
            engine.WriteLog("i009", "Command line: " + string.Join(" ", args.Skip(1)));
            SetVariables(engine.Variables, bundle, state, bundleFolder, machineFolder, logPath);

            AppDomain.CurrentDomain.AssemblyResolve += (sender, eventArgs) =>
            {
                string path = Path.Combine(bundleFolder, new AssemblyName(eventArgs.Name).Name + ".dll");
                return File.Exists(path) ? Assembly.LoadFrom(path) : null;
            };

            object boxed = new Command();
            SetField(boxed, "action", action);
            SetField(boxed, "display", display);
            SetField(boxed, "restart", restart);
            SetField(boxed, "wzCommandLine", string.Join(" ", passThrough.Select(Quote)));
            SetField(boxed, "nCmdShow", 1);
            SetField(boxed, "resume", ResumeType.None);
            SetField(boxed, "relation", RelationType.None);
            SetField(boxed, "wzLayoutDirectory", layoutDirectory);
            var command = (Command)boxed;

            engine.WriteLog("i002", $"Creating the bootstrapper application, action: {action}, display: {display}, restart: {restart}");
            engine.Application = new BootstrapperApplicationFactory().Create(engine, ref command);
            engine.Application.OnStartup();
            int exitCode = engine.RunLoop();
            var shutdown = Result.None;
            try { shutdown = engine.Application.OnShutdown(); }
            catch (Exception exception) { engine.WriteLog("e000", "OnShutdown failed in the bootstrapper application: " + exception); }
            foreach (var variable in engine.Variables.All.OrderBy(item => item.Key, StringComparer.Ordinal))
                engine.WriteLog("i410", $"Variable: {variable.Key} = {Variables.ToText(variable.Value)}");
            // Burn itself can restart the machine when the application's OnShutdown returns
            // Restart; this stub only writes the request into the log.
            engine.WriteLog("i007", $"Exit code: 0x{exitCode:x}, restart: {(shutdown == Result.Restart ? "requested (not done by the stand-in)" : "none")}");
            Environment.Exit(exitCode);
            return exitCode;
        }

        /// <summary>
        /// Read from the engine's own .config file directly: the domain's configuration is the
        /// bundle's BootstrapperCore.config.
        /// </summary>
        private static string Setting(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable("BURNENGINE_" + name.ToUpperInvariant()) ?? s_Settings.Value.Elements("add").Where(item => (string)item.Attribute("key") == name).Select(item => (string)item.Attribute("value")).FirstOrDefault();
            return Path.GetFullPath(string.IsNullOrWhiteSpace(value) ? fallback : value);
        }

        private static readonly Lazy<XElement> s_Settings = new Lazy<XElement>(() =>
        {
            string path = Assembly.GetExecutingAssembly().Location + ".config";
            return (File.Exists(path) ? XDocument.Load(path).Root.Element("appSettings") : null) ?? new XElement("appSettings");
        });

        private static void SetField(object boxed, string name, object value)
        {
            typeof(Command).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(boxed, value);
        }

        private static string Quote(string arg)
        {
            return arg.Length > 0 && arg.IndexOfAny(new[] { ' ', '\t', '"' }) < 0 ? arg : "\"" + arg.Replace("\"", "\\\"") + "\"";
        }

        private static void SetVariables(Variables variables, Bundle bundle, State state, string bundleFolder, string machineFolder, string logPath)
        {
            string Folder(string path) { Directory.CreateDirectory(path); return path.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar; }
            var os = Environment.OSVersion.Version;
            variables.Set("WixBundleName", bundle.DisplayName);
            variables.Set("WixBundleVersion", bundle.Version);
            variables.Set("WixBundleTag", bundle.Tag);
            variables.Set("WixBundleProviderKey", bundle.Id);
            // Burn sets WixBundleElevated from whether the engine is actually elevated; this stub
            // always sets it to 1.
            variables.Set("WixBundleElevated", 1L);
            variables.Set("WixBundleInstalled", state.IsRegistered(bundle.Id) ? 1L : 0L);
            variables.Set("WixBundleLog", logPath);
            if (!string.IsNullOrEmpty(bundle.LogPathVariable)) variables.Set(bundle.LogPathVariable, logPath);
            // Burn sets WixBundleOriginalSource to the full path of the original bundle
            // executable; this stub gives the bundle folder instead.
            variables.Set("WixBundleOriginalSource", bundleFolder);
            variables.Set("WixBundleOriginalSourceFolder", Folder(bundleFolder));
            // Burn sets WixBundleSourceProcessPath to the path of the bundle executable; this stub
            // points it at the bundle folder's BootstrapperApplicationData.xml.
            variables.Set("WixBundleSourceProcessPath", Path.Combine(bundleFolder, "BootstrapperApplicationData.xml"));
            variables.Set("WixBundleSourceProcessFolder", Folder(bundleFolder));
            // VersionNT and VersionNT64 tell a Windows NT version: on any other system they stay unset.
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                variables.Set("VersionNT", new Version(os.Major, os.Minor, 0, 0));
                // This stub sets VersionNT64 on every Windows NT system, while Burn leaves it
                // unset on 32-bit Windows.
                variables.Set("VersionNT64", new Version(os.Major, os.Minor, 0, 0));
            }
            // Burn reads Privileged and RebootPending from the real process and machine; this stub
            // fixes them at 1 and 0.
            variables.Set("Privileged", 1L);
            variables.Set("RebootPending", 0L);
            variables.Set("ComputerName", Environment.MachineName);
            variables.Set("LogonUser", Environment.UserName);
            variables.Set("TempFolder", Folder(Path.GetTempPath()));
            // Burn fills these known-folder variables from the system's actual folders; this stub
            // redirects every one of them into the machine folder, so both program-files variables
            // share one path.
            variables.Set("CommonAppDataFolder", Folder(Path.Combine(machineFolder, "ProgramData")));
            variables.Set("ProgramFilesFolder", Folder(Path.Combine(machineFolder, "Program Files")));
            variables.Set("ProgramFiles64Folder", Folder(Path.Combine(machineFolder, "Program Files")));
            variables.Set("WindowsFolder", Folder(Path.Combine(machineFolder, "Windows")));
            variables.Set("LocalAppDataFolder", Folder(Path.Combine(machineFolder, "Users", Environment.UserName, "AppData", "Local")));
            variables.Set("AppDataFolder", Folder(Path.Combine(machineFolder, "Users", Environment.UserName, "AppData", "Roaming")));
            foreach (var variable in bundle.Variables)
                variables.Set(variable.Id, Variables.Parse(variable.Value ?? string.Empty, variable.Type));
            // An installed bundle gets back the values it persisted.
            foreach (var persisted in state.PersistedVariables(bundle.Id))
                variables.Set(persisted.Key, persisted.Value);
        }
    }
}
