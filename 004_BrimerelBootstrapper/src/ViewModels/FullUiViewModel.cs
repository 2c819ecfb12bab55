using System.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Brimerel.Bootstrapper.Models;
using Brimerel.Bootstrapper.ViewModels.Pages;

namespace Brimerel.Bootstrapper.ViewModels
{
    /// <summary>
    /// Leads the full user interface through its pages as the engine moves from detect to plan,
    /// apply, configuration and installation qualification.
    /// </summary>
    public sealed class FullUiViewModel : CommonUiViewModel
    {
        private Page StartPage
        {
            get { return Burn.IsBundlePresent ? Page.Maintenance : Page.Welcome; }
        }

        protected override void OnDetectComplete(DetectCompleteEventArgs eventArgs)
        {
            base.OnDetectComplete(eventArgs);

            if (!Burn.Result.IsSuccess)
            {
                GoToPage(Page.Finished);
            }
            else if (Burn.Blockers.HasBlockers)
            {
                Context.InvokeIfRequired(BlockedViewModel.Update);
                GoToPage(Page.Blocked);
            }
            else if (IsInstallRequested)
            {
                // Resumed after a restart: the install goes on without asking again.
                Burn.Plan();
            }
            else
            {
                GoToPage(StartPage);
            }
        }

        protected override void OnPlanComplete(PlanCompleteEventArgs eventArgs)
        {
            base.OnPlanComplete(eventArgs);

            if (!Burn.Result.IsSuccess)
            {
                GoToPage(Page.Finished);
            }
            else if (IsReplanningRequired)
            {
                ResetReplanningRequest();
                Burn.Plan();
            }
            else if (IsInstallRequested)
            {
                GoToPage(Page.Progress);
                Burn.Apply(WindowHandle);
            }
            else
            {
                GoToPage(StartPage);
            }
        }

        protected override void OnApplyComplete(ApplyCompleteEventArgs eventArgs)
        {
            base.OnApplyComplete(eventArgs);

            // A failed elevation goes back through cancel handling instead.
            if (Burn.HasElevationFailed)
            {
                return;
            }

            if (Burn.Result.IsRestartRequested && !Burn.IsRestartSuppressed)
            {
                PromptRestart();
                return;
            }

            ChromeleonBa.ConfigurationModel.Initialize();
            Context.InvokeIfRequired(() => ConfigurationViewModel.HostedControl = ChromeleonBa.ConfigurationModel.UiElement);
            GoToPage(Page.Configuration);
            ChromeleonBa.ConfigurationModel.Run();
        }

        protected override void OnConfigurationComplete(PostInstallStepCompleteEventArgs eventArgs)
        {
            base.OnConfigurationComplete(eventArgs);

            ChromeleonBa.InstallationQualificationModel.Initialize();
            GoToPage(Page.InstallationQualification);
            ChromeleonBa.InstallationQualificationModel.Run();
        }

        protected override void OnInstallationQualificationComplete(InstallationQualificationCompleteEventArgs eventArgs)
        {
            base.OnInstallationQualificationComplete(eventArgs);

            if (Burn.Result.IsRestartRequested && !Burn.IsRestartSuppressed)
            {
                PromptRestart();
            }
            else
            {
                GoToPage(Page.Finished);
            }
        }

        /// <summary>
        /// Shows the restart prompt and, once the user has confirmed the restart, ends the user
        /// interface, so that the engine is ended and OnShutdown hands it the restart. The wait
        /// runs off the calling thread, which may be the engine's or the user interface's.
        /// </summary>
        private void PromptRestart()
        {
            GoToPage(Page.RebootPrompt);
            ThreadPool.QueueUserWorkItem(state =>
            {
                WaitForRestartNowConfirmation();
                Shutdown();
            });
        }
    }
}
