namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  using System;
  using System.Collections.Generic;
  using System.Threading;
  using System.Threading.Tasks;

  /// <summary>
  ///   Defines a method to export Chromleon objects to a .cmbx file.
  /// </summary>
  public interface IExportEngine
  {
    /// <summary>
    ///   Exports a list of one or more objects to a .cmbx file.
    /// </summary>
    /// <param name="exportItems">The items to be exported.</param>
    /// <param name="targetFile">The target file.</param>
    /// <param name="description">A description that is stored within the CMBX file.</param>
    /// <param name="exportOptions">Specifies various export options.</param>
    /// <param name="containerFormat">Specifies which container format will be used when creating CMBX file. With V2 format minimal target client requirements has changed see value description for details.</param>
    /// <param name="progress">An object used for progress reporting.</param>
    /// <param name="cancellationToken">A token that allows the operation to be cancelled.</param>
    /// <returns>A task representing the asynchrnous operation.</returns>
    Task ExportToCmbxAsync(IEnumerable<Uri> exportItems, string targetFile, string description, CmbxExportOptions exportOptions, CmbxContainerFormat containerFormat, IProgress<double> progress, CancellationToken cancellationToken);
  }
}
