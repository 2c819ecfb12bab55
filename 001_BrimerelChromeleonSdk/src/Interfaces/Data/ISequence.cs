/*
 * Declares a sequence: a parent item that also supports formula evaluation and holds its
 * injections, report templates, instrument and server settings, custom fields, electronic report
 * and signature state. Print, electronic report creation and export each come in a form without
 * arguments and a form that names the template, channel, output and a per-injection sheet
 * selection delegate. It also has Add overloads for the item kinds a sequence can hold, and
 * updates of instrument type and field definitions.
 */
namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    using System;
    using System.Collections.Generic;
    using System.Drawing.Printing;
    using Brimerel.Chromeleon.Sdk.Interfaces.Evaluation;
    using Brimerel.Chromeleon.Sdk.Interfaces.Types;
    using Brimerel.Chromeleon.Sdk.Interfaces.Types.Collections;

    /// <summary>
    /// A sequence: injections, the instrument they run on and the report settings.
    /// </summary>
    public interface ISequence : IParentItem, ISupportFormulaEvaluation
    {
        IWorkflow OriginalWorkflow { get; }
        string Instrument { get; set; }
        Uri InstrumentUri { get; set; }
        string Description { get; set; }
        IParentCustomFieldCollection CustomFields { get; }
        string Server { get; set; }
        IInjectionList Injections { get; }
        IEnumerable<IReportTemplate> ReportTemplates { get; }
        /// <summary>
        /// DefaultChannel and DefaultReportTemplateName are set by name, while
        /// DefaultReportTemplate is read-only and returns the template object.
        /// </summary>
        string DefaultChannel { get; set; }
        string DefaultReportTemplateName { get; set; }
        IReportTemplate DefaultReportTemplate { get; }
        IElectronicReport ElectronicReport { get; }
        IElectronicSignature ElectronicSignature { get; }
        bool IsModified { get; }
        /// <summary>
        /// SignatureStatus is a flags enum, so steps combine; for example, Submitted | Approved
        /// gives 1 + 4 = 5.
        /// </summary>
        SignatureStatus DesignatedSignatureStates { get; set; }
        /// <summary>
        /// The parameterless Print, CreateElectronicReport and Export take no template or channel.
        /// Their overloads with arguments name both, plus a delegate that returns, for each
        /// template and injection, the sheets to use.
        /// </summary>
        IPrintReportResult Print();
        IPrintReportResult Print(IReportTemplate reportTemplate, string channel, PrinterSettings printerSettings, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToPrintDelegate);
        IElectronicReportCreationResult CreateElectronicReport();
        IElectronicReportCreationResult CreateElectronicReport(IReportTemplate reportTemplate, string channel, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToFreezeDelegate);
        IExportReportResult Export();
        IExportReportResult ExportToExcel(IReportTemplate reportTemplate, string channel, string fileName, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToExportToExcelDelegate);
        IExportReportResult ExportToPdf(IReportTemplate reportTemplate, string channel, string fileName, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToExportToPdfDelegate);
        IExportReportResult ExportToText(IReportTemplate reportTemplate, string channel, string fileName, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToExportToTextDelegate);
        IExportReportResult ExportToGaml(IReportTemplate reportTemplate, string channel, string fileName, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToExportToGamlDelegate);
        IExportReportResult ExportToAndi(IReportTemplate reportTemplate, string channel, string fileName, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToExportToAndiDelegate);
        IExportReportResult ExportToRaw(IReportTemplate reportTemplate, string channel, string fileName, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToExportToRawDelegate);
        IExportReportResult ExportToCmbx(IReportTemplate reportTemplate, string channel, string fileName, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToExportToCmbxDelegate);
        /// <summary>
        /// Each Add overload takes one item kind and an AddOperation, which is Move,
        /// CopyCurrentVersion or CopyAllVersions.
        /// </summary>
        void Add(ISpectraLibrary spectraLibrary, AddOperation operation);
        void Add(IDataPresentationLayout layout, AddOperation operation);
        void Add(IAssociatedFile file, AddOperation operation);
        void Add(IElectronicReport electronicReport, AddOperation operation);
        void Add(IReportTemplate reportTemplate, AddOperation operation);
        void Add(IInstrumentMethod instrumentMethod, AddOperation operation);
        void Add(IProcessingMethod processingMethod, AddOperation operation);
        /// <summary>
        /// Returns Unchanged, Successful or Error. The bool argument states whether to try to
        /// connect the instrument.
        /// </summary>
        TypeUpdateResult UpdateInstrumentTypeDefinition(bool tryConnectInstrument);
        TypeUpdateResult UpdateInstrumentTypeDefinition();
        IUpdateFieldDefinitionResult UpdateFieldDefinition(string name, IDataVault dataVault);
        /// <summary>
        /// The two flags, named for evaluation channels only and MS channels only, select which
        /// channel names come back.
        /// </summary>
        IEnumerable<string> GetAvailableChannelNames(bool evaluationChannelsOnly, bool onlyMs);
    }
}
