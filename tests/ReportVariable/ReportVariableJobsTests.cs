/*
 * Drives the report-variable plug-in through a shown host window as a user would. A test selects a
 * sheet cell, clicks items in the insert ribbon's drop-downs and edits the formula on the ribbon
 * or the property page. It then checks both the model cell's invariant formula and the text the
 * sheet view displays. Private controls are reached through reflection on field names, so renaming
 * those fields breaks these tests. Each test gets its own host form, which the constructor shows
 * and Dispose releases.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Brimerel.Chromeleon.ReportLayout.RibbonUI;
using Brimerel.Luna.ReportLayout.Interactors;
using Brimerel.Luna.ReportLayout.View.WinForms;
using ReportVariableHost;
using Xunit;

namespace Brimerel.Tests.ReportVariable
{
	/// <summary>
	/// The report-variable plug-in's jobs as the example host joins it: a sheet, the insert ribbon, the
	/// report-variable tab and the property page. Needs an X display (test.sh runs under xvfb-run).
	/// </summary>
	public class ReportVariableJobsTests : IDisposable
	{
		private readonly HostForm m_Host = new HostForm(Program.CreateSampleSequence());

		public ReportVariableJobsTests()
		{
			m_Host.Show();
			// DoEvents processes the messages that Show has queued before a test touches the
			// form's controls.
			Application.DoEvents();
		}

		public void Dispose() => m_Host.Dispose();

		private ReportSheet Sheet => m_Host.Layout.Sheet.Model;

		/// <summary>
		/// Walks from the runtime type up through each base type, because GetField with NonPublic
		/// does not return private fields declared on a base class. If no type in the chain has the
		/// field, it throws MissingFieldException naming the runtime type.
		/// </summary>
		private static T Field<T>(object owner, string name)
		{
			for (Type type = owner.GetType(); type != null; type = type.BaseType)
			{
				FieldInfo field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic);
				if (field != null)
				{
					return (T)field.GetValue(owner);
				}
			}

			throw new MissingFieldException(owner.GetType().Name, name);
		}

		private void Insert(int row, string dropDown, string variableName)
		{
			m_Host.Layout.SelectCell(row, 0);
			var button = Field<ToolStripDropDownButton>(m_Host.InsertStrip, dropDown);
			button.ShowDropDown();
			button.HideDropDown();
			// Single throws when no drop-down item has the given text or when more than one does.
			button.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == variableName).PerformClick();
		}

		/// <summary>
		/// Reads column 0 of the given row in the host's only sheet view. Convert.ToString turns a
		/// null cell value into an empty string.
		/// </summary>
		private string Shown(int row) => Convert.ToString(m_Host.Controls.OfType<ReportSheetView>().Single()[0, row].Value);

		/// <summary>
		/// The ribbon strips are private fields of the first ribbon tab item, looked up by name.
		/// </summary>
		private object RibbonStrip(string name) => Field<object>(m_Host.ObjectControls.RibbonTabItems[0], name);

		[Fact]
		public void InsertsSequenceInjectionAndChromatogramVariables()
		{
			Insert(0, "m_DropDownSequenceFormulas", "Sequence Name");
			Insert(1, "m_DropDownInjectionFormulas", "Injection Volume");
			Insert(2, "m_DropDownChromatogramFormulas", "Total Area");

			// Each drop-down stores its own formula prefix (seq., inj., chm.), and the view shows
			// the value evaluated on the sample sequence.
			Assert.Equal(new[] { "seq.name", "inj.inj_vol", "chm.total_area" }, Enumerable.Range(0, 3).Select(r => Sheet[r, 0].ReportVariable.InvariantFormula));
			Assert.Equal(new[] { "Caffeine assay", "2.5", "1.9" }, Enumerable.Range(0, 3).Select(Shown));
		}

		[Fact]
		public void EditsTheReportFormulaInlineAndShowsTheErrorOfAnInvalidOne()
		{
			string error = null;
			// Replacing the static ErrorDialog captures the message instead of opening a dialog,
			// which would block the test.
			RibbonToolStripBase.ErrorDialog = (owner, message) => error = message;
			Insert(0, "m_DropDownInjectionFormulas", "Injection Volume");
			// The field is typed as dynamic so the test can reach Model and InvariantFormula
			// without referencing the field's type.
			var field = Field<dynamic>(RibbonStrip("m_EditFormulaRibbonToolStrip"), "m_FormulaEditField");

			field.Model.Text = "inj.inj_vol * 2";
			field.Model.Commit();
			field.Model.Text = "inj.nothing";
			field.Model.Commit();

			// The rejected second commit leaves the first formula in place. With a volume of 2.5,
			// doubling it shows "5", and the edit field keeps the valid text rather than the
			// rejected one.
			Assert.Equal("inj.inj_vol * 2", Sheet[0, 0].ReportVariable.InvariantFormula);
			Assert.Equal("5", Shown(0));
			Assert.Contains("Unknown variable 'inj.nothing'", error);
			Assert.Equal("inj.inj_vol * 2", (string)field.InvariantFormula);
		}

		[Fact]
		public void SelectsChannelAndComponentOnTheRibbon()
		{
			Insert(0, "m_DropDownChromatogramFormulas", "Total Area");
			var edit = Field<dynamic>(RibbonStrip("m_EditFormulaRibbonToolStrip"), "m_FormulaEditField");
			edit.Model.Text = "peak.area";
			edit.Model.Commit();
			var strip = RibbonStrip("m_SelectChannelComponentRibbonToolStrip");
			var channel = Field<ToolStripComboBox>(strip, "toolStripComboBoxChannel");
			var component = Field<ToolStripComboBox>(strip, "toolStripComboBoxComponent");

			channel.SelectedItem = "UV_VIS_2";
			component.SelectedItem = "Theobromine";

			Assert.Equal("UV_VIS_2", Sheet[0, 0].ReportVariable.FixedChannel);
			Assert.Equal("Theobromine", Sheet[0, 0].ReportVariable.FixedComponent);
			// The component list begins with a "Selected Component" entry ahead of the component
			// names.
			Assert.Equal(new object[] { "Selected Component", "Caffeine", "Theobromine" }, component.Items.Cast<object>());
			Assert.Equal("0.28", Shown(0));
		}

		[Fact]
		public void PropertyPageSetsFormulaParameterAndFormat()
		{
			Insert(0, "m_DropDownChromatogramFormulas", "Total Area");
			Field<ToolStripButton>(RibbonStrip("m_EditFormulaRibbonToolStrip"), "toolStripButtonShowFormulaEditor").PerformClick();
			var page = m_Host.ObjectControls.PropertyWindowContent.GetPage(0);
			Assert.True(page.Visible);
			var box = Field<dynamic>(page, "m_TextBoxFormula");
			box.Model.Text = "chm.num_peaks";
			box.Model.Commit();
			Assert.Equal("0", Sheet[0, 0].NumberFormat);

			// The parameter button opens a modal dialog, so PerformClick does not return until
			// that dialog closes. The timer ticks inside the dialog's message loop, fills
			// m_Parameter0 and presses the accept button. It stops itself first so it acts only
			// once.
			var timer = new Timer { Interval = 50 };
			timer.Tick += (s, e) =>
			{
				var dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.Modal);
				if (dialog != null)
				{
					timer.Stop();
					dialog.Controls.Find("m_Parameter0", true).Single().Text = "1";
					dialog.AcceptButton.PerformClick();
				}
			};
			timer.Start();
			Field<Button>(page, "m_ButtonParameter").PerformClick();
			var format = Field<ComboBox>(page, "m_ComboBoxFormat");
			format.Text = "0.00";
			// Setting Text does not raise Validated, so OnValidated is invoked through reflection
			// to make the combo box apply the format to the cell.
			typeof(Control).GetMethod("OnValidated", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(format, new object[] { EventArgs.Empty });

			Assert.Equal("chm.num_peaks(1)", Sheet[0, 0].ReportVariable.InvariantFormula);
			Assert.Equal("0.00", Sheet[0, 0].NumberFormat);
			// The formula with parameter 1 evaluates to 1, which the "0.00" format shows as
			// "1.00".
			Assert.Equal("1.00", Shown(0));
		}
	}
}
