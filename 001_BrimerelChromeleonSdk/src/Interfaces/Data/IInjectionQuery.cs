using System;
using System.Collections.Generic;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// Represents an Injection Query. An Injection Query is an automated method for executing instrument sequences, for example creating quantitation reports.
    /// </summary>
    public interface IInjectionQuery : IParentItem
    {
        /// <summary>
        /// Gets the available report templates.
        /// </summary>
        IList<IReportTemplate> ReportTemplates { get; }

        /// <summary>
        /// Gets the available data presentation layouts.
        /// </summary>
        IList<IDataPresentationLayout> DataPresentationLayouts { get; }

        /// <summary>
        /// Gets the list of associated files.
        /// </summary>
        IList<IAssociatedFile> AssociatedFiles { get; }

        /// <summary>
        /// Gets or sets the default report template name. The name is an empty string, if no template is defined.
        /// </summary>
        string DefaultReportTemplateName { get; set; }

        /// <summary>
        /// Gets or sets the default report template. The value is null, if no template is defined.
        /// </summary>
        IReportTemplate DefaultReportTemplate { get; set; }

        /// <summary>
        /// Gets or sets the default channel.
        /// </summary>
        /// <value>The default channel.</value>
        string DefaultChannel { get; set; }

        /// <summary>
        /// Gets or sets the default data presentation layout. The can be null if no data presentation layout is defined.
        /// </summary>
        IDataPresentationLayout DefaultDataPresentationLayout { get; set; }

        /// <summary>
        /// Gets or sets the default data presentation layout name. The name is an empty string if not available.
        /// </summary>
        string DefaultDataPresentationLayoutName { get; set; }

        /// <summary>
        /// Executes this Injection Query.
        /// </summary>
        /// <exception cref="IO.IOException">Invalid path names, access denied or a I/O error.</exception>
        /// <exception cref="UnauthorizedAccessException">You do not have required privileges.</exception>
        /// <exception cref="SecurityException">You do not have required privileges.</exception>
        /// <exception cref="InvalidOperationException">Fails if the sequence was already deleted or disposed.</exception>
        /// <returns>Injections caused by executing an injection query.</returns>
        IEnumerable<IInjection> Execute();

        /// <summary>
        /// Executes this Injection Query.
        /// </summary>
        /// <param name="dataVault">Input data vault.</param>
        /// <exception cref="IO.IOException">Invalid path names, access denied or a I/O error.</exception>
        /// <exception cref="UnauthorizedAccessException">You do not have required privileges.</exception>
        /// <exception cref="SecurityException">You do not have required privileges.</exception>
        /// <exception cref="InvalidOperationException">Fails if the sequence was already deleted or disposed.</exception>
        /// <exception cref="ArgumentNullException">DataVault must not be null</exception>
        /// <returns>Injections caused by executing an injection query.</returns>
        IEnumerable<IInjection> Execute(IDataVault dataVault);
    }
}
