// Stand-in for the host's report-layout editor side (Brimerel.Luna.ReportLayout.*): a plain report sheet
// of cells, where a cell may hold a report variable (formula, fixed channel, fixed component) and every
// cell has a number format, alignment and font style; and the interactors through which views change it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Brimerel.Luna.ReportLayout.Interactors;
using Brimerel.Luna.ReportLayout.Interfaces;
using Brimerel.Luna.ReportLayout.Interfaces.Chromeleon.EventArgs;
using Brimerel.Luna.ReportLayout.Interfaces.Chromeleon.Interactors.ReportVariables;
using Brimerel.Luna.ReportLayout.Interfaces.EventArgs;
using Brimerel.Luna.ReportLayout.Interfaces.Extensions;
using Brimerel.Luna.ReportLayout.Interfaces.Interactors;
using Dionex.Common.ReportFormula;

namespace Brimerel.Luna.ReportLayout.Interfaces.EventArgs
{
	public class CellObjectAddedEventArgs : System.EventArgs
	{
		public CellObjectAddedEventArgs(Guid cellObjectId)
		{
			CellObjectId = cellObjectId;
		}

		public Guid CellObjectId { get; }
	}
}

namespace Brimerel.Luna.ReportLayout.Interfaces.Chromeleon.EventArgs
{
	public class VariableSettingsChangedEventArgs : System.EventArgs
	{
		public VariableSettingsChangedEventArgs(string sheetName)
		{
			SheetName = sheetName;
		}

		public string SheetName { get; }
	}
}

namespace Brimerel.Luna.ReportLayout.Interfaces.Interactors
{
	public interface IReportLayoutInteractor
	{
		ReportLayoutEvents Events { get; }

		SheetInteractor Sheet { get; }

		bool IsFrameObjectSelected { get; }
	}
}

namespace Brimerel.Luna.ReportLayout.Interfaces
{
	/// <summary>Adds report objects to the current cell.</summary>
	public interface IReportObjectCollectionInteractor
	{
		IReportLayoutInteractor ReportLayout { get; }

		bool MayAddReportVariableObject();

		void AddReportVariableObject(string invariantFormula);
	}
}

namespace Brimerel.Luna.ReportLayout.Interfaces.Extensions
{
	public interface IReportVariableInteractor
	{
		string InvariantReportFormula { get; }

		void ChangeReportFormula(string formula);
	}

	/// <summary>The report variable object of the current cell.</summary>
	public interface IReportVariableObjectInteractor
	{
		SingleCellObjectInteractor SingleCellObjectInteractor { get; }

		/// <summary>An interactor for the current cell's report variable, or null when the cell has none.</summary>
		IReportVariableInteractor CreateReportVariableInteractor();
	}
}

namespace Brimerel.Luna.ReportLayout.Interfaces.Chromeleon.Interactors.ReportVariables
{
	public interface IChromeleonReportVariableInteractor : IReportVariableInteractor
	{
		IReportVariableObjectInteractor ReportVariableObjectInteractor { get; }

		string FixedChannel { get; }

		string FixedComponent { get; }

		ReportVariableEvents Events { get; }

		void ChangeFixedChannel(string channelName);

		void ChangeFixedComponent(string componentName);
	}
}

namespace Brimerel.Luna.ReportLayout.View.WinForms
{
	/// <summary>The sheet's dialogs that ribbon groups open.</summary>
	public interface ISheetDialogs
	{
	}
}

namespace Brimerel.Luna.ReportLayout.Interactors
{
	/// <summary>A report variable held by a cell.</summary>
	public class ReportVariableCellObject
	{
		public Guid Id { get; } = Guid.NewGuid();

		public string InvariantFormula { get; set; }

		public string FixedChannel { get; set; }

		public string FixedComponent { get; set; }
	}

	public class ReportCell
	{
		public string Text { get; set; }

		public string NumberFormat { get; set; }

