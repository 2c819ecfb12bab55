// Stand-in for the host's spreadsheet component (Dionex.Common.Controls.SpreadsheetControl: the FormulaOne
// spreadsheet, its workbook and its side-by-side activation context): a plain in-memory workbook of sheets whose
// cells hold values or formulas, with the page setup's header and footer texts. Rows and columns count from 1;
// the workbook shows one sheet at a time (its active sheet). The activation scope only counts its nesting.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Dionex.Common.Controls.SpreadsheetControl
{
	/// <summary>The kind of value a cell holds.</summary>
	public enum CellValueType { Empty, Number, Text, Logical, Error }

	public class SpreadsheetCell
	{
		/// <summary>The formula with its leading '='; null for a cell holding a value.</summary>
		public string Formula { get; set; }

		/// <summary>True for a report formula, which the report definition evaluates; false for a spreadsheet formula.</summary>
		public bool IsReportFormula { get; set; }

		public object Value { get; set; }

		public string NumberFormat { get; set; }

		public SpreadsheetCell Clone() => (SpreadsheetCell)MemberwiseClone();

		public CellValueType ValueType =>
			Value == null ? CellValueType.Empty : Value is bool ? CellValueType.Logical : Value is Exception ? CellValueType.Error : Value is string ? CellValueType.Text : CellValueType.Number;

		public string Text
		{
			get
			{
				switch (Value)
				{
					case null:
						return string.Empty;
					case Exception error:
						return "#ERROR: " + error.Message;
					case DateTime time:
						return time.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
					case string text:
						return text;
					case bool flag:
						return flag ? "TRUE" : "FALSE";
					default:
						double number = Convert.ToDouble(Value, CultureInfo.InvariantCulture);
						return string.IsNullOrEmpty(NumberFormat) ? number.ToString("G", CultureInfo.InvariantCulture) : number.ToString(NumberFormat, CultureInfo.InvariantCulture);
				}
			}
		}
	}

	/// <summary>The page setup of a sheet: header and footer texts as stored (with their font codes).</summary>
	public class SpreadsheetPageSetup
	{
		public string LeftHeader { get; set; }

		public string CenterHeader { get; set; }

		public string RightHeader { get; set; }

		public string LeftFooter { get; set; }

		public string CenterFooter { get; set; }

		public string RightFooter { get; set; }

		public SpreadsheetPageSetup Clone() => (SpreadsheetPageSetup)MemberwiseClone();
	}

	public class Worksheet
	{
		private readonly Dictionary<Tuple<int, int>, SpreadsheetCell> m_Cells = new Dictionary<Tuple<int, int>, SpreadsheetCell>();

		public Worksheet(string name)
		{
			Name = name;
		}

		public string Name { get; set; }

		public bool Protected { get; set; }

		public SpreadsheetPageSetup PageSetup { get; set; } = new SpreadsheetPageSetup();

		public IEnumerable<KeyValuePair<Tuple<int, int>, SpreadsheetCell>> Cells => m_Cells.OrderBy(c => c.Key.Item1).ThenBy(c => c.Key.Item2);

		public int LastRow => m_Cells.Count == 0 ? 0 : m_Cells.Keys.Max(k => k.Item1);

		public int LastColumn => m_Cells.Count == 0 ? 0 : m_Cells.Keys.Max(k => k.Item2);

		/// <summary>The cell at row and column (from 1); an empty cell when nothing is there.</summary>
		public SpreadsheetCell GetCell(int row, int column)
		{
			return m_Cells.TryGetValue(Tuple.Create(row, column), out SpreadsheetCell cell) ? cell : new SpreadsheetCell();
		}

		public void SetCell(int row, int column, SpreadsheetCell cell)
		{
			if (row < 1 || column < 1)
			{
				throw new ArgumentOutOfRangeException(row < 1 ? "row" : "column", "Rows and columns count from 1.");
			}

			m_Cells[Tuple.Create(row, column)] = cell;
		}

		public Worksheet Clone()
		{
			var copy = new Worksheet(Name) { Protected = Protected, PageSetup = PageSetup.Clone() };
			foreach (var cell in m_Cells)
			{
				copy.m_Cells.Add(cell.Key, cell.Value.Clone());
			}

			return copy;
		}

		/// <summary>Rows of cell texts, from row 1 and column 1 to the last used ones.</summary>
		public IEnumerable<string[]> TextRows()
		{
			for (int row = 1; row <= LastRow; row++)
			{
				yield return Enumerable.Range(1, LastColumn).Select(column => GetCell(row, column).Text).ToArray();
			}
		}
	}

	/// <summary>A workbook: its sheets, of which it shows the active one.</summary>
	public class Workbook
	{
		public List<Worksheet> Sheets { get; } = new List<Worksheet>();

		public Worksheet ActiveSheet { get; set; }

		public int LastRow => ActiveSheet?.LastRow ?? 0;

		public int LastColumn => ActiveSheet?.LastColumn ?? 0;

		public SpreadsheetPageSetup PageSetup => ActiveSheet?.PageSetup;

		public SpreadsheetCell GetCell(int row, int column) => ActiveSheet.GetCell(row, column);

		public void SetCell(int row, int column, SpreadsheetCell cell) => ActiveSheet.SetCell(row, column, cell);
	}

	public class FormulaOneSpreadsheet : IDisposable
	{
		public Workbook Workbook { get; private set; } = new Workbook();

		public void Dispose()
		{
			Workbook = null;
		}
	}

	/// <summary>The activation context the spreadsheet component's calls run in; here it counts how deep the scopes nest.</summary>
	public sealed class FormulaOneSideBySideActivationContextScope : IDisposable
	{
		[ThreadStatic]
		private static int s_Depth;

		private bool m_Disposed;

		public FormulaOneSideBySideActivationContextScope()
		{
			s_Depth++;
		}

		public static bool IsActive => s_Depth > 0;

		public void Dispose()
		{
			if (!m_Disposed)
			{
				m_Disposed = true;
				s_Depth--;
			}
		}
	}
}
