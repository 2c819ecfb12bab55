using System.Collections.ObjectModel;

using Brimerel.Bootstrapper.Interfaces;
using Brimerel.Bootstrapper.ViewModels.CustomControls;

namespace Brimerel.Bootstrapper.ViewModels.Pages
{
    /// <summary>
    /// Provides a UI for viewing progress while packages install.
    /// </summary>
    public sealed class ProgressViewModel : PageViewModel
    {
        private ObservableCollection<ProgressItemViewModel> m_ProgressItemCollection;
        private ObservableCollection<ReportSectionErrorMessage> m_ErrorMessages;
        private PackageProgressItemViewModel m_CurrentApplicableItemProgressViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgressViewModel" /> class.
        /// </summary>
        /// <param name="commonUiViewModel">The common user interface view model.</param>
        internal ProgressViewModel(CommonUiViewModel commonUiViewModel)
            : base(Page.Progress, commonUiViewModel)
        {
            //
            // Nothing else to do here.
            //
        }

        /// <summary>
        /// Gets the progress item view model.
        /// </summary>
        public PackageProgressItemViewModel CurrentApplicableItemProgressViewModel
        {
            get
            {
                // This item is created on first use and starts indeterminate. It is the same
                // instance that sits first in ProgressItemCollection.
                return m_CurrentApplicableItemProgressViewModel
                    ?? (m_CurrentApplicableItemProgressViewModel = new PackageProgressItemViewModel(this.CommonUiViewModel) { IsIndeterminate = true });
            }
        }

        /// <summary>
        /// Gets the progress item collection.
        /// </summary>
        public ObservableCollection<ProgressItemViewModel> ProgressItemCollection
        {
            get
            {
                // The collection starts with two items, in this order: the current package item,
                // then the shared taskbar item.
                return m_ProgressItemCollection ?? (m_ProgressItemCollection = new ObservableCollection<ProgressItemViewModel>()
                {
                    CurrentApplicableItemProgressViewModel,
                    this.CommonUiViewModel.TaskbarItemViewModel
                });
            }
        }

        /// <summary>
        /// Gets the error message collection.
        /// </summary>
        public ObservableCollection<ReportSectionErrorMessage> ErrorMessageItemCollection
        {
            get
            {
                return m_ErrorMessages ?? (m_ErrorMessages = new ObservableCollection<ReportSectionErrorMessage>());
            }
        }

        /// <summary>
        /// Confirms the cancel.
        /// </summary>
        internal override void ConfirmCancel()
        {
            // A confirmed cancel is ignored while the Apply phase is running, so the page does not
            // leave mid-apply. In any other phase the base behaviour runs.
            if (Burn.Phase != BurnPhase.Apply)
            {
                base.ConfirmCancel();
            }
        }

        /// <summary>
        /// Requests the cancel.
        /// </summary>
        internal override void RequestCancel()
        {
            // Requesting a cancel only shows the shared prompt. Whether it takes effect is decided
            // in ConfirmCancel.
            this.CommonUiViewModel.ShowCancelPrompt();
        }
    }
}