		public HorizontalAlignment Alignment { get; set; }

		public FontStyle FontStyle { get; set; }

		public ReportVariableCellObject ReportVariable { get; set; }
	}

	/// <summary>A plain report sheet: named, protectable, with a current cell.</summary>
	public class ReportSheet
	{
		private readonly Dictionary<Point, ReportCell> m_Cells = new Dictionary<Point, ReportCell>();

		public ReportSheet(string name, int rows, int columns)
		{
			Name = name;
			RowCount = rows;
			ColumnCount = columns;
		}

		public string Name { get; }

		public int RowCount { get; }

		public int ColumnCount { get; }

		public bool IsProtected { get; set; }

		public bool IsReadOnly { get; set; }

		public int CurrentRow { get; set; }

		public int CurrentColumn { get; set; }

		public ReportCell CurrentCell => this[CurrentRow, CurrentColumn];

		public ReportCell this[int row, int column]
		{
			get
			{
				var key = new Point(column, row);
				if (!m_Cells.TryGetValue(key, out ReportCell cell))
				{
					m_Cells[key] = cell = new ReportCell();
				}

				return cell;
			}
		}
	}

	public class ReportLayoutEvents
	{
		public event EventHandler ActiveSheetChanged;
		public event EventHandler SheetProtectionChanged;
		public event EventHandler ReadOnlyChanged;
		public event EventHandler CurrentCellSelectionChanged;
		public event EventHandler<CellObjectAddedEventArgs> CellObjectAdded;
		public event EventHandler CurrentCellNumberFormatChanged;
		public event EventHandler CurrentCellFormatChanged;

		internal void RaiseSheetProtectionChanged(object sender) => SheetProtectionChanged?.Invoke(sender, System.EventArgs.Empty);
		internal void RaiseReadOnlyChanged(object sender) => ReadOnlyChanged?.Invoke(sender, System.EventArgs.Empty);
		internal void RaiseCurrentCellSelectionChanged(object sender) => CurrentCellSelectionChanged?.Invoke(sender, System.EventArgs.Empty);
		internal void RaiseCellObjectAdded(object sender, Guid id) => CellObjectAdded?.Invoke(sender, new CellObjectAddedEventArgs(id));
		internal void RaiseCurrentCellNumberFormatChanged(object sender) => CurrentCellNumberFormatChanged?.Invoke(sender, System.EventArgs.Empty);
		internal void RaiseCurrentCellFormatChanged(object sender) => CurrentCellFormatChanged?.Invoke(sender, System.EventArgs.Empty);
	}

	public class ReportVariableEvents
	{
		public event EventHandler<VariableSettingsChangedEventArgs> VariableSettingsChanged;

		internal void RaiseVariableSettingsChanged(object sender, string sheetName) => VariableSettingsChanged?.Invoke(sender, new VariableSettingsChangedEventArgs(sheetName));
	}

	/// <summary>The layout editor's interactor over one sheet.</summary>
	public class ReportLayoutInteractor : IReportLayoutInteractor
	{
		public ReportLayoutInteractor(ReportSheet sheet)
		{
			Sheet = new SheetInteractor(this, sheet);
		}

		public ReportLayoutEvents Events { get; } = new ReportLayoutEvents();

		public ReportVariableEvents VariableEvents { get; } = new ReportVariableEvents();

		public SheetInteractor Sheet { get; }

		/// <summary>The plain sheet has no frame objects (charts, pictures), so none is ever selected.</summary>
		public bool IsFrameObjectSelected => false;

		public void SelectCell(int row, int column)
		{
			Sheet.Model.CurrentRow = row;
			Sheet.Model.CurrentColumn = column;
			Events.RaiseCurrentCellSelectionChanged(this);
		}
	}

	public class SheetInteractor
	{
		private readonly ReportLayoutInteractor m_Layout;

