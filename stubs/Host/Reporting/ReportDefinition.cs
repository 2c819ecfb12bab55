// Stand-in for the host's report definitions: the report template item of the data layer
// (Dionex.Chromeleon.Data.ReportDefinitionItem with its sheets and print/export settings, read from the data
// folder) and the electronic report item, and the report definition the layout and batch reporting work on
// (Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition.*): its sheets shown by the spreadsheet
// component, and Render, which evaluates every report-formula cell with the formula engine for the sample and
// channel of its data-presentation context.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Brimerel.Luna.ReportProcessing.Interfaces.Chromeleon.DataAccess;
using Dionex.Chromeleon.Data;
using Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;
using Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
using Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections;
using Dionex.Common.Controls.SpreadsheetControl;
using Dionex.Common.ReportFormula;
using ReportContext = Dionex.Chromeleon.Evaluation.ReportCategories.ReportDefinition.ReportDefinitionReportContext;

namespace Dionex.Chromeleon.Data
{
	public partial class ReportDefinitionItem
	{
		public List<Worksheet> Sheets { get; private set; } = new List<Worksheet>();

		public PrintSettings PrintSettings { get; private set; } = new PrintSettings();

		public ExportSettings ExportSettings { get; private set; } = new ExportSettings();

		/// <summary>Marks the template as changed (a change kept by the data vault).</summary>
		public void ForceChanged()
		{
			Change(() => { });
		}

		protected override void CopyState(DataItem original)
		{
			var source = (ReportDefinitionItem)original;
			Sheets = source.Sheets.Select(s => s.Clone()).ToList();
			PrintSettings = (PrintSettings)source.PrintSettings.Clone();
			ExportSettings = (ExportSettings)source.ExportSettings.Clone();
		}

		/// <summary>
		/// A template of the data folder: &lt;reportTemplate name=""&gt; with &lt;print toFile="" file=""/&gt;,
		/// &lt;export location="" pdf="file" excel="" text="" .../&gt; and sheets &lt;sheet name="" protected="" centerHeader=""...&gt;
		/// of cells &lt;cell address="B2" value="text" | number="1.5" | formula="seq.name" format="0.00"/&gt;.
		/// </summary>
		public static ReportDefinitionItem Read(XElement element)
		{
			var item = new ReportDefinitionItem((string)element.Attribute("name"));
			var print = element.Element("print");
			if (print != null)
			{
				item.PrintSettings.PrintToFile = (bool?)print.Attribute("toFile") ?? false;
				item.PrintSettings.PrintFileName = (string)print.Attribute("file");
			}

			var export = element.Element("export");
			if (export != null)
			{
				item.ExportSettings.Location = (string)export.Attribute("location") ?? string.Empty;
				foreach (var format in item.ExportSettings.Formats)
				{
					string file = (string)export.Attribute(format.Key);
					format.Value.Enabled = !string.IsNullOrEmpty(file);
					format.Value.Parameters.FileNameFormula = file ?? string.Empty;
				}
			}

			foreach (var sheetElement in element.Elements("sheet"))
			{
				var sheet = new Worksheet((string)sheetElement.Attribute("name")) { Protected = (bool?)sheetElement.Attribute("protected") ?? false };
				sheet.PageSetup.LeftHeader = (string)sheetElement.Attribute("leftHeader");
				sheet.PageSetup.CenterHeader = (string)sheetElement.Attribute("centerHeader");
				sheet.PageSetup.RightHeader = (string)sheetElement.Attribute("rightHeader");
				sheet.PageSetup.LeftFooter = (string)sheetElement.Attribute("leftFooter");
				sheet.PageSetup.CenterFooter = (string)sheetElement.Attribute("centerFooter");
				sheet.PageSetup.RightFooter = (string)sheetElement.Attribute("rightFooter");
				foreach (var cellElement in sheetElement.Elements("cell"))
				{
					var cell = new SpreadsheetCell { NumberFormat = (string)cellElement.Attribute("format") };
					string formula = (string)cellElement.Attribute("formula");
					if (formula != null)
					{
						cell.Formula = "=" + formula;
						cell.IsReportFormula = true;
					}
					else
					{
						cell.Value = (double?)cellElement.Attribute("number") ?? (object)(string)cellElement.Attribute("value");
					}

					int[] address = CellAddress.Parse((string)cellElement.Attribute("address"));
					sheet.SetCell(address[0], address[1], cell);
				}

				item.Sheets.Add(sheet);
			}

			return item;
		}
	}

	public partial interface IElectronicReport
	{
		/// <summary>The frozen pages: the evaluated sheets of each injection.</summary>
		IList<Worksheet> Pages { get; }
	}

