// Stand-in for the host's batch print and export engines and electronic reports
// (Dionex.Chromeleon.UserInterface.VisualComponents.BatchReporting.*, .ElectronicReportDefinition): a plain
// renderer that renders the report definition for each injection and writes the evaluated sheets into the file
// asked for, in the plainest real form of each format (PlainReportWriter). There is no printer on this machine:
// a print goes to the file that the printer settings name (PostScript), or fails in the log.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Xml;
using Dionex.Chromeleon.Data;
using Dionex.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog;
using Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Dionex.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition;
using Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
using Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Dionex.Common.Controls.SpreadsheetControl;
using IReportDefinition = Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition;

namespace Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame
{
	public partial class DataPresentationContextHelper
	{
		public IInjection CurrentSample { get => Get<IInjection>(nameof(CurrentSample)); set => Set(nameof(CurrentSample), value); }

		public IList<IInjection> CurrentSampleList { get => Get<IList<IInjection>>(nameof(CurrentSampleList)); set => Set(nameof(CurrentSampleList), value); }

		public string CurrentChannelName { get => Get<string>(nameof(CurrentChannelName)); set => Set(nameof(CurrentChannelName), value); }
	}
}

namespace Dionex.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog
{
	public enum LogItemType { Info, Warning, Error, FatalError }

	public class LogItem
	{
		public LogItem(LogItemType type, string message)
		{
			LogItemType = type;
			Message = message;
		}

		public LogItemType LogItemType { get; }

		public string Message { get; }
	}

	public class ReportLog
	{
		private readonly List<LogItem> m_Items = new List<LogItem>();

		public IEnumerable<LogItem> LogItems => m_Items;

		public bool HasError => m_Items.Any(i => i.LogItemType == LogItemType.Error || i.LogItemType == LogItemType.FatalError);

		public void Add(LogItemType type, string message)
		{
			m_Items.Add(new LogItem(type, message));
		}
	}

	public class PrintLog : ReportLog
	{
	}
}

namespace Dionex.Chromeleon.UserInterface.VisualComponents.ElectronicReportDefinition
{
	/// <summary>The frozen pages of an electronic report, ready to print or export.</summary>
	public interface IElectronicReportDefinition
	{
		string Name { get; }

		IList<Worksheet> Pages { get; }
	}

	public static class Utilities
	{
		public static IElectronicReportDefinition CreateElectronicReportDefinition(IElectronicReport report)
		{
			return new Definition(report.Name, report.Pages);
		}

		private class Definition : IElectronicReportDefinition
		{
			public Definition(string name, IList<Worksheet> pages)
			{
				Name = name;
				Pages = pages;
			}

			public string Name { get; }

			public IList<Worksheet> Pages { get; }
		}
	}
}

namespace Dionex.Chromeleon.UserInterface.VisualComponents.BatchReporting
{
	public static class Utilities
	{
		public static DataPresentationEnvironment CreateEnvironment()
		{
			return new DataPresentationEnvironment();
		}
	}

	/// <summary>The injections a batch reports, and the sequence they all belong to when there is one.</summary>
	public class BatchReportInjectionCollection : IEnumerable<IInjection>
	{
		private readonly List<IInjection> m_Injections;

		public BatchReportInjectionCollection(IEnumerable<IInjection> injections)
		{
			m_Injections = injections.ToList();
		}

		public BatchReportInjectionCollection(ISequence sequence, IEnumerable<IInjection> injections) : this(injections)
		{
			Sequence = sequence;
		}

		public BatchReportInjectionCollection(ISequence sequence) : this(sequence, sequence.Injections)
		{
		}

		public ISequence Sequence { get; }

		public IEnumerator<IInjection> GetEnumerator() => m_Injections.GetEnumerator();

		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}

	/// <summary>Renders a definition for each injection of a batch: the evaluated sheets, one page each.</summary>
	internal static class BatchRenderer
	{
		public static List<Worksheet> Render(IReportDefinition definition, BatchReportInjectionCollection injections, string channel, Func<IInjection, IEnumerable<string>> sheetsToReport, ReportLog.ReportLog log)
		{
			var pages = new List<Worksheet>();
			foreach (IInjection injection in injections)
			{
				if (injection == null)
				{
					log.Add(LogItemType.Error, "An injection of the batch is no injection of the data vault; it is left out.");
					continue;
				}

				var helper = new DataPresentationContextHelper(definition.Environment.Context)
				{
					CurrentSequence = injections.Sequence ?? injection.Parent as ISequence,
					CurrentSample = injection,
					CurrentChannelName = channel
				};
				definition.Render(RenderOptions.Exact | RenderOptions.ForceRefresh);
				List<string> names = sheetsToReport?.Invoke(injection)?.ToList();
				foreach (var sheet in definition.SheetCollection.Where(s => names == null || names.Contains(s.Name)))
				{
					Worksheet page = sheet.Sheet.Clone();
					page.Name = injection.Name + " - " + sheet.Name;
					pages.Add(page);
				}
			}

			return pages;
		}
	}

