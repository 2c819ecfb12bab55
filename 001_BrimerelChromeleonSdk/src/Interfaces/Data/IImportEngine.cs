namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Threading;
  using System.Threading.Tasks;

  /// <summary>
  ///   Defines a method to import CMBX files and third party data.
  /// </summary>
  public interface IImportEngine
  {
    /// <summary>
    ///   Imports a CMBX file.
    /// </summary>
    /// <param name="destinationUrl">The data vault url of the destination vault.</param>
    /// <param name="fileToImport">The file to import.</param>
    /// <param name="overwriteExisting">
    ///   If true, existing items whose URLs conflict with the items which are to be
    ///   imported, will be overwritten. If false, conflicting items will not be overwritten.
    /// </param>
    /// <param name="progress">An object used for progress reporting.</param>
    /// <param name="cancellationToken">A token that allows the operation to be cancelled.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    Task ImportCmbxAsync(Uri destinationUrl, FileInfo fileToImport, bool overwriteExisting, IProgress<double> progress, CancellationToken cancellationToken);

    /// <summary>
    ///   Gets all third party importers supported by this SDK.
    /// </summary>
    /// <returns>A collection of information about each importer found.</returns>
    IEnumerable<IImporterInfo> GetSupportedImporters();

    /// <summary>
    ///   Imports data from a third party source (empower or INDY.)
    /// </summary>
    /// <param name="destinationUrl">The data vault url of the destination vault.</param>
    /// <param name="fileToImport">The file to import.</param>
    /// <param name="preferredSequenceName">
    ///   The name of the sequence in which the third party chromatograms will be
    ///   stored. If null, then the name of the imported file will be used instead.
    /// </param>
    /// <param name="methodFolder">The name of the method folder if method data should be imported, null otherwise.</param>
    /// <param name="eWorkflowType">The name of eWorkflowType to be used for created sequence if electronic prompts should be used, false otherwise.</param>
    /// <param name="eWorkflowTags">The list of prompt tags that should override default tag values defined in selected eWorkflowType.</param>
    /// <returns>A task representing the asynchronous operation.</returns>
    Task<IImportResult> ImportNonChromeleonDataAsync(Uri destinationUrl, FileInfo fileToImport, string preferredSequenceName, string methodFolder, string eWorkflowType, string eWorkflowTags);

    /// <summary>
    ///   Imports data from a third party source (empower or INDY.)
    /// </summary>
    /// <param name="destinationUrl">The data vault url of the destination vault.</param>
    /// <param name="fileToImport">The file to import.</param>
    /// <param name="preferredSequenceName">
    ///   The name of the sequence in which the third party chromatograms will be
    ///   stored. If null, then the name of the imported file will be used instead.
    /// </param>
    /// <returns>A task representing the asynchronous operation.</returns>
    Task<IImportResult> ImportNonChromeleonDataAsync(Uri destinationUrl, FileInfo fileToImport, string preferredSequenceName);
  }
}
