using System.Windows.Input;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

using Brimerel.Bootstrapper.BootstrapperApplicationData;
using Brimerel.Bootstrapper.Interfaces;
using Brimerel.Bootstrapper.WpfHelper.Mvvm;

namespace Brimerel.Bootstrapper.ViewModels.Pages
{
    /// <summary>
    /// Provides a UI for interactively adding or removing features.
    /// </summary>
    public class MaintenanceViewModel : PageViewModel
    {
        private DelegateCommand m_ModifyCommand;
        private DelegateCommand m_RepairCommand;
        private DelegateCommand m_UninstallCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="MaintenanceViewModel" /> class.
        /// </summary>
        /// <param name="commonUiViewModel">The common user interface view model.</param>
        internal MaintenanceViewModel(CommonUiViewModel commonUiViewModel)
            : base(Page.Maintenance, commonUiViewModel)
        {
            //
            // Nothing else to do here.
            //
        }

        /// <summary>
        /// Gets a value indicating whether this instance is customizable.
        /// </summary>
        public bool IsCustomizable
        {
            get
            {
                // Modify is offered only when there are no blocking errors and at least one
                // visible customizable item. Repair needs only the first of these.
                return !Burn.Blockers.HasErrors && Burn.HasVisibleCustomizableItems;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is repairable.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is repairable; otherwise, <c>false</c>.
        /// </value>
        public bool IsRepairable
        {
            get
            {
                return !Burn.Blockers.HasErrors;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is resume unexpected.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is resume unexpected; otherwise, <c>false</c>.
        /// </value>
        public bool IsResumeUnexpected
        {
            get
            {
                return Burn.IsResumeUnexpected;
            }
        }

        /// <summary>
        /// Gets the modify command.
        /// </summary>
        /// <value>
        /// The modify command.
        /// </value>
        public ICommand ModifyCommand
        {
            get
            {
                // Each command is created once and cached, so every binding gets the same
                // instance.
                return m_ModifyCommand ?? (m_ModifyCommand = new DelegateCommand(() => this.Modify()));
            }
        }

        /// <summary>
        /// Gets the repair command.
        /// </summary>
        /// <value>
        /// The repair command.
        /// </value>
        public ICommand RepairCommand
        {
            get
            {
                return m_RepairCommand ?? (m_RepairCommand = new DelegateCommand(() => this.Repair()));
            }
        }

        /// <summary>
        /// Gets the uninstall command.
        /// </summary>
        /// <value>
        /// The uninstall command.
        /// </value>
        public ICommand UninstallCommand
        {
            get
            {
                return m_UninstallCommand ?? (m_UninstallCommand = new DelegateCommand(() => this.Uninstall()));
            }
        }

        /// <summary>
        /// Modifies this instance.
        /// </summary>
        private void Modify()
        {
            // Log the choice, then hand the selection to the Customize page; nothing is planned
            // here.
            Logger.Log(LogLevel.Standard, "[MaintenancePage] User selected: Modify");
            this.CommonUiViewModel.GoToPage(Page.Customize);
        }

        /// <summary>
        /// Repairs this instance.
        /// </summary>
        private void Repair()
        {
            Logger.Log(LogLevel.Standard, "[MaintenancePage] User selected: Repair");
            // The plan action must be set before Plan() so the plan is built for a repair and not
            // for whatever action was set before.
            Burn.State.PlanAction = LaunchAction.Repair;

            // The install is requested before planning starts, and IsBusy is set only after both
            // calls return.
            this.CommonUiViewModel.RequestInstall();
            Burn.Plan();

            IsBusy = true;
        }

        /// <summary>
        /// Requests the cancel.
        /// </summary>
        internal override void RequestCancel()
        {
            // Cancel on this page only shows the shared prompt; the page adds nothing of its own.
            this.CommonUiViewModel.ShowCancelPrompt();
        }

        /// <summary>
        /// Uninstalls this instance.
        /// </summary>
        private void Uninstall()
        {
            Logger.Log(LogLevel.Standard, "[MaintenancePage] User selected: Uninstall");
            // Same order as Repair: set the action, request the install, plan, then mark the page
            // busy.
            Burn.State.PlanAction = LaunchAction.Uninstall;

            this.CommonUiViewModel.RequestInstall();
            Burn.Plan();

            IsBusy = true;
        }
    }
}
