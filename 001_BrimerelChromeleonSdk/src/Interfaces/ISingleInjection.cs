namespace Brimerel.Chromeleon.Sdk.Interfaces
{
  /// <summary>
  ///   Provides single injection information only for Chromeleon 6.8 instument drivers.
  /// </summary>
  public interface ISingleInjection
  {
    #region Properties

    /// <summary>
    ///   Gets a value indicating whether single injections should be added to currently loaded sequence.
    /// </summary>
    /// <value>true if append to existing sequence; otherwise, false.</value>
    bool AppendToExistingSequence { get; }

    /// <summary>
    ///   Gets a value indicating whether data for header block should included in the single injection.
    /// </summary>
    /// <value>true if header block is included; otherwise, false.</value>
    bool IncludeHeaderBlock { get; }

    /// <summary>
    ///   Gets a value indicating whether data for three brackets blocks should be included in the single injection.
    /// </summary>
    /// <value>true if brackets block are included; otherwise, false.</value>
    bool IncludeBracketBlock { get; }

    /// <summary>
    ///   Gets a value indicating whether data for footer block should included in the single injection.
    /// </summary>
    /// <value>true if footer block are included; otherwise, false.</value>
    bool IncludeFooterBlock { get; }

    /// <summary>
    ///   Gets a value indicating whether the layout of the existing sequence table/curve rows should be preserved when the app
    ///   end injection is added to an existing sequence.
    /// </summary>
    /// <value>true if layout should be kepts; otherwise, false.</value>
    bool PreserveLayout { get; }
    #endregion
  }
}
