using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// Provides methods to import Chromeleon as well as non-Chromeleon data from external file-based containers.
    /// </summary>
    public interface IImportEngine
    {
        /// <summary>
        /// Imports Chromeleon data into a target data folder.
        /// </summary>
        /// <param name="destinationUrl">The URL of the target data folder.</param>
        /// <param name="fileToImport">The file to import.</param>
        /// <param name="overwriteExisting">If set to <value>true</value> existing items at the destination will be overwritten, otherwise importing will fail in case of item name conflicts.</param>
        /// <param name="progress">The progress.</param>
        /// <param name="cancellationToken">The cancellation token.</param>
        /// <returns>task that represents the asynchronous operation</returns>
        /// <exception cref="System.UnauthorizedAccessException">if the user has no privilege to create new items in the data vault.</exception>
        /// <exception cref="System.IO.IOException">if an error occurred while reading the target container file.</exception>
        Task ImportCmbxAsync(Uri destinationUrl, FileInfo fileToImport, bool overwriteExisting, IProgress<double> progress, CancellationToken cancellationToken);

        /// <summary>
        /// Gets the supported importer information.
        /// </summary>
        IEnumerable<IImporterInfo> GetSupportedImporters();

        /// <summary>
        /// Imports the specified non Chromeleon data file.
        /// </summary>
        /// <param name="destinationUrl">The URL of the target data folder.</param>
        /// <param name="fileToImport">The file to import.</param>
        /// <param name="preferredSequenceName">Name of the preferred sequence</param>
        /// <param name="methodFolder">The processing method folder</param>
        /// <param name="eWorkflowType">Type of the electronic workflow; same semantics as in CsOnline: CsQuantitativeAnalysis, CsQualitativeAnalysis, actually only for untargeted tracer workflow relevant: Unknown, Sample, ANS7310EC</param>
        /// <param name="eWorkflowTags">Tags used by the electronic workflow for certain importers like the untargeted tracer study place or the spectra importer library identification</param>
        /// <returns>An <see cref="IImportResult"/> describing the result of the import process</returns>
        Task<IImportResult> ImportNonChromeleonDataAsync(Uri destinationUrl, FileInfo fileToImport, string preferredSequenceName, string methodFolder, string eWorkflowType, string eWorkflowTags);

        /// <summary>
        /// Imports the specified non Chromeleon data file.
        /// </summary>
        /// <param name="destinationUrl">The URL of the target data folder.</param>
        /// <param name="fileToImport">The file to import.</param>
        /// <param name="preferredSequenceName">Name of the preferred sequence</param>
        /// <returns>An <see cref="IImportResult"/> describing the result of the import process</returns>
        Task<IImportResult> ImportNonChromeleonDataAsync(Uri destinationUrl, FileInfo fileToImport, string preferredSequenceName);
    }
}
