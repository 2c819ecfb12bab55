/*
 * Report section for installation qualification. Result, the report link and both counts are read
 * from the shared InstallationQualificationModel on every access, so no values are cached here.
 */
namespace Brimerel.Bootstrapper.ViewModels.CustomControls
{
    using Interfaces;
    using Pages;

    /// <summary>
    /// The result of the installation qualification, with the errors and warnings it counted.
    /// </summary>
    public sealed class InstallationQualificationReportSectionViewModel : ReportSectionViewModel
    {
        internal InstallationQualificationReportSectionViewModel(FinishedViewModel finishedViewModel) : base(finishedViewModel)
        {
        }

        /// <summary>
        /// Static, so the counts can be read without a section instance; each read returns the
        /// model's value at that time.
        /// </summary>
        internal static int NumberOfErrors
        {
            get { return ChromeleonBa.InstallationQualificationModel.NumberOfErrors; }
        }

        internal static int NumberOfWarnings
        {
            get { return ChromeleonBa.InstallationQualificationModel.NumberOfWarnings; }
        }

        public override IBurnResult Result
        {
            get { return ChromeleonBa.InstallationQualificationModel.Result; }
        }

        public override System.Uri Link
        {
            get { return ChromeleonBa.InstallationQualificationModel.ReportUrl; }
        }
    }
}
