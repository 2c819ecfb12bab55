using System.Drawing.Printing;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// Represents a electronic report item that is stored in a folder like parent item.
    /// <para>An electronic report is a document that was generated using a <see cref="IReportTemplate"/>.</para>
    /// </summary> 
    public interface IElectronicReport : IDataItem
    {
        /// <summary>
        /// Prints an electronic report
        /// </summary>
        /// <param name="printerSettings">Printer settings</param>
        /// <remarks>Requires GracePeriod</remarks>
        /// <exception cref="System.InvalidOperationException"> if the data item was already deleted or completely disposed. </exception>
        /// <exception cref="System.UnauthorizedAccessException"> if the user has no privilege to read the file. </exception>
        void Print(PrinterSettings printerSettings);

        /// <summary>
        /// Creates a PDF file from the report
        /// </summary>
        /// <param name="fileName">Name of pdf file</param>
        /// <remarks>Requires GracePeriod</remarks>
        /// <exception cref="System.InvalidOperationException"> if the data item was already deleted or completely disposed. </exception>
        /// <exception cref="System.UnauthorizedAccessException"> if the user has no privilege to read the file. </exception>
        void ExportToPdf(string fileName);
    }
}
