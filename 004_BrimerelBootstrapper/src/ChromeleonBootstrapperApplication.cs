/*
 * The Burn engine loads this application through the assembly attribute. Run fills the shared
 * ChromeleonBa parts and initializes the Burn model. It then logs help, logs the selectable items,
 * or runs the full window or the unattended flow, holding the bundle's mutex when one is declared.
 * Any exception becomes a fatal install failure, and afterwards the engine is told to quit with
 * the result's final return code.
 */
using System;
using System.Threading;
using System.Windows.Threading;
using Brimerel.Bootstrapper;
using Brimerel.Bootstrapper.CommandLineParsing;
using Brimerel.Bootstrapper.Models;
using Brimerel.Bootstrapper.Utilities;
using Brimerel.Bootstrapper.ViewModels;
using Brimerel.Bootstrapper.ViewModels.Pages;
using Brimerel.Bootstrapper.Views;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

[assembly: BootstrapperApplication(typeof(ChromeleonBootstrapperApplication))]

namespace Brimerel.Bootstrapper
{
    /// <summary>
    /// The application the Burn engine creates. Run() sets up the shared parts, then leads the
    /// setup with the user interface the command line asks for, and ends the engine.
    /// </summary>
    public sealed class ChromeleonBootstrapperApplication : BootstrapperApplication
    {
        /// <summary>
        /// Windows Installer's "another installation is already in progress".
        /// </summary>
        private const int ERROR_INSTALL_ALREADY_RUNNING = 1618;

        /// <summary>
        /// Shorthand for the shared model that Run assigns; null before Run.
        /// </summary>
        private static BurnModel Burn
        {
            get { return ChromeleonBa.Burn; }
        }

        protected override void OnShutdown(ShutdownEventArgs args)
        {
            base.OnShutdown(args);
            // Shutdown is forwarded to the extension proxy after the base handling.
            BootstrapperApplicationExtensionProxy.Instance.OnShutdown(args);
        }

        protected override void Run()
        {
            // These must be set before Burn.Initialize, because the shown models read the engine
            // and each other through ChromeleonBa.
            ChromeleonBa.Bootstrapper = this;
            ChromeleonBa.Logger = new BurnLogger();
            ChromeleonBa.Burn = new BurnModel();
            ChromeleonBa.ConfigurationModel = new ConfigurationModel();
            ChromeleonBa.InstallationQualificationModel = new InstallationQualificationModel();

            try
            {
                Burn.Initialize();
                BootstrapperApplicationExtensionProxy.Instance.OnStartup(new StartupEventArgs());

                if (Command.Action == LaunchAction.Help)
                {
                    ChromeleonBa.Logger.Log(LogLevel.Standard, CommandLineParser.GetHelpMessage());
                }
                else if (Burn.AdditionalCommandLine.ListSelectableItemsRequested)
                {
                    Burn.SelectableItems.Log("[ListComponents] Selectable items");
                }
                else
                {
                    using (var singleton = new Singleton())
                    {
                        // With no mutex in the manifest the check is skipped. If the named mutex
                        // cannot be acquired, the run stops with 1618 and no UI is shown.
                        if (Burn.Manifest.Mutex != null && !singleton.Acquire(Burn.Manifest.Mutex.Name))
                        {
                            ChromeleonBa.Logger.LogError("[Mutex] Another instance of this setup is running: " + Burn.Manifest.Mutex.Name);
                            Burn.SetFatalError(ERROR_INSTALL_ALREADY_RUNNING, null);
                        }
                        else if (Display.Full == Command.Display)
                        {
                            RunFullUi();
                        }
                        else
                        {
                            RunUnattended();
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                ChromeleonBa.Logger.LogError("[Run]", exception);
                // Also reached when Initialize itself throws; the exception message goes into the
                // fatal error.
                Burn.SetFatalError(Constants.ERROR_INSTALL_FAILURE, exception.Message);
            }

            ChromeleonBa.Logger.Log(LogLevel.Standard, "[Run] Result: " + Burn.Result);
            // Reached after help, listing, the mutex failure, both UI flows and the catch, so each
            // of these paths ends the engine with a return code.
            Engine.Quit(Burn.Result.FinalReturnCode);
        }

        /// <summary>
        /// The window runs on its own STA thread until the view model shuts its dispatcher down.
        /// </summary>
        private static void RunFullUi()
        {
            // Run blocks on Join until Dispatcher.Run returns, so Engine.Quit is not called while
            // the window is open.
            var uiThread = new Thread(() =>
            {
                using (var viewModel = new FullUiViewModel())
                {
                    // The window makes itself the view model's view.
                    var window = new BootstrapperWindow(viewModel);
                    // Captures this thread's dispatcher as the view model's UI context.
                    viewModel.Context.InvokeIfRequired(window.Show);
                    viewModel.GoToPage(Page.Preparation);
                    Burn.Detect();
                    Dispatcher.Run();
                }
            });
            // WPF windows need a single-threaded apartment.
            uiThread.SetApartmentState(ApartmentState.STA);
            uiThread.Start();
            uiThread.Join();
        }

        private static void RunUnattended()
        {
            using (var viewModel = new UnattendedViewModel())
            {
                Burn.Detect();
                // Blocks this thread until the view model reports setup complete; the model is
                // disposed before Run quits the engine.
                viewModel.WaitForSetupComplete();
            }
        }
    }
}
