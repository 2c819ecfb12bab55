using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Brimerel.Bootstrapper.Interfaces;

namespace Brimerel.Bootstrapper.Models
{
    #region ApplicableItemResult Class

    /// <summary>
    /// Class implementing the result of execution of an item that has constraints about being executed or not, but does not block the
    /// installation or cause an error.
    /// </summary>
    internal sealed class ApplicableItemResult : BurnResult
    {
        #region BurnResult Implementation

        /// <summary>
        /// Gets a boolean value indication whether the installation has any error blocker or not.
        /// </summary>
        /// <value>Always <c>false</c> but it does not applies for an Extension.</value>
        public override bool HasErrorBlockers
        {
            // This type never blocks, so ComputeFinalReturnCode always moves past the blocker
            // check.
            get { return false; }
        }

        /// <summary>
        /// Gets or sets a value indicating whether installation should ignore blocking errors and continue.
        /// </summary>
        /// <value>
        /// <c>true</c> to install regardless of any error blockers; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// This is a property for convenience purpose that applies only to PackageResult and BundleResult, therefore the implementation
        /// for this class is a mock object and does not have any side-effect.
        /// </remarks>
        public override bool IgnoreErrorBlockers
        {
            // This always reads false and assignments are discarded.
            get { return false; }
            set { }
        }

        /// <summary>
        /// Gets or sets the user canceled state property.
        /// </summary>
        /// <value>
        /// <c>true</c> if execution was canceled by the user; otherwise, <c>false</c>.
        /// </value>
        /// <remarks>
        /// This is a property for convenience purpose that applies only to Burn, therefore the implementation for this class is a mock
        /// object and does not have any side-effect.
        /// </remarks>
        public override bool IsCanceledByUser
        {
            // Only the user flag is fixed; IsCanceled can still be true through a cancel return
            // code.
            get { return false; }
            set { }
        }

        /// <summary>
        /// Gets or sets the appliance was marked Restart In The Middle state. It means that the restart has already happened but it is
        /// not finished yet nor complete.
        /// </summary>
        /// <value>
        /// <c>true</c> if restart requested; otherwise, <c>false</c>.
        /// </value>
        public override bool IsRestartInTheMiddle
        {
            // Assignments are discarded, so a RequestRestart call leaves this false.
            get { return false; }
            set { }
        }

        /// <summary>
        /// Gets the appliance was restarted state property.
        /// </summary>
        /// <value>
        /// <c>true</c> if installation already restarted as requested; otherwise, <c>false</c>.
        /// </value>
        public override bool IsRestartRequested
        {
            // Both restart flags stay false. FinalReturnCode can therefore only be Failure,
            // Skipped, SuccessIncomplete or Success, and never a reboot-required code.
            get { return false; }
            set { }
        }

        /// <summary>
        /// Gets or sets a value indicating whether item was skipped or not.
        /// </summary>
        /// <value>
        /// <c>true</c> if item is skipped; otherwise, <c>false</c>.
        /// </value>
        public override bool IsSkipped
        {
            // Never skipped, so the final code depends only on ReturnCode and IsIncomplete.
            // IsVital is the only flag this type actually stores.
            get { return false; }
            set { }
        }

        /// <summary>
        /// Gets or sets a value indicating whether item is vital or not.
        /// </summary>
        /// <value>
        /// <c>true</c> if item is vital; otherwise, <c>false</c>.
        /// </value>
        public override bool IsVital { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicableItemResult"/> class.
        /// </summary>
        public ApplicableItemResult()
        {
        }

        #endregion
    }

    #endregion
}
