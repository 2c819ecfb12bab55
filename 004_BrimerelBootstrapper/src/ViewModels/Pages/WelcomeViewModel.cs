/*
 * Drives the welcome page. Install and Customize can run only after the licence terms are
 * accepted, and neither runs while the engine's blockers report errors. Both commands are created
 * on first read and then reused. Their CanExecute is checked again on each WPF requery, so
 * accepting the terms enables the buttons. Install records the install plan action, marks the
 * install as requested on the shared view model, starts planning and marks the page busy. Cancel
 * shows the shared cancel prompt.
 */
using System.Windows.Input;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

using Brimerel.Bootstrapper.WpfHelper.Mvvm;

namespace Brimerel.Bootstrapper.ViewModels.Pages
{
    /// <summary>
    /// First page of a new installation: the licence terms, then Install or Customize.
    /// </summary>
    public sealed class WelcomeViewModel : PageViewModel
    {
        private DelegateCommand m_CustomizeCommand;
        private DelegateCommand m_InstallCommand;
        private bool m_IsEulaAccepted;

        internal WelcomeViewModel(CommonUiViewModel commonUiViewModel)
            : base(Page.Welcome, commonUiViewModel)
        {
        }

        public ICommand CustomizeCommand
        {
            get
            {
                return m_CustomizeCommand ?? (m_CustomizeCommand = new DelegateCommand(() => this.CommonUiViewModel.GoToPage(Page.Customize), () => this.IsEulaAccepted && !Burn.Blockers.HasErrors));
            }
        }

        public ICommand InstallCommand
        {
            get
            {
                return m_InstallCommand ?? (m_InstallCommand = new DelegateCommand(this.Install, () => this.IsEulaAccepted && !Burn.Blockers.HasErrors));
            }
        }

        /// <summary>
        /// The licence terms that the bundle configuration names, opened through StartProcessCommand.
        /// </summary>
        public string LicenseTermsFile
        {
            get { return Burn.BundleConfiguration.LicenseTermsFile; }
        }

        public bool IsEulaAccepted
        {
            get { return m_IsEulaAccepted; }
            set
            {
                if (m_IsEulaAccepted != value)
                {
                    m_IsEulaAccepted = value;
                    this.OnPropertyChanged("IsEulaAccepted");
                }
            }
        }

        internal override void RequestCancel()
        {
            this.CommonUiViewModel.ShowCancelPrompt();
        }

        private void Install()
        {
            Logger.Log(LogLevel.Standard, "[WelcomePage] User selected: Install");
            // PlanAction and the install request are set before Plan starts, so OnPlanComplete
            // sees IsInstallRequested and moves on to the progress page and apply.
            Burn.State.PlanAction = LaunchAction.Install;

            this.CommonUiViewModel.RequestInstall();
            Burn.Plan();

            IsBusy = true;
        }
    }
}
