namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  using System.Collections.Generic;

  /// <summary>
  /// An electronic report creation result.
  /// </summary>
  public interface IElectronicReportCreationResult
  {
    /// <summary>
    /// Gets a value indicating whether the report has been created.
    /// </summary>
    /// <value>
    /// true if successful, false otherwise.
    /// </value>
    bool Successful { get; }

    /// <summary>
    /// Gets the electronic report.
    /// </summary>
    /// <value>
    /// The electronic report.
    /// </value>
    IElectronicReport ElectronicReport { get; }

    /// <summary>
    /// Gets the creation Info.
    /// </summary>
    /// <value>
    /// The creation info.
    /// </value>
    IEnumerable<ILogItem> CreationInfo { get; }
  }
}
