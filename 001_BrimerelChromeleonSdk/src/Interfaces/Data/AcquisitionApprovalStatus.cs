namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  /// <summary>
  ///   Specifies the status of acquisition approval.
  /// </summary>
  public enum AcquisitionApprovalStatus
  {
    /// <summary>
    ///   Unknown status.
    /// </summary>
    None,

    /// <summary>
    ///   Waiting 4 confirm appoval or invalidation.
    /// </summary>
    Requested,

    /// <summary>
    ///   Was confirmed.
    /// </summary>
    Approved,

    /// <summary>
    ///   Was invalidated.
    /// </summary>
    Invalidated,

    /// <summary>
    ///   Unknown enum value in SDK. Introduced for extensibility.
    /// </summary>
    UnknownEnumValue
  }
}
