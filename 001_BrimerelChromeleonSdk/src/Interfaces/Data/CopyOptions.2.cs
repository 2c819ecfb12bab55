using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// Specifies the options for copy operations.
    /// </summary>
    [Flags]
    public enum CopyOptions
    {
        /// <summary>
        /// All versions are copied.
        /// </summary>
        AllVersions = 0x1,

        /// <summary>
        /// The current version is copied.
        /// </summary>
        CurrentVersion = 0x0
    }
}
