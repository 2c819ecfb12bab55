/*
 * Report section for the configuration step. Result and Link are read from the shared
 * ConfigurationModel on every get, so the section shows whatever result and log file that model
 * holds at that moment.
 */
namespace Brimerel.Bootstrapper.ViewModels.CustomControls
{
    using Interfaces;
    using Pages;

    /// <summary>
    /// The result of the configuration step.
    /// </summary>
    public sealed class ConfigurationReportSectionViewModel : ReportSectionViewModel
    {
        internal ConfigurationReportSectionViewModel(FinishedViewModel finishedViewModel) : base(finishedViewModel)
        {
        }

        public override IBurnResult Result
        {
            get { return ChromeleonBa.ConfigurationModel.Result; }
        }

        public override System.Uri Link
        {
            get { return ChromeleonBa.ConfigurationModel.LogFileUri; }
        }
    }
}