	/// <summary>An electronic report: the evaluated sheets of a sequence's report, frozen when it was made.</summary>
	public class ElectronicReport : DataItem, IElectronicReport
	{
		public ElectronicReport(string name, IEnumerable<Worksheet> pages) : base(name)
		{
			Pages = pages.ToList();
		}

		public IList<Worksheet> Pages { get; private set; }

		protected override void CopyState(DataItem original)
		{
			Pages = ((ElectronicReport)original).Pages.Select(p => p.Clone()).ToList();
		}
	}

	public partial interface ISequence
	{
		void LockRecursive();

		bool TryReleaseRecursiveLock();
	}

	public partial class Sequence
	{
		private int m_RecursiveLocks;

		/// <summary>True while a client holds the sequence with its children for an operation that reads them all.</summary>
		public bool IsRecursivelyLocked => m_RecursiveLocks > 0;

		public void LockRecursive()
		{
			m_RecursiveLocks++;
		}

		public bool TryReleaseRecursiveLock()
		{
			if (m_RecursiveLocks == 0)
			{
				return false;
			}

			m_RecursiveLocks--;
			return true;
		}
	}

	/// <summary>Cell addresses in A1 notation: "B3" is row 3, column 2.</summary>
	public static class CellAddress
	{
		public static int[] Parse(string address)
		{
			Match match = Regex.Match(address ?? string.Empty, "^([A-Za-z]+)([0-9]+)$");
			if (!match.Success)
			{
				throw new FormatException($"'{address}' is no cell address.");
			}

			int column = match.Groups[1].Value.ToUpperInvariant().Aggregate(0, (sum, c) => sum * 26 + c - 'A' + 1);
			return new[] { int.Parse(match.Groups[2].Value, CultureInfo.InvariantCulture), column };
		}

		public static string Format(int row, int column)
		{
			string letters = string.Empty;
			for (int c = column; c > 0; c = (c - 1) / 26)
			{
				letters = (char)('A' + (c - 1) % 26) + letters;
			}

			return letters + row.ToString(CultureInfo.InvariantCulture);
		}
	}
}

namespace Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings
{
	public enum BatchMode { Custom, Automatic }

	public interface IPrintSettings : ICloneable
	{
		bool CreateElectronicReport { get; set; }

		bool PrintToFile { get; set; }

		string PrintFileName { get; set; }

		short Copies { get; set; }

		PrinterSettings ReadPrinterSettings();

		void WritePrinterSettings(PrinterSettings printerSettings);
	}

	/// <summary>The printer a report goes to. There is no printer on this machine: a report is printed to a file.</summary>
	public class PrintSettings : IPrintSettings
	{
		public bool CreateElectronicReport { get; set; }

		public bool PrintToFile { get; set; }

		public string PrintFileName { get; set; }

		public short Copies { get; set; } = 1;

		public PrinterSettings ReadPrinterSettings()
		{
			return new PrinterSettings { PrintToFile = PrintToFile, PrintFileName = PrintFileName ?? string.Empty, Copies = Copies };
		}

		public void WritePrinterSettings(PrinterSettings printerSettings)
		{
			PrintToFile = printerSettings.PrintToFile;
			PrintFileName = printerSettings.PrintFileName;
			Copies = printerSettings.Copies;
		}

		public object Clone() => MemberwiseClone();
	}

	public class ExportParameters
	{
		public string FileNameFormula { get; set; } = string.Empty;
	}

	public class ExportFormat
	{
		public bool Enabled { get; set; }

		public ExportParameters Parameters { get; set; } = new ExportParameters();
	}

	public interface IExportSettings : ICloneable
	{
		bool ExportRawDataToText { get; set; }
		bool ExportResultsToText { get; set; }
		bool ExportResultsToPDF { get; set; }
		bool ExportResultsToExcel { get; set; }
		bool ExportResultsToGAML { get; set; }
		bool ExportResultsToAnDI { get; set; }
		bool ExportDataToRaw { get; set; }
		bool ExportResultsToCmbx { get; set; }
		bool CallExternalProgram { get; set; }
		string Location { get; set; }
		string DirectoryFormula { get; set; }
		ExportParameters TextResultParameters { get; }
		ExportParameters RawDataTextParameters { get; }
		ExportParameters PDFResultParameters { get; }
		ExportParameters ExcelResultParameters { get; }
		ExportParameters GAMLExportParameters { get; }
		ExportParameters AnDIExportParameters { get; }
		ExportParameters RawFormatExportParameters { get; }
		ExportParameters CmbxExportParameters { get; }
	}

	/// <summary>The formats a report is exported to, by the name the data folder gives them, each with its file name.</summary>
	public class ExportSettings : IExportSettings
	{
		public ExportSettings()
		{
			Formats = new Dictionary<string, ExportFormat>();
			foreach (var name in new[] { "rawText", "text", "pdf", "excel", "gaml", "andi", "raw", "cmbx" })
			{
				Formats.Add(name, new ExportFormat());
			}
		}