		internal SheetInteractor(ReportLayoutInteractor layout, ReportSheet sheet)
		{
			m_Layout = layout;
			Model = sheet;
			Cells = new CellsInteractor(layout, sheet);
		}

		public ReportSheet Model { get; }

		public string ActiveSheetName => Model.Name;

		public CellsInteractor Cells { get; }

		public bool IsProtected => Model.IsProtected;

		public void ChangeProtection(bool isProtected)
		{
			Model.IsProtected = isProtected;
			m_Layout.Events.RaiseSheetProtectionChanged(m_Layout);
		}
	}

	public class CellsInteractor
	{
		internal CellsInteractor(ReportLayoutInteractor layout, ReportSheet sheet)
		{
			Formatting = new CellFormattingInteractor(layout, sheet);
		}

		public CellFormattingInteractor Formatting { get; }
	}

	/// <summary>Font style of the current cell, and its alignment and number format interactors.</summary>
	public class CellFormattingInteractor
	{
		private readonly ReportLayoutInteractor m_Layout;
		private readonly ReportSheet m_Sheet;

		internal CellFormattingInteractor(ReportLayoutInteractor layout, ReportSheet sheet)
		{
			m_Layout = layout;
			m_Sheet = sheet;
			Alignment = new CellAlignmentInteractor(layout, sheet);
			NumberFormat = new CellNumberFormatInteractor(layout, sheet);
		}

		public CellAlignmentInteractor Alignment { get; }

		public CellNumberFormatInteractor NumberFormat { get; }

		public FontStyle FontStyle => m_Sheet.CurrentCell.FontStyle;

		public ReportLayoutEvents Events => m_Layout.Events;

		public void ToggleFontStyle(FontStyle style)
		{
			m_Sheet.CurrentCell.FontStyle ^= style;
			m_Layout.Events.RaiseCurrentCellFormatChanged(m_Layout);
		}
	}

	public class CellAlignmentInteractor
	{
		private readonly ReportLayoutInteractor m_Layout;
		private readonly ReportSheet m_Sheet;

		internal CellAlignmentInteractor(ReportLayoutInteractor layout, ReportSheet sheet)
		{
			m_Layout = layout;
			m_Sheet = sheet;
		}

		public ReportLayoutEvents Events => m_Layout.Events;

		public HorizontalAlignment Alignment => m_Sheet.CurrentCell.Alignment;

		public void ChangeAlignment(HorizontalAlignment alignment)
		{
			m_Sheet.CurrentCell.Alignment = alignment;
			m_Layout.Events.RaiseCurrentCellFormatChanged(m_Layout);
		}
	}

	public class CellNumberFormatInteractor
	{
		private readonly ReportLayoutInteractor m_Layout;
		private readonly ReportSheet m_Sheet;

		internal CellNumberFormatInteractor(ReportLayoutInteractor layout, ReportSheet sheet)
		{
			m_Layout = layout;
			m_Sheet = sheet;
		}

		public ReportLayoutEvents Events => m_Layout.Events;

		/// <summary>The current cell's number format; null when it has none (General).</summary>
		public string NumberFormat => m_Sheet.CurrentCell.NumberFormat;

		/// <summary>Sets the current cell's number format; a silent change raises no event.</summary>
		public void ChangeCellNumberFormat(string numberFormat, bool silent)
		{
			m_Sheet.CurrentCell.NumberFormat = numberFormat;
			if (!silent)
			{
				m_Layout.Events.RaiseCurrentCellNumberFormatChanged(m_Layout);
			}
		}
	}

	/// <summary>The cell object of the current cell.</summary>
	public class SingleCellObjectInteractor
	{
		private readonly ReportLayoutInteractor m_Layout;

		internal SingleCellObjectInteractor(ReportLayoutInteractor layout)
		{
			m_Layout = layout;
		}

		public IReportLayoutInteractor ReportLayout => m_Layout;

