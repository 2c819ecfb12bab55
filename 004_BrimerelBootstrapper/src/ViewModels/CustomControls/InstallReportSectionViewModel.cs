/*
 * Report section for package installation. Result is read from Burn.Result on every get, and Link
 * keeps the base default of null, so no file is linked.
 */
namespace Brimerel.Bootstrapper.ViewModels.CustomControls
{
    using Interfaces;
    using Pages;

    /// <summary>
    /// The result of installing the packages.
    /// </summary>
    public sealed class InstallReportSectionViewModel : ReportSectionViewModel
    {
        internal InstallReportSectionViewModel(FinishedViewModel finishedViewModel) : base(finishedViewModel)
        {
        }

        public override IBurnResult Result
        {
            get { return ChromeleonBa.Burn.Result; }
        }
    }
}
