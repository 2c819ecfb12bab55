using System.Drawing.Printing;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  /// <summary>
  ///   A data item model for the Electronic Report document object.
  /// </summary>
  public interface IElectronicReport : IDataItem
  {
    /// <summary>
    /// Prints the document.
    /// </summary>
    /// <param name="printerSettings">The printer <see cref="PrinterSettings"/>.</param>
    void Print(PrinterSettings printerSettings);

    /// <summary>
    /// Exports the document as PDF file.
    /// </summary>
    /// <param name="fileName">The output file name.</param>
    void ExportToPdf(string fileName);
  }
}
