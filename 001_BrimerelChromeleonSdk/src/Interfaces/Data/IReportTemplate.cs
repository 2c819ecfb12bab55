/*
 * Declares a report template: its sheets, a modified flag, rendering one injection, and printing
 * or exporting a set of injections for a named channel. The longer overloads add printer settings
 * or a target file name, and a delegate that takes the template and one injection and returns the
 * names of the sheets to include.
 */
namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    using System;
    using System.Collections.Generic;
    using System.Drawing.Printing;

    /// <summary>
    /// A report template (report definition) with its sheets.
    /// </summary>
    public interface IReportTemplate : IDataItem
    {
        ISheetCollection Sheets { get; }
        bool IsModified { get; }
        /// <summary>
        /// Render takes one injection and returns nothing, while Print and every export take
        /// several injections and return a result object.
        /// </summary>
        void Render(IInjection injection, string channel);
        IPrintReportResult Print(IEnumerable<IInjection> injections, string channel);
        /// <summary>
        /// Because the delegate is called with the template and an injection, the sheets it selects
        /// can differ from one injection to the next.
        /// </summary>
        IPrintReportResult Print(IEnumerable<IInjection> injections, string channel, PrinterSettings printerSettings, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToReportDelegate);
        IExportReportResult Export(IEnumerable<IInjection> injections, string channel);
        IExportReportResult ExportToExcel(IEnumerable<IInjection> injections, string channel, string fileName, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToExportToExcelDelegate);
        IExportReportResult ExportToPdf(IEnumerable<IInjection> injections, string channel, string fileName, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToExportToPdfDelegate);
        IExportReportResult ExportToText(IEnumerable<IInjection> injections, string channel, string fileName, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToExportToTextDelegate);
        IExportReportResult ExportToGaml(IEnumerable<IInjection> injections, string channel, string fileName, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToExportToGamlDelegate);
        IExportReportResult ExportToAndi(IEnumerable<IInjection> injections, string channel, string fileName, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToExportToAndiDelegate);
        IExportReportResult ExportToRaw(IEnumerable<IInjection> injections, string channel, string fileName, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToExportToRawDelegate);
        IExportReportResult ExportToCmbx(IEnumerable<IInjection> injections, string channel, string fileName, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToExportToCmbxDelegate);
    }
}
