namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  /// <summary>
  /// Specifies which cmbx container version will be used during export.
  /// </summary>
  public enum CmbxContainerFormat
  {
    /// <summary>
    /// Specifies V1 cmbx format where corresponding version of <b>ArchiveTools</b> must be present on target machine during import.
    /// </summary>
    V1,

    /// <summary>
    /// Specifies V2 cmbx format where no additional installation is needed during import. V2 is providing better transactional integrity and does not rely
    /// on cmbx_ArchiveTool.exe (Data Tools, Archive Editor).
    /// </summary>
    V2
  }
}
