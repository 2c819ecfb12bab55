namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  using System;

  /// <summary>
  ///   Options for the method ExportToCmbxAsync.
  /// </summary>
  [Flags]
  public enum CmbxExportOptions
  {
    /// <summary>
    /// No options.
    /// </summary>
    None = 0,

    /// <summary>
    ///   If set, data items which are not excluded by boolean flags will be deleted after a successful export. Folders will
    ///   be deleted even if they aren't entirely part of the export list.
    /// </summary>
    DeleteOriginals = 1,

    /// <summary>
    ///   If set, stored spectral raw data of chromatograms will be exported.
    /// </summary>
    IncludeSpectralRawData = 2,

    /// <summary>
    ///   If set, mass spec data of chromatograms is included in the export.
    /// </summary>
    IncludeMsRawData = 4,

    /// <summary>
    ///   If set, all versions of chromatograms found in the export list will be included in the cmbx file.
    /// </summary>
    IncludeVersions = 16,

    /// <summary>
    ///   If set, spectral RAW data and MS RAW data by chromatograms are included in the export.
    /// </summary>
    Include3DRawData = IncludeSpectralRawData | IncludeMsRawData,

    /// <summary>
    ///   If set, data of all export options is included.
    /// </summary>
    IncludeAllData = IncludeVersions | Include3DRawData
  }
}
