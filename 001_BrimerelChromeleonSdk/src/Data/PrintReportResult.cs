using System.Collections.Generic;
using Dionex.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;

namespace Brimerel.Chromeleon.Sdk.Data
{
  /// <summary>
  /// The outcome of printing a report and the messages of the print engine's log.
  /// </summary>
  internal class PrintReportResult : IPrintReportResult
  {
    public PrintReportResult(PrintLog printLog)
    {
      Successful = !printLog.HasError;
      PrintInfo = ExportReportResult.GetLogItems(printLog);
    }

    public bool Successful { get; private set; }

    public IEnumerable<ILogItem> PrintInfo { get; private set; }
  }
}
