namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  using System.Collections.Generic;

  /// <summary>
  /// A report export result
  /// </summary>
  public interface IExportReportResult
  {
    /// <summary>
    /// Gets a value indicating whether the report has been exported.
    /// </summary>
    /// <value>
    /// true if successfull, false otherwise.
    /// </value>
    bool Successful { get; }

    /// <summary>
    /// Gets the export information.
    /// </summary>
    /// <value>
    /// The export info.
    /// </value>
    IEnumerable<ILogItem> ExportInfo { get; }
  }
}
