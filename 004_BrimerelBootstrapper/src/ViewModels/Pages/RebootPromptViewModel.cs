using System.Windows.Input;

using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

using Brimerel.Bootstrapper.WpfHelper.Mvvm;

namespace Brimerel.Bootstrapper.ViewModels.Pages
{
    /// <summary>
    /// Provides a UI prompt to Restart along with other options.
    /// </summary>
    public sealed class RebootPromptViewModel : PageViewModel
    {
        private DelegateCommand m_RestartNowCommand;

        /// <summary>
        /// Initializes a new instance of the <see cref="RebootPromptViewModel" /> class.
        /// </summary>
        /// <param name="commonUiViewModel">The common user interface view model.</param>
        internal RebootPromptViewModel(CommonUiViewModel commonUiViewModel)
            : base(Page.RebootPrompt, commonUiViewModel)
        {
            // Coming to the restart prompt marks the taskbar progress as full (1.0).
            this.CommonUiViewModel.TaskbarItemViewModel.ProgressValue = 1.0;
        }

        /// <summary>
        /// Gets a value indicating whether this instance can cancel.
        /// </summary>
        public override bool CanCancel
        {
            get
            {
                // The restart prompt cannot be cancelled, and RequestCancel below is left empty to
                // match.
                return false;
            }
        }

        /// <summary>
        /// Gets the restart now command.
        /// </summary>
        /// <value>
        /// The restart now command.
        /// </value>
        public ICommand RestartNowCommand
        {
            get
            {
                // The restart is carried out by the shared UI view model, not by this page.
                return m_RestartNowCommand ?? (m_RestartNowCommand = new DelegateCommand(() => this.CommonUiViewModel.ConfirmRestartNow()));
            }
        }

        /// <summary>
        /// Confirms the cancel.
        /// </summary>
        internal override void ConfirmCancel()
        {
            base.ConfirmCancel();
        }

        /// <summary>
        /// Requests the cancel.
        /// </summary>
        internal override void RequestCancel()
        {
            //
            // Empty on purpose.
            //
        }
    }
}