		public Guid CellObjectId => m_Layout.Sheet.Model.CurrentCell.ReportVariable?.Id ?? Guid.Empty;
	}

	public class ReportVariableObjectInteractor : IReportVariableObjectInteractor
	{
		private readonly ReportLayoutInteractor m_Layout;

		public ReportVariableObjectInteractor(ReportLayoutInteractor layout)
		{
			m_Layout = layout;
			SingleCellObjectInteractor = new SingleCellObjectInteractor(layout);
		}

		public SingleCellObjectInteractor SingleCellObjectInteractor { get; }

		public IReportVariableInteractor CreateReportVariableInteractor()
		{
			ReportVariableCellObject variable = m_Layout.Sheet.Model.CurrentCell.ReportVariable;
			return variable == null ? null : new ChromeleonReportVariableInteractor(this, m_Layout, variable);
		}
	}

	/// <summary>Changes one report variable; formulas are taken in the current thread's culture form.</summary>
	public class ChromeleonReportVariableInteractor : IChromeleonReportVariableInteractor
	{
		private readonly ReportLayoutInteractor m_Layout;
		private readonly ReportVariableCellObject m_Variable;

		internal ChromeleonReportVariableInteractor(IReportVariableObjectInteractor objectInteractor, ReportLayoutInteractor layout, ReportVariableCellObject variable)
		{
			ReportVariableObjectInteractor = objectInteractor;
			m_Layout = layout;
			m_Variable = variable;
		}

		public IReportVariableObjectInteractor ReportVariableObjectInteractor { get; }

		public string InvariantReportFormula => m_Variable.InvariantFormula;

		public string FixedChannel => m_Variable.FixedChannel;

		public string FixedComponent => m_Variable.FixedComponent;

		public ReportVariableEvents Events => m_Layout.VariableEvents;

		/// <summary>Throws FormulaEvaluationException for a formula that doesn't parse; the variable then keeps its formula.</summary>
		public void ChangeReportFormula(string formula)
		{
			string invariant = ReportFormula.ToInvariant(formula, ReportFormula.CreateCurrentThreadParserLocalization());
			Change(() => m_Variable.InvariantFormula = invariant);
		}

		public void ChangeFixedChannel(string channelName)
		{
			Change(() => m_Variable.FixedChannel = channelName);
		}

		public void ChangeFixedComponent(string componentName)
		{
			Change(() => m_Variable.FixedComponent = componentName);
		}

		private void Change(Action change)
		{
			if (m_Layout.Sheet.IsProtected)
			{
				throw new InvalidOperationException($"Sheet '{m_Layout.Sheet.ActiveSheetName}' is protected.");
			}

			change();
			Events.RaiseVariableSettingsChanged(this, m_Layout.Sheet.ActiveSheetName);
		}
	}

	public class ReportObjectCollectionInteractor : IReportObjectCollectionInteractor
	{
		private readonly ReportLayoutInteractor m_Layout;

		public ReportObjectCollectionInteractor(ReportLayoutInteractor layout)
		{
			m_Layout = layout;
		}

		public IReportLayoutInteractor ReportLayout => m_Layout;

		public bool MayAddReportVariableObject()
		{
			return !m_Layout.Sheet.Model.IsProtected && !m_Layout.Sheet.Model.IsReadOnly && !m_Layout.IsFrameObjectSelected;
		}

		/// <summary>Puts a report variable with the formula into the current cell; throws FormulaEvaluationException for a formula that doesn't parse.</summary>
		public void AddReportVariableObject(string invariantFormula)
		{
			var variable = new ReportVariableCellObject
			{
				InvariantFormula = ReportFormula.ToInvariant(invariantFormula, new InvariantParserLocalization())
			};
			m_Layout.Sheet.Model.CurrentCell.ReportVariable = variable;
			m_Layout.Events.RaiseCellObjectAdded(m_Layout, variable.Id);
		}
	}
}
