namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  using System.Collections.Generic;

  /// <summary>
  ///   Information about importer description.
  /// </summary>
  public interface IImporterInfo
  {
    /// <summary>
    ///   Gets the importer name.
    /// </summary>
    /// <value>
    ///   The name of the importer.
    /// </value>
    string Name { get; }

    /// <summary>
    ///   Gets the supported extensions.
    /// </summary>
    /// <value>
    ///   The supported extensions.
    /// </value>
    IEnumerable<string> SupportedExtensions { get; }
  }
}
