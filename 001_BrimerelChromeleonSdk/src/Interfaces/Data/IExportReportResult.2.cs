using System.Collections.Generic;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// Gets information about an electronic report export.
    /// </summary>
    public interface IExportReportResult
    {
        /// <summary>
        /// Gets a value indicating whether the export was successful.
        /// </summary>
        bool Successful { get; }

        /// <summary>
        /// Gets the export info (warnings and errors).
        /// </summary>
        IEnumerable<ILogItem> ExportInfo { get; }
    }
}
