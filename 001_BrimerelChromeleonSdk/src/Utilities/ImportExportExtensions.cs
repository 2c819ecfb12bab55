/*
 * Converts between the SDK's container-format and export-option types and the backup engine's own
 * types.
 */
using System;
using Dionex.BackupRestore.Engine;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;

namespace Brimerel.Chromeleon.Sdk.Utilities
{
    internal static class ImportExportExtensions
    {
        public static Version GetContainerVersion(this CmbxContainerFormat containerFormat)
        {
            switch (containerFormat)
            {
                case CmbxContainerFormat.V1:
                    return new Version("1.0");
                case CmbxContainerFormat.V2:
                    return new Version("2.0");

                // Unrecognised formats fall back to version 1.0, the same as V1.
                default:
                    return new Version("1.0");
            }
        }

        /// <summary>
        /// The two option types hold the same flag values.
        /// </summary>
        internal static CmbxExportOptions GetSdkWrapper(this BackupOptions backupOptions)
        {
            // The cast carries the numeric value across unchanged, so combined flags need no
            // per-flag mapping.
            return (CmbxExportOptions)backupOptions;
        }

        internal static BackupOptions GetAdaptee(this CmbxExportOptions exportOptions)
        {
            // Inverse of GetSdkWrapper.
            return (BackupOptions)exportOptions;
        }
    }
}
