namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  using System.Collections.Generic;

  /// <summary>
  /// Information about import result.
  /// </summary>
  public interface IImportResult
  {
    /// <summary>
    /// Gets the information messages.
    /// </summary>
    /// <value>
    /// The information messages.
    /// </value>
    IEnumerable<string> Infos { get; }

    /// <summary>
    /// Gets the warning messages.
    /// </summary>
    /// <value>
    /// The warning messages.
    /// </value>
    IEnumerable<string> Warnings { get; }

    /// <summary>
    /// Gets the error messages.
    /// </summary>
    /// <value>
    /// The error messages.
    /// </value>
    IEnumerable<string> Errors { get; }
  }
}