		public IDictionary<string, ExportFormat> Formats { get; private set; }

		public bool ExportRawDataToText { get => Formats["rawText"].Enabled; set => Formats["rawText"].Enabled = value; }
		public bool ExportResultsToText { get => Formats["text"].Enabled; set => Formats["text"].Enabled = value; }
		public bool ExportResultsToPDF { get => Formats["pdf"].Enabled; set => Formats["pdf"].Enabled = value; }
		public bool ExportResultsToExcel { get => Formats["excel"].Enabled; set => Formats["excel"].Enabled = value; }
		public bool ExportResultsToGAML { get => Formats["gaml"].Enabled; set => Formats["gaml"].Enabled = value; }
		public bool ExportResultsToAnDI { get => Formats["andi"].Enabled; set => Formats["andi"].Enabled = value; }
		public bool ExportDataToRaw { get => Formats["raw"].Enabled; set => Formats["raw"].Enabled = value; }
		public bool ExportResultsToCmbx { get => Formats["cmbx"].Enabled; set => Formats["cmbx"].Enabled = value; }
		public bool CallExternalProgram { get; set; }
		public string Location { get; set; } = string.Empty;
		public string DirectoryFormula { get; set; } = string.Empty;
		public ExportParameters RawDataTextParameters => Formats["rawText"].Parameters;
		public ExportParameters TextResultParameters => Formats["text"].Parameters;
		public ExportParameters PDFResultParameters => Formats["pdf"].Parameters;
		public ExportParameters ExcelResultParameters => Formats["excel"].Parameters;
		public ExportParameters GAMLExportParameters => Formats["gaml"].Parameters;
		public ExportParameters AnDIExportParameters => Formats["andi"].Parameters;
		public ExportParameters RawFormatExportParameters => Formats["raw"].Parameters;
		public ExportParameters CmbxExportParameters => Formats["cmbx"].Parameters;

		public object Clone()
		{
			var copy = (ExportSettings)MemberwiseClone();
			copy.Formats = Formats.ToDictionary(f => f.Key, f => new ExportFormat { Enabled = f.Value.Enabled, Parameters = new ExportParameters { FileNameFormula = f.Value.Parameters.FileNameFormula } });
			return copy;
		}
	}
}

namespace Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections
{
	public interface ISheetDescriptionCollection : IEnumerable<ISheetDescription>
	{
	}

	public class SheetDescriptionCollection : List<ISheetDescription>, ISheetDescriptionCollection
	{
	}
}

namespace Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition
{
	[Flags]
	public enum RenderOptions { None = 0, Exact = 1, ForceRefresh = 2 }

	public interface IReportDefinition : IDisposable, ICloneable
	{
		ReportDefinitionItem DataItem { get; }

		DataPresentationEnvironment Environment { get; }

		ISheetDescriptionCollection SheetCollection { get; }

		ISheetDescription CurrentSheet { get; set; }

		/// <summary>The workbook that shows the sheets.</summary>
		Workbook Renderer { get; set; }

		IPrintSettings PrintSettings { get; }

		IExportSettings ExportSettings { get; }

		bool IsModified { get; }

		void Render(RenderOptions options);

		void SaveToCache();
	}

	public interface ISheetDescription
	{
		string Name { get; }

		bool Protected { get; }

		bool IsModified { get; set; }

		IReportDefinition Parent { get; }

		/// <summary>The parent's workbook, showing its current sheet.</summary>
		Workbook Renderer { get; }

		/// <summary>The sheet in its parent's workbook.</summary>
		Worksheet Sheet { get; }
	}

	public class SheetDescription : ISheetDescription
	{
		public SheetDescription(IReportDefinition parent, Worksheet sheet)
		{
			Parent = parent;
			Sheet = sheet;
		}

		public string Name => Sheet.Name;

		public bool Protected => Sheet.Protected;

		public bool IsModified { get; set; }

		public IReportDefinition Parent { get; }

		public Workbook Renderer => Parent.Renderer;

		public Worksheet Sheet { get; }
	}

	/// <summary>A report template's definition: its sheets in a workbook, settings and the context it is rendered in.</summary>
	public class ReportDefinitionDocument : IReportDefinition
	{
		private readonly List<Worksheet> m_Sheets;
		private readonly SheetDescriptionCollection m_Descriptions = new SheetDescriptionCollection();
		private Workbook m_Renderer;

		public ReportDefinitionDocument(ReportDefinitionItem item, DataPresentationEnvironment environment, IEnumerable<Worksheet> sheets, PrintSettings printSettings, ExportSettings exportSettings)
		{
			DataItem = item;
			Environment = environment;
			m_Sheets = sheets.Select(s => s.Clone()).ToList();
			m_Descriptions.AddRange(m_Sheets.Select(s => (ISheetDescription)new SheetDescription(this, s)));
			PrintSettings = printSettings;
			ExportSettings = exportSettings;
		}

