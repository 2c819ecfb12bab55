namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  using System;
  using Common.Collections;
  using Instruments;

  /// <summary>
  ///   Defines the method to get/set the instrument audit trail.
  /// </summary>
  public interface IAuditTrail : IDataItem, IDisposable
  {
    /// <summary>
    ///   Start date and time of the acquisition.
    /// </summary>
    DateTimeOffset StartDateTime { get; }

    /// <summary>
    ///   Name of the instrument.
    /// </summary>
    string Instrument { get; }

    /// <summary>
    ///   Highest severity.
    /// </summary>
    AuditLevel HighestSeverity { get; }

    /// <summary>
    ///   Gets audit messages.
    /// </summary>
    IReadOnlyList<IAuditTrailMessage> Messages { get; }
  }
}
