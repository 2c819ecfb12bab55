using Brimerel.Bootstrapper.Interfaces;
using Brimerel.Bootstrapper.ViewModels.CustomControls;

namespace Brimerel.Bootstrapper.ViewModels.Pages
{
    /// <summary>
    /// Provides a UI for viewing progress while the installation qualification runs.
    /// </summary>
    public sealed class InstallationQualificationViewModel : PageViewModel
    {
        private ProgressItemViewModel m_ProgressItemViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="InstallationQualificationViewModel" /> class.
        /// </summary>
        /// <param name="commonUiViewModel">The common user interface view model.</param>
        internal InstallationQualificationViewModel(CommonUiViewModel commonUiViewModel)
            : base(Page.InstallationQualification, commonUiViewModel)
        {
            //
            // Nothing else to do here.
            //
        }

        /// <summary>
        /// Gets a value indicating whether this instance can cancel.
        /// </summary>
        public override bool CanCancel
        {
            get
            {
                // Cancel is offered only when both the base page and the qualification model allow
                // it.
                return base.CanCancel && ChromeleonBa.InstallationQualificationModel.CanCancel;
            }
        }

        /// <summary>
        /// Gets the progress item view model.
        /// </summary>
        public ProgressItemViewModel ProgressItemViewModel
        {
            get
            {
                // The item starts with an empty description and stays indeterminate until
                // something updates it.
                return m_ProgressItemViewModel
                    ?? (m_ProgressItemViewModel = new ProgressItemViewModel(this.CommonUiViewModel) { Description = string.Empty, IsIndeterminate = true });
            }
        }

        /// <summary>
        /// Confirms the cancel.
        /// </summary>
        internal override void ConfirmCancel()
        {
            // A confirmed cancel stops the qualification model instead of running the base cancel
            // behaviour.
            ChromeleonBa.InstallationQualificationModel.Cancel();
        }

        /// <summary>
        /// Requests the cancel.
        /// </summary>
        internal override void RequestCancel()
        {
            this.CommonUiViewModel.ShowCancelPrompt();
        }
    }
}
