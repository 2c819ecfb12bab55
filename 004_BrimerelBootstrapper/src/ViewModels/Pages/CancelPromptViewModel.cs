namespace Brimerel.Bootstrapper.ViewModels.Pages
{
    /// <summary>
    /// Implements the ViewModel for the page that prompts the cancel option.
    /// </summary>
    public sealed class CancelPromptViewModel : PageViewModel
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="CancelPromptViewModel"/> class.
        /// </summary>
        /// <param name="commonUiViewModel">
        /// The ViewModel with the common logic for the user interface.
        /// </param>
        internal CancelPromptViewModel(CommonUiViewModel commonUiViewModel) : base(Page.CancelPrompt, commonUiViewModel)
        {
        }

        #endregion Constructors

        #region Internal Methods

        /// <summary>
        /// Don't allow cancel when the models are running.
        /// </summary>
        internal override void RequestCancel()
        {
        }

        #endregion Internal Methods
    }
}
