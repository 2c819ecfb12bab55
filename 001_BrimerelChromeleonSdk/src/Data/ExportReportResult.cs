using System.Collections.Generic;
using System.Linq;
using Dionex.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;

namespace Brimerel.Chromeleon.Sdk.Data
{
  /// <summary>
  /// The outcome of exporting a report and the messages of the export engine's log.
  /// </summary>
  internal class ExportReportResult : IExportReportResult
  {
    public ExportReportResult(ReportLog exportLog)
    {
      Successful = !exportLog.HasError;
      ExportInfo = GetLogItems(exportLog);
    }

    public bool Successful { get; private set; }

    public IEnumerable<ILogItem> ExportInfo { get; private set; }

    /// <summary>
    /// The messages of a report engine's log, errors and fatal errors both as errors.
    /// </summary>
    internal static IEnumerable<ILogItem> GetLogItems(ReportLog reportLog)
    {
      return reportLog.LogItems.Select(item => (ILogItem)new LogItem(
        item.LogItemType == LogItemType.Info ? LogLevel.Info : item.LogItemType == LogItemType.Warning ? LogLevel.Warning : LogLevel.Error,
        item.Message)).ToList();
    }
  }
}
