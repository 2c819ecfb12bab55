using System.Collections.Generic;
using Dionex.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;

namespace Brimerel.Chromeleon.Sdk.Data
{
  /// <summary>
  /// The electronic report made for a sequence (null when none was made) and the messages of the print
  /// engine that made it.
  /// </summary>
  internal class ElectronicReportCreationResult : IElectronicReportCreationResult
  {
    public ElectronicReportCreationResult(IElectronicReport electronicReport, PrintLog printLog)
    {
      ElectronicReport = electronicReport;
      Successful = electronicReport != null && !printLog.HasError;
      CreationInfo = ExportReportResult.GetLogItems(printLog);
    }

    public bool Successful { get; private set; }

    public IElectronicReport ElectronicReport { get; private set; }

    public IEnumerable<ILogItem> CreationInfo { get; private set; }
  }
}
