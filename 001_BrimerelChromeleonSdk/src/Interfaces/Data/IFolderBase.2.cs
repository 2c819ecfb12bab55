using Brimerel.Chromeleon.Sdk.Interfaces.Data.Collections;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// Represents a folder within a <see cref="IDataVault"/> in which items are stored.
    /// <para>NOTE: Use <c>AddXxx()</c> to add any sort of data item to the folder. </para>
    /// </summary>
    /// <seealso cref="IDataItem"/>
    /// <seealso cref="IParentItem"/>
    public interface IFolderBase : IParentItem
    {
        /// <summary>
        /// Gets or sets a value indicating whether only read-access is allowed to the folder and its sub-items.
        /// </summary>
        bool IsReadOnly { get; set; }

        /// <summary>
        /// Adds an <see cref="IFolder"/> to the this.
        /// </summary>
        /// <param name="folder">The folder to add. Assigning a parent directly results in an exception.</param>
        /// <param name="operation">An <see cref="AddOperation"/> defining whether to skip or replace the object if it already exists.</param>
        void Add(IFolder folder, AddOperation operation);

        /// <summary>
        /// Adds an <see cref="ISequence"/> to the this.
        /// </summary>
        /// <param name="sequence">The sequence to add. Assigning a parent directly results in an exception.</param>
        /// <param name="operation">An <see cref="AddOperation"/> defining whether to skip or replace the object if it already exists.</param>
        void Add(ISequence sequence, AddOperation operation);

        /// <summary>
        /// Adds an <see cref="IProcessingMethod"/> to the this.
        /// </summary>
        /// <param name="processingMethod">The processing method to add. Assigning a parent directly results in an exception.</param>
        /// <param name="operation">An <see cref="AddOperation"/> defining whether to skip or replace the object if it already exists.</param>
        void Add(IProcessingMethod processingMethod, AddOperation operation);

        /// <summary>
        /// Adds an <see cref="IInstrumentMethod"/> to the this.
        /// </summary>
        /// <param name="instrumentMethod">The instrument method to add. Assigning a parent directly results in an exception.</param>
        /// <param name="operation">An <see cref="AddOperation"/> defining whether to skip or replace the object if it already exists.</param>
        void Add(IInstrumentMethod instrumentMethod, AddOperation operation);

        /// <summary>
        /// Adds an <see cref="IReportTemplate"/> to this.
        /// </summary>
        /// <param name="reportTemplate">The electronic report template to add. Assigning a parent directly results in an exception.</param>
        /// <param name="operation">An <see cref="AddOperation"/> defining whether to skip or replace the object if it already exists.</param>
        void Add(IReportTemplate reportTemplate, AddOperation operation);

        /// <summary>
        /// Adds an <see cref="IInjectionQuery"/> to this.
        /// </summary>
        /// <param name="injectionQuery">The injection query to add. Assigning a parent directly results in an exception.</param>
        /// <param name="operation">An <see cref="AddOperation"/> defining whether to skip or replace the object if it already exists.</param>
        void Add(IInjectionQuery injectionQuery, AddOperation operation);

        /// <summary>
        /// Adds an <see cref="IElectronicReport"/> to this.
        /// </summary>
        /// <param name="electronicReport">The electronic report instance to add. Assigning a parent directly results in an exception.</param>
        /// <param name="operation">An <see cref="AddOperation"/> defining whether to skip or replace the object if it already exists.</param>
        void Add(IElectronicReport electronicReport, AddOperation operation);

        /// <summary>
        /// Adds an <see cref="IAssociatedFile"/> to this.
        /// </summary>
        /// <param name="file">The file instance to add. Assigning a parent directly results in an exception.</param>
        /// <param name="operation">An <see cref="AddOperation"/> defining whether to skip or replace the object if it already exists.</param>
        void Add(IAssociatedFile file, AddOperation operation);

        /// <summary>
        /// Adds an <see cref="IDataPresentationLayout"/> to this.
        /// </summary>
        /// <param name="layout">The layout instance to add. Assigning a parent directly results in an exception.</param>
        /// <param name="operation">An <see cref="AddOperation"/> defining whether to skip or replace the object if it already exists.</param>
        void Add(IDataPresentationLayout layout, AddOperation operation);

        /// <summary>
        /// Adds an <see cref="IAuditTrail"/> to this.
        /// </summary>
        /// <param name="instrumentAuditTrail">The instrument audit trail instance to add. Assigning a parent directly results in an exception.</param>
        /// <param name="operation">An <see cref="AddOperation"/> defining whether to skip or replace the object if it already exists.</param>
        void Add(IAuditTrail instrumentAuditTrail, AddOperation operation);

        /// <summary>
        /// Adds an <see cref="ISpectraLibrary"/> to this.
        /// </summary>
        /// <param name="spectraLibrary">The spectra library instance to add. Assigning a parent directly results in an exception.</param>
        /// <param name="operation">An <see cref="AddOperation"/> defining whether to skip or replace the object if it already exists.</param>
        void Add(ISpectraLibrary spectraLibrary, AddOperation operation);
    }
}
