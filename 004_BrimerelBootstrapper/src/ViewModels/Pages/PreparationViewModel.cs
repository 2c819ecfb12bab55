using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

using Brimerel.Bootstrapper.Interfaces;
using Brimerel.Bootstrapper.Utilities;

namespace Brimerel.Bootstrapper.ViewModels.Pages
{
    /// <summary>
    /// Provides a basic message while preparing the bundle.
    /// </summary>
    public sealed class PreparationViewModel : PageViewModel
    {
        private string m_ProgressMessage;

        /// <summary>
        /// Initializes a new instance of the <see cref="PreparationViewModel" /> class.
        /// </summary>
        /// <param name="commonUiViewModel">The common user interface view model.</param>
        internal PreparationViewModel(CommonUiViewModel commonUiViewModel)
            : base(Page.Preparation, commonUiViewModel)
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
                // This page can never be cancelled. CanCancel is false, and both cancel overrides
                // below do nothing.
                return false;
            }
        }

        /// <summary>
        /// Gets the header message.
        /// </summary>
        public string HeaderMessage
        {
            get
            {
                // The resume text is used when resuming after an interrupt or after a restart;
                // otherwise the install text is used. Both are formatted with the bundle name.
                return LocalizationHelper.FormatLocalized(
                    (Burn.IsResumingFromInterrupt || Burn.IsResumingFromRestart) ? Properties.Resources.PreparationResume : Properties.Resources.PreparationInstall,
                    BundleName);
            }
        }

        /// <summary>
        /// Gets or sets the progress message.
        /// </summary>
        /// <value>
        /// The progress message.
        /// </value>
        public string ProgressMessage
        {
            get
            {
                return m_ProgressMessage;
            }

            set
            {
                // The change notification is raised only when the text really changes, compared
                // ordinally.
                if (!string.Equals(m_ProgressMessage, value))
                {
                    m_ProgressMessage = value;
                    OnPropertyChanged("ProgressMessage");
                }
            }
        }

        /// <summary>
        /// Confirms the cancel.
        /// </summary>
        internal override void ConfirmCancel()
        {
            //
            // Do not allow cancel.
            //
        }

        /// <summary>
        /// Requests the cancel.
        /// </summary>
        internal override void RequestCancel()
        {
            //
            // Do not allow cancel.
            //
        }
    }
}
