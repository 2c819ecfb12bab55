namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  using Collections;

  /// <summary>
  ///   Defines the methods and properties that all folders and vaults (which are also folders) have.
  /// </summary>
  public interface IFolderBase : IParentItem
  {
    #region Properties

    /// <summary>
    /// Gets or sets a value indicating whether or not this folder is read-only. Setting does not affect (child) data items directly.
    /// </summary>
    bool IsReadOnly { get; set; }

    #endregion

    #region Methods

    /// <summary>
    ///   Adds a folder to a folder or vault.
    /// </summary>
    void Add(IFolder folder, AddOperation operation);

    /// <summary>
    ///   Adds a sequence to a folder or vault.
    /// </summary>
    void Add(ISequence sequence, AddOperation operation);

    /// <summary>
    ///   Adds a processing method to a folder or vault.
    /// </summary>
    void Add(IProcessingMethod processingMethod, AddOperation operation);

    /// <summary>
    ///   Adds an instrument method to a folder or vault.
    /// </summary>
    void Add(IInstrumentMethod instrumentMethod, AddOperation operation);

    /// <summary>
    ///   Adds a report template to a folder or vault.
    /// </summary>
    void Add(IReportTemplate reportTemplate, AddOperation operation);

    /// <summary>
    ///   Adds an injection query to a folder or vault.
    /// </summary>
    void Add(IInjectionQuery injectionQuery, AddOperation operation);

    /// <summary>
    ///   Adds an association between an existing report and the sequence template.
    /// </summary>
    void Add(IElectronicReport electronicReport, AddOperation operation);

    /// <summary>
    ///   Adds an association between a new, not yet existing file and the sequence template.
    /// </summary>
    void Add(IAssociatedFile file, AddOperation operation);

    /// <summary>
    /// Adds a data presentation layout to a folder or vault.
    /// </summary>
    /// <param name="layout">The data presentation layout to be added.</param>
    /// <param name="operation">The add operation.</param>
    void Add(IDataPresentationLayout layout, AddOperation operation);

    /// <summary>
    /// Adds an audit trail to a folder or vault.
    /// </summary>
    /// <param name="instrumentAuditTrail">Instrument audit trail.</param>
    /// <param name="operation">Add operation.</param>
    void Add(IAuditTrail instrumentAuditTrail, AddOperation operation);

    /// <summary>
    /// Adds a spectra library to a folder or vault.
    /// </summary>
    /// <param name="spectraLibrary">Spectra library.</param>
    /// <param name="operation">Add operation.</param>
    void Add(ISpectraLibrary spectraLibrary, AddOperation operation);

    #endregion
  }
}
