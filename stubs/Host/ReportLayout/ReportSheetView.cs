// Stand-in for the host's report sheet view (Brimerel.Luna.ReportLayout.View.WinForms): shows the plain
// report sheet in a grid, report-variable cells with their formula's value in the cell's number format.
using System;
using System.Drawing;
using System.Windows.Forms;
using Brimerel.Luna.ReportLayout.Interactors;
using Dionex.Chromeleon.Data;
using Dionex.Chromeleon.Evaluation.ReportCategories.ReportDefinition;
using Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView;
using Dionex.Common.ReportFormula;

namespace Brimerel.Luna.ReportLayout.View.WinForms
{
	public class ReportSheetView : DataGridView
	{
		private readonly ReportLayoutInteractor m_Layout;
		private readonly Func<ReportingContext> m_ReportingContext;
		private readonly ICustomFormulaSource m_CustomFormulas;
		private bool m_Filling;

		public ReportSheetView(ReportLayoutInteractor layout, Func<ReportingContext> reportingContext, ICustomFormulaSource customFormulas)
		{
			m_Layout = layout;
			m_ReportingContext = reportingContext;
			m_CustomFormulas = customFormulas;
			ReportSheet sheet = layout.Sheet.Model;
			AllowUserToAddRows = false;
			AllowUserToDeleteRows = false;
			SelectionMode = DataGridViewSelectionMode.CellSelect;
			MultiSelect = false;
			for (int c = 0; c < sheet.ColumnCount; c++)
			{
				Columns.Add(((char)('A' + c)).ToString(), ((char)('A' + c)).ToString());
				Columns[c].SortMode = DataGridViewColumnSortMode.NotSortable;
				Columns[c].Width = 150;
			}

			Rows.Add(sheet.RowCount);
			for (int r = 0; r < sheet.RowCount; r++)
			{
				Rows[r].HeaderCell.Value = (r + 1).ToString();
			}

			layout.Events.CellObjectAdded += (s, e) => Fill();
			layout.Events.CurrentCellNumberFormatChanged += (s, e) => Fill();
			layout.Events.CurrentCellFormatChanged += (s, e) => Fill();
			layout.VariableEvents.VariableSettingsChanged += (s, e) => Fill();
			Fill();
		}

		/// <summary>Writes every cell anew: variables evaluated in a fresh report context, errors shown as #ERR.</summary>
		public void Fill()
		{
			m_Filling = true;
			ReportSheet sheet = m_Layout.Sheet.Model;
			ReportingContext context = m_ReportingContext();
			for (int r = 0; r < sheet.RowCount; r++)
			{
				for (int c = 0; c < sheet.ColumnCount; c++)
				{
					ReportCell cell = sheet[r, c];
					DataGridViewCell view = this[c, r];
					view.ReadOnly = cell.ReportVariable != null;
					view.Style.BackColor = cell.ReportVariable != null ? Color.Honeydew : Color.Empty;
					view.Style.Alignment = cell.Alignment == HorizontalAlignment.Center ? DataGridViewContentAlignment.MiddleCenter
						: cell.Alignment == HorizontalAlignment.Right ? DataGridViewContentAlignment.MiddleRight : DataGridViewContentAlignment.MiddleLeft;
					view.Style.Font = cell.FontStyle == FontStyle.Regular ? null : new Font(Font, cell.FontStyle);
					view.Value = cell.ReportVariable == null ? cell.Text : Evaluate(cell, context);
				}
			}

			m_Filling = false;
		}

		private string Evaluate(ReportCell cell, ReportingContext context)
		{
			ReportVariableCellObject variable = cell.ReportVariable;
			try
			{
				ReportDefinitionReportContext reportContext = context.CreateReportContext(variable.FixedChannel, variable.FixedComponent, false);
				return new ReportFormula(variable.InvariantFormula).Evaluate(reportContext, m_CustomFormulas).FormatValue(cell.NumberFormat);
			}
			catch (Exception error) when (error is FormulaEvaluationException || error is FormatException)
			{
				return "#ERR: " + error.Message;
			}
		}

		protected override void OnCurrentCellChanged(EventArgs e)
		{
			base.OnCurrentCellChanged(e);
			if (!m_Filling && CurrentCell != null)
			{
				m_Layout.SelectCell(CurrentCell.RowIndex, CurrentCell.ColumnIndex);
			}
		}

		protected override void OnCellEndEdit(DataGridViewCellEventArgs e)
		{
			base.OnCellEndEdit(e);
			m_Layout.Sheet.Model[e.RowIndex, e.ColumnIndex].Text = Convert.ToString(this[e.ColumnIndex, e.RowIndex].Value);
		}
	}
}
