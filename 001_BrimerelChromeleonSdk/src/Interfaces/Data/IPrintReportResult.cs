namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    using System.Collections.Generic;

    /// <summary>
    /// The outcome of printing a report.
    /// </summary>
    public interface IPrintReportResult
    {
        bool Successful { get; }
        IEnumerable<ILogItem> PrintInfo { get; }
    }
}