	public class BatchPrintEngine
	{
		private readonly Func<IInjection, IEnumerable<string>> m_SheetsToPrint;

		public BatchPrintEngine()
		{
		}

		public BatchPrintEngine(Func<IInjection, IEnumerable<string>> sheetsToPrint)
		{
			m_SheetsToPrint = sheetsToPrint;
		}

		public PrintLog Log { get; } = new PrintLog();

		public void Print(IReportDefinition definition, BatchReportInjectionCollection injections, string channel, IPrintSettings printSettings, BatchMode mode)
		{
			List<Worksheet> pages = BatchRenderer.Render(definition, injections, channel, m_SheetsToPrint, Log);
			PrintPages(definition.DataItem.Name, pages, printSettings.PrintToFile, printSettings.PrintFileName, Log);
		}

		/// <summary>Renders the sequence's report and freezes the pages in a new electronic report of the sequence, in place of the one it had.</summary>
		public IElectronicReport CreateElectronicReport(IReportDefinition definition, BatchReportInjectionCollection injections, string channel, ISequence sequence, IPrintSettings printSettings, BatchMode mode)
		{
			if (!printSettings.CreateElectronicReport)
			{
				Log.Add(LogItemType.FatalError, "The print settings make no electronic report.");
				return null;
			}

			List<Worksheet> pages = BatchRenderer.Render(definition, injections, channel, m_SheetsToPrint, Log);
			if (pages.Count == 0)
			{
				Log.Add(LogItemType.FatalError, "The report has no pages: no electronic report was made.");
				return null;
			}

			foreach (var old in sequence.ElectronicReports.ToList())
			{
				old.Delete();
				sequence.ElectronicReports.Remove(old);
			}

			var report = new ElectronicReport(sequence.Name, pages);
			sequence.ElectronicReports.Insert(0, report);
			Log.Add(LogItemType.Info, $"Electronic report {report.Name} made with {pages.Count} page(s).");
			return report;
		}

		/// <summary>Prints the electronic report; without a printer only to a file.</summary>
		public void Print(IElectronicReportDefinition definition, PrinterSettings printerSettings)
		{
			var log = new PrintLog();
			PrintPages(definition.Name, definition.Pages, printerSettings.PrintToFile, printerSettings.PrintFileName, log);
			LogItem error = log.LogItems.FirstOrDefault(i => i.LogItemType == LogItemType.FatalError);
			if (error != null)
			{
				throw new InvalidPrinterException(printerSettings);
			}
		}

		private static void PrintPages(string title, IList<Worksheet> pages, bool printToFile, string fileName, ReportLog.ReportLog log)
		{
			if (!printToFile || string.IsNullOrEmpty(fileName))
			{
				log.Add(LogItemType.FatalError, "There is no printer on this machine: print to a file (PrinterSettings.PrintToFile and PrintFileName).");
				return;
			}

			try
			{
				PlainReportWriter.WritePostScript(fileName, title, pages);
				log.Add(LogItemType.Info, $"Printed {pages.Count} page(s) of {title} to {fileName}.");
			}
			catch (Exception error) when (error is IOException || error is UnauthorizedAccessException)
			{
				log.Add(LogItemType.FatalError, $"Could not print to {fileName}: {error.Message}");
			}
		}
	}

	public class BatchExportEngine
	{
		private readonly Func<IInjection, IEnumerable<string>>[] m_SheetsToExport = new Func<IInjection, IEnumerable<string>>[7];

		public BatchExportEngine()
		{
		}

		/// <summary>One selection of the sheets to export for each format: PDF, Excel, text, GAML, AnDI, raw, cmbx.</summary>
		public BatchExportEngine(Func<IInjection, IEnumerable<string>> pdf, Func<IInjection, IEnumerable<string>> excel, Func<IInjection, IEnumerable<string>> text,
			Func<IInjection, IEnumerable<string>> gaml, Func<IInjection, IEnumerable<string>> andi, Func<IInjection, IEnumerable<string>> raw, Func<IInjection, IEnumerable<string>> cmbx)
		{
			m_SheetsToExport = new[] { pdf, excel, text, gaml, andi, raw, cmbx };
		}

