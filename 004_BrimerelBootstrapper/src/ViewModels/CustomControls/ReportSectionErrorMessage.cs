namespace Brimerel.Bootstrapper.ViewModels.CustomControls
{
    /// <summary>
    /// One failure shown on the progress page; a vital one is an error, any other a warning.
    /// </summary>
    public sealed class ReportSectionErrorMessage
    {
        public string Component { get; set; }

        public bool IsVital { get; set; }
    }
}
