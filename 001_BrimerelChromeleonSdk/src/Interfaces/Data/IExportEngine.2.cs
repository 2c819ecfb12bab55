using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// Provides methods to export Chromeleon data to external file-based containers.
    /// </summary>
    public interface IExportEngine
    {
        /// <summary>
        /// Exports one or more Chromeleon data items to a CMBX container file.
        /// </summary>
        /// <param name="exportItems">The data items to export, specified by Uri.</param>
        /// <param name="targetFile">The export target file name.</param>
        /// <param name="description">An user-defined description which will be added to the generated container file.</param>
        /// <param name="exportOptions">Options which control the export.</param>
        /// <param name="containerFormat">The format of the export container file.</param>
        /// <param name="progress">The progress.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>task that represents the asynchronous operation</returns>
        /// <exception cref="System.UnauthorizedAccessException">if the user has no privilege to export.</exception>
        /// <exception cref="System.IO.IOException">if an error occurred while creating the target container file.</exception>
        Task ExportToCmbxAsync(IEnumerable<Uri> exportItems, string targetFile, string description, CmbxExportOptions exportOptions, CmbxContainerFormat containerFormat, IProgress<double> progress, CancellationToken cancellationToken);
    }
}
