namespace Brimerel.Bootstrapper.ViewModels.CustomControls
{
    using Interfaces;
    using Pages;
    using WpfHelper.Mvvm;

    /// <summary>
    /// One section of the finished page's report: the result of one step of the setup.
    /// </summary>
    public abstract class ReportSectionViewModel : ViewModel
    {
        internal ReportSectionViewModel(FinishedViewModel finishedViewModel)
        {
            this.FinishedViewModel = finishedViewModel;
        }

        public abstract IBurnResult Result { get; }

        /// <summary>
        /// The file that the section's step wrote, opened through the page's OpenLinkCommand; null
        /// when there is none.
        /// </summary>
        public virtual System.Uri Link
        {
            get { return null; }
        }

        protected FinishedViewModel FinishedViewModel { get; private set; }
    }
}
