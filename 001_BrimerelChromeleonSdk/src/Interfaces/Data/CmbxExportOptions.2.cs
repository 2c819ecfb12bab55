using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// Specifies options for exporting chromatographic data.
    /// </summary>
    [Flags]
    public enum CmbxExportOptions
    {
        /// <summary>
        /// Use default export options.
        /// </summary>
        None = 0,

        /// <summary>
        /// Items are deleted after the export is concluded sucessfully.
        /// </summary>
        DeleteOriginals = 0x01,

        /// <summary>
        /// Includes spectral raw data in the exported CMBX file.
        /// </summary>
        IncludeSpectralRawData = 0x02,

        /// <summary>
        /// Includes MS raw data in the exported CMBX file.
        /// </summary>
        IncludeMsRawData = 0x04,

        /// <summary>
        /// Exports all versions of an item instead of the current version.
        /// </summary>
        IncludeVersions = 0x10,

        /// <summary>
        /// Includes 3D raw data in the exported CMBX file.
        /// </summary>
        Include3DRawData = IncludeSpectralRawData | IncludeMsRawData,

        /// <summary>
        /// Includes all raw data in the exported CMBX file.
        /// </summary>
        IncludeAllData = Include3DRawData | IncludeVersions
    }
}