		public ReportLog.ReportLog Log { get; } = new ReportLog.ReportLog();

		public void Export(IReportDefinition definition, BatchReportInjectionCollection injections, string channel, IExportSettings settings, BatchMode mode)
		{
			var formats = new (bool Enabled, ExportParameters Parameters, Action<string, string, IList<Worksheet>> Write, string Name)[]
			{
				(settings.ExportResultsToPDF, settings.PDFResultParameters, PlainReportWriter.WritePdf, "PDF"),
				(settings.ExportResultsToExcel, settings.ExcelResultParameters, PlainReportWriter.WriteSpreadsheetMl, "Excel"),
				(settings.ExportResultsToText, settings.TextResultParameters, PlainReportWriter.WriteText, "text"),
				(settings.ExportResultsToGAML, settings.GAMLExportParameters, PlainReportWriter.WriteGaml, "GAML"),
				(settings.ExportResultsToAnDI, settings.AnDIExportParameters, PlainReportWriter.WriteNetCdf, "AnDI"),
				(settings.ExportDataToRaw, settings.RawFormatExportParameters, PlainReportWriter.WriteText, "raw"),
				(settings.ExportResultsToCmbx, settings.CmbxExportParameters, PlainReportWriter.WriteZip, "cmbx"),
			};
			for (int i = 0; i < formats.Length; i++)
			{
				if (formats[i].Enabled)
				{
					List<Worksheet> pages = BatchRenderer.Render(definition, injections, channel, m_SheetsToExport[i], Log);
					Write(formats[i].Name, Path.Combine(settings.Location ?? string.Empty, settings.DirectoryFormula ?? string.Empty, formats[i].Parameters.FileNameFormula ?? string.Empty),
						definition.DataItem.Name, pages, formats[i].Write);
				}
			}

			if (settings.ExportRawDataToText)
			{
				Log.Add(LogItemType.Error, "Raw data are not exported to text: the injections hold no raw data here.");
			}

			if (settings.CallExternalProgram)
			{
				Log.Add(LogItemType.Error, "No external program is called after an export on this machine.");
			}
		}

		public void Export(IElectronicReportDefinition definition, string fileName)
		{
			Write("PDF", fileName, definition.Name, definition.Pages, PlainReportWriter.WritePdf);
		}

		private void Write(string format, string fileName, string title, IList<Worksheet> pages, Action<string, string, IList<Worksheet>> write)
		{
			if (string.IsNullOrEmpty(Path.GetFileName(fileName)))
			{
				Log.Add(LogItemType.FatalError, $"No file name for the {format} export.");
				return;
			}

			try
			{
				write(fileName, title, pages);
				Log.Add(LogItemType.Info, $"Exported {pages.Count} page(s) to {format} file {fileName}.");
			}
			catch (Exception error) when (error is IOException || error is UnauthorizedAccessException)
			{
				Log.Add(LogItemType.FatalError, $"Could not write {fileName}: {error.Message}");
			}
		}
	}

	/// <summary>Writes evaluated sheets in the plainest real form of each format.</summary>
	internal static class PlainReportWriter
	{
		private static readonly Encoding s_Latin1 = Encoding.GetEncoding("ISO-8859-1");

		/// <summary>The lines of a page: its headers, name, rows (columns separated by " | ") and footers.</summary>
		private static IEnumerable<string> Lines(Worksheet page)
		{
			var setup = page.PageSetup;
			var header = string.Join("  ", new[] { setup.LeftHeader, setup.CenterHeader, setup.RightHeader }.Select(Plain).Where(t => t.Length > 0));
			if (header.Length > 0)
			{
				yield return header;
			}

			yield return page.Name;
			foreach (var row in page.TextRows())
			{
				yield return string.Join(" | ", row).TrimEnd(' ', '|');
			}

			var footer = string.Join("  ", new[] { setup.LeftFooter, setup.CenterFooter, setup.RightFooter }.Select(Plain).Where(t => t.Length > 0));
			if (footer.Length > 0)
			{
				yield return footer;
			}
		}

		private static string Plain(string headerFooter)
		{
			HeaderFooterParser.ReadFontAndText(headerFooter, out var font, out var text);
			font?.Dispose();
			return text;
		}

		private static string Latin1(string text) => new string(text.Select(c => c > 255 ? '?' : c).ToArray());

