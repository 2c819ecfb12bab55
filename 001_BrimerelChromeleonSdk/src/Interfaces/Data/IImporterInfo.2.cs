using System.Collections.Generic;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// Describes an importer.
    /// </summary>
    public interface IImporterInfo
    {
        /// <summary>
        /// Gets the importer name.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the supported extensions.
        /// </summary>
        IEnumerable<string> SupportedExtensions { get; }
    }
}
