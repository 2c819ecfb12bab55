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

        protected FinishedViewModel FinishedViewModel { get; private set; }
    }
}