		/// <summary>A PDF 1.4 file: one page per sheet, the lines in Courier.</summary>
		public static void WritePdf(string fileName, string title, IList<Worksheet> pages)
		{
			var objects = new List<string> { "<< /Type /Catalog /Pages 2 0 R >>", null, "<< /Type /Font /Subtype /Type1 /BaseFont /Courier /Encoding /WinAnsiEncoding >>" };
			var kids = new List<int>();
			foreach (var page in pages.DefaultIfEmpty(new Worksheet(title)))
			{
				var content = new StringBuilder("BT /F1 10 Tf 12 TL 40 800 Td\n");
				foreach (var line in Lines(page).Take(64))
				{
					content.Append('(').Append(Latin1(line).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") Tj T*\n");
				}

				content.Append("ET");
				objects.Add($"<< /Length {s_Latin1.GetByteCount(content.ToString())} >>\nstream\n{content}\nendstream");
				objects.Add($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents {objects.Count} 0 R >>");
				kids.Add(objects.Count);
			}

			objects[1] = $"<< /Type /Pages /Kids [{string.Join(" ", kids.Select(k => k + " 0 R"))}] /Count {kids.Count} >>";
			using (var stream = File.Create(fileName))
			{
				var offsets = new List<long>();
				void Put(string text)
				{
					byte[] bytes = s_Latin1.GetBytes(text);
					stream.Write(bytes, 0, bytes.Length);
				}

				Put("%PDF-1.4\n");
				for (int i = 0; i < objects.Count; i++)
				{
					offsets.Add(stream.Position);
					Put($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
				}

				long xref = stream.Position;
				Put($"xref\n0 {objects.Count + 1}\n0000000000 65535 f \n");
				foreach (long offset in offsets)
				{
					Put(offset.ToString("D10", CultureInfo.InvariantCulture) + " 00000 n \n");
				}

				Put($"trailer\n<< /Size {objects.Count + 1} /Root 1 0 R /Info << /Title ({Latin1(title)}) >> >>\nstartxref\n{xref}\n%%EOF\n");
			}
		}

		/// <summary>What a printer gets: PostScript, one page per sheet in Courier (Latin-1).</summary>
		public static void WritePostScript(string fileName, string title, IList<Worksheet> pages)
		{
			var text = new StringBuilder("%!PS-Adobe-3.0\n%%Title: " + Latin1(title) + "\n%%Pages: " + pages.Count + "\n%%EndComments\n");
			text.Append("/Courier findfont dup length dict begin {1 index /FID ne {def} {pop pop} ifelse} forall /Encoding ISOLatin1Encoding def currentdict end /Courier-Latin1 exch definefont pop\n");
			for (int i = 0; i < pages.Count; i++)
			{
				text.Append($"%%Page: {i + 1} {i + 1}\n/Courier-Latin1 findfont 10 scalefont setfont\n");
				int y = 800;
				foreach (var line in Lines(pages[i]).Take(64))
				{
					text.Append($"40 {y} moveto (").Append(Latin1(line).Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)")).Append(") show\n");
					y -= 12;
				}

				text.Append("showpage\n");
			}

			text.Append("%%EOF\n");
			File.WriteAllText(fileName, text.ToString(), s_Latin1);
		}

		/// <summary>Tab-separated text: each page's name in brackets, then its rows.</summary>
		public static void WriteText(string fileName, string title, IList<Worksheet> pages)
		{
			var text = new StringBuilder();
			foreach (var page in pages)
			{
				text.Append('[').Append(page.Name).Append("]\r\n");
				foreach (var row in page.TextRows())
				{
					text.Append(string.Join("\t", row)).Append("\r\n");
				}

				text.Append("\r\n");
			}

			File.WriteAllText(fileName, text.ToString(), Encoding.UTF8);
		}

		/// <summary>An Excel XML spreadsheet (SpreadsheetML 2003): one worksheet per page, numbers as numbers.</summary>
		public static void WriteSpreadsheetMl(string fileName, string title, IList<Worksheet> pages)
		{
			const string ss = "urn:schemas-microsoft-com:office:spreadsheet";
			using (var writer = XmlWriter.Create(fileName, new XmlWriterSettings { Indent = true }))
			{
				writer.WriteStartDocument();
				writer.WriteProcessingInstruction("mso-application", "progid=\"Excel.Sheet\"");
				writer.WriteStartElement("Workbook", ss);
				writer.WriteAttributeString("xmlns", "ss", null, ss);
				var names = new HashSet<string>();
				foreach (var page in pages)
				{
					string name = new string(page.Name.Where(c => "[]:*?/\\".IndexOf(c) < 0).ToArray());
					name = name.Length > 28 ? name.Substring(0, 28) : name;
					for (int n = 2; !names.Add(name); n++)
					{
						name = name.Substring(0, Math.Min(name.Length, 26)) + "~" + n;
					}

					writer.WriteStartElement("Worksheet", ss);
					writer.WriteAttributeString("Name", ss, name);
					writer.WriteStartElement("Table", ss);
					for (int row = 1; row <= page.LastRow; row++)
					{
						writer.WriteStartElement("Row", ss);
						for (int column = 1; column <= page.LastColumn; column++)
						{
							SpreadsheetCell cell = page.GetCell(row, column);
							writer.WriteStartElement("Cell", ss);
							writer.WriteStartElement("Data", ss);
							bool number = cell.ValueType == CellValueType.Number && !(cell.Value is DateTime);
							writer.WriteAttributeString("Type", ss, number ? "Number" : "String");
							writer.WriteString(number ? Convert.ToDouble(cell.Value, CultureInfo.InvariantCulture).ToString("R", CultureInfo.InvariantCulture) : cell.Text);
							writer.WriteEndElement();
							writer.WriteEndElement();
						}

						writer.WriteEndElement();
					}

					writer.WriteEndElement();
					writer.WriteEndElement();
				}

				writer.WriteEndElement();
			}
		}

		/// <summary>A GAML document: an experiment per page, a parameter per filled cell.</summary>
		public static void WriteGaml(string fileName, string title, IList<Worksheet> pages)
		{
			using (var writer = XmlWriter.Create(fileName, new XmlWriterSettings { Indent = true }))
			{
				writer.WriteStartElement("GAML");
				writer.WriteAttributeString("version", "1.20");
				writer.WriteAttributeString("name", title);
				foreach (var page in pages)
				{
					writer.WriteStartElement("experiment");
					writer.WriteAttributeString("name", page.Name);
					foreach (var cell in page.Cells.Where(c => c.Value.Value != null))
					{
						writer.WriteStartElement("parameter");
						writer.WriteAttributeString("group", "report");
						writer.WriteAttributeString("name", CellAddress.Format(cell.Key.Item1, cell.Key.Item2));
						writer.WriteAttributeString("label", cell.Value.Formula ?? string.Empty);
						writer.WriteString(cell.Value.Text);
						writer.WriteEndElement();
					}

					writer.WriteEndElement();
				}

				writer.WriteEndElement();
			}
		}

		/// <summary>An AnDI (netCDF classic) file: no dimensions or variables; the title and every filled cell as global text attributes.</summary>
		public static void WriteNetCdf(string fileName, string title, IList<Worksheet> pages)
		{
			var attributes = new List<KeyValuePair<string, string>> { new KeyValuePair<string, string>("experiment_title", title) };
			for (int i = 0; i < pages.Count; i++)
			{
				attributes.AddRange(pages[i].Cells.Where(c => c.Value.Value != null).Select(c =>
					new KeyValuePair<string, string>($"page{i + 1}_{CellAddress.Format(c.Key.Item1, c.Key.Item2)}", c.Value.Text)));
			}

			using (var writer = new BinaryWriter(File.Create(fileName)))
			{
				void Int(int value) => writer.Write(BitConverter.GetBytes(value).Reverse().ToArray());
				void Text(string value)
				{
					byte[] bytes = Encoding.UTF8.GetBytes(value);
					Int(bytes.Length);
					writer.Write(bytes);
					writer.Write(new byte[(4 - bytes.Length % 4) % 4]);
				}

				writer.Write(Encoding.ASCII.GetBytes("CDF"));
				writer.Write((byte)1);
				Int(0);
				Int(0);
				Int(0);
				Int(12);
				Int(attributes.Count);
				foreach (var attribute in attributes)
				{
					Text(attribute.Key);
					Int(2);
					Text(attribute.Value);
				}

				Int(0);
				Int(0);
			}
		}

		/// <summary>A ZIP archive holding each page as tab-separated text.</summary>
		public static void WriteZip(string fileName, string title, IList<Worksheet> pages)
		{
			using (var archive = new ZipArchive(File.Create(fileName), ZipArchiveMode.Create))
			{
				for (int i = 0; i < pages.Count; i++)
				{
					using (var writer = new StreamWriter(archive.CreateEntry($"{i + 1:D3}.txt").Open(), Encoding.UTF8))
					{
						writer.WriteLine(pages[i].Name);
						foreach (var row in pages[i].TextRows())
						{
							writer.WriteLine(string.Join("\t", row));
						}
					}
				}
			}
		}
	}
}