		public ReportDefinitionItem DataItem { get; }

		public DataPresentationEnvironment Environment { get; }

		public ISheetDescriptionCollection SheetCollection => m_Descriptions;

		public IPrintSettings PrintSettings { get; }

		public IExportSettings ExportSettings { get; }

		public bool IsModified => m_Descriptions.Any(d => d.IsModified);

		/// <summary>Setting a workbook shows this definition's sheets in it, the first one current.</summary>
		public Workbook Renderer
		{
			get => m_Renderer;
			set
			{
				m_Renderer = value;
				value.Sheets.Clear();
				value.Sheets.AddRange(m_Sheets);
				value.ActiveSheet = m_Sheets.FirstOrDefault();
			}
		}

		public ISheetDescription CurrentSheet
		{
			get => m_Descriptions.FirstOrDefault(d => d.Sheet == m_Renderer?.ActiveSheet);
			set => m_Renderer.ActiveSheet = value.Sheet;
		}

		/// <summary>Evaluates every report-formula cell for the sample, sequence and channel of the environment's context.</summary>
		public void Render(RenderOptions options)
		{
			var helper = new DataPresentationContextHelper(Environment.Context);
			IInjection sample = helper.CurrentSample;
			IReportRecordSource source = helper.CurrentSequence ?? helper.CurrentInjectionQuery ?? sample?.Parent as ISequence;
			SequenceRecord sequence = source?.ToReportRecord();
			InjectionRecord injection = sample == null ? null
				: sequence?.Injections.OfType<ItemInjectionRecord>().FirstOrDefault(i => i.Item == sample) ?? ReportRecords.ToReportRecord(sample, 1);
			var context = new ReportContext(sequence, injection, helper.CurrentChannelName, null);
			foreach (var cell in m_Sheets.SelectMany(s => s.Cells).Select(c => c.Value).Where(c => c.IsReportFormula))
			{
				ReportValue value = new ReportFormula(cell.Formula.Substring(1)).ComputeResult(context);
				cell.Value = value.IsError ? value.ErrorValue : value.Value;
			}
		}

		/// <summary>Keeps the sheets in the template item.</summary>
		public void SaveToCache()
		{
			DataItem.Sheets.Clear();
			DataItem.Sheets.AddRange(m_Sheets.Select(s => s.Clone()));
			foreach (var description in m_Descriptions)
			{
				description.IsModified = false;
			}
		}

		/// <summary>A copy with its own sheets (as they are now), settings and environment.</summary>
		public object Clone()
		{
			return new ReportDefinitionDocument(DataItem, new DataPresentationEnvironment(), m_Sheets, (PrintSettings)PrintSettings.Clone(), (ExportSettings)ExportSettings.Clone());
		}

		public void Dispose()
		{
			m_Renderer = null;
		}
	}

	/// <summary>Header and footer texts as the spreadsheet keeps them: &amp;"Font,Style"&amp;Size before the text.</summary>
	public static class HeaderFooterParser
	{
		private static readonly Regex s_FontCode = new Regex("^&\"([^\",]+),([^\"]*)\"&([0-9]+)");

		public static void ReadFontAndText(string stored, out Font font, out string text)
		{
			font = null;
			text = stored ?? string.Empty;
			Match match = s_FontCode.Match(text);
			if (match.Success)
			{
				var style = (FontStyle)Enum.Parse(typeof(FontStyle), match.Groups[2].Value.Length == 0 ? "Regular" : match.Groups[2].Value);
				font = new Font(match.Groups[1].Value, float.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture), style);
				text = text.Substring(match.Length);
			}
		}

		public static string FormatFrom(string text, Font font)
		{
			return font == null ? text : string.Format(CultureInfo.InvariantCulture, "&\"{0},{1}\"&{2}{3}", font.Name, font.Style, (int)font.SizeInPoints, text);
		}
	}
}

namespace Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities
{
	using Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition;

	public static class ReportDefinitionFactory
	{
		/// <summary>The definition of a report template item, shown in the workbook.</summary>
		public static IReportDefinition CreateReportDefinition(Dionex.Chromeleon.Data.IReportDefinition adaptee, DataPresentationEnvironment environment, object options, Workbook workbook)
		{
			var item = (ReportDefinitionItem)adaptee;
			var definition = new ReportDefinitionDocument(item, environment, item.Sheets, (PrintSettings)item.PrintSettings.Clone(), (ExportSettings)item.ExportSettings.Clone());
			definition.Renderer = workbook;
			return definition;
		}
	}
}
