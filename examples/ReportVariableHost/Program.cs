/*
 * Hosts the report-variable plug-in in a WinForms window. Main builds a sample sequence and opens
 * HostForm on it. The form creates a report definition and a data-presentation context set to the
 * first injection, channel and peak, and wraps them in a DataEnvironment. It creates one layout
 * interactor over a sheet named Summary, which the sheet view, the object controls and the insert
 * strip all share. The plug-in's ribbon parts become tabs, and a side panel follows the visibility
 * of the environment's property window. Disposing the form also disposes the object controls and
 * the insert strip.
 */
using System;
using System.Windows.Forms;
using Brimerel.Chromeleon.ReportVariablesView;
using Brimerel.Chromeleon.ReportVariablesView.RibbonGroups;
using Brimerel.Chromeleon.UserInterface.VisualComponents.ReportApplication.Evaluation;
using Brimerel.Luna.ReportLayout.Interactors;
using Brimerel.Luna.ReportLayout.View.WinForms;
using Brimerel.Luna.ReportProcessing.Interfaces.Chromeleon.DataAccess;
using Dionex.Chromeleon.Data;
using Dionex.Chromeleon.Evaluation.ReportCategories.ReportDefinition;
using Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.Frame;

namespace ReportVariableHost
{
	/// <summary>
	/// The report-layout editor's part: a sheet, its interactors and the data environment; the plug-in's
	/// controls on an insert tab, a report-variable tab and the property window.
	/// </summary>
	public class HostForm : Form
	{
		/// <summary>
		/// Passed where the object controls need an ISheetDialogs; it adds no members of its own.
		/// </summary>
		private class SheetDialogs : ISheetDialogs
		{
		}

		public HostForm(SequenceRecord sequence)
		{
			Text = "Report Variable Host";
			Width = 1100;
			Height = 640;

			var reportDefinition = new ReportDefinition();
			// The context indexes [0] at each level, so the sequence needs at least one injection,
			// that injection a channel, and that channel a peak. The same report definition is
			// both the current definition and the only custom formula source.
			var contextHelper = new DataPresentationContextHelper
			{
				CurrentSequence = sequence,
				CurrentInjection = sequence.Injections[0],
				CurrentChannel = sequence.Injections[0].Channels[0].ChannelName,
				CurrentComponent = sequence.Injections[0].Channels[0].Peaks[0].Name,
				CurrentReportDefinition = reportDefinition,
				CurrentCustomFormulaSourceManager = new CustomFormulaSourceManager { Sources = { reportDefinition } },
			};
			DataEnvironment = new DataEnvironment(contextHelper, new DataPresentationEnvironment());
			var converter = new ReportingContextConverter();

			Layout = new ReportLayoutInteractor(new ReportSheet("Summary", 20, 6));
			// The view gets a factory rather than a context: each call creates a new context from
			// the data environment and converts it.
			var sheetView = new ReportSheetView(Layout, () => converter.ConvertToReportingContext(DataEnvironment.CreateContext()), reportDefinition) { Dock = DockStyle.Fill };

			// The change target and the insert strip wrap the same Layout, so their changes reach
			// the sheet the view shows.
			ObjectControls = new ReportVariableObjectControls(DataEnvironment, converter, new SheetDialogs())
			{
				ChangeCommandTarget = new ReportVariableChangeCommandTarget(new ReportVariableObjectInteractor(Layout))
			};
			InsertStrip = new InsertReportVariablesRibbonToolStrip(new ReportObjectCollectionInteractor(Layout), DataEnvironment, converter);

			var ribbon = new TabControl { Dock = DockStyle.Top, Height = 130 };
			var insertPage = new TabPage("Insert");
			insertPage.Controls.Add(InsertStrip.RibbonGroup);
			ribbon.TabPages.Add(insertPage);
			// Each plug-in tab becomes a TabPage after Insert, with its panel filling the page.
			foreach (var tabItem in ObjectControls.RibbonTabItems)
			{
				var page = new TabPage(tabItem.Text);
				tabItem.Panel.Dock = DockStyle.Fill;
				page.Controls.Add(tabItem.Panel);
				ribbon.TabPages.Add(page);
			}

			// The panel starts hidden and afterwards copies the environment property window's
			// Visible on every change.
			var propertyWindow = new Panel { Dock = DockStyle.Right, Width = 340, Visible = false };
			var content = ObjectControls.PropertyWindowContent;
			// Only page 0 of the property content is shown, labelled with the source name and that
			// page's name.
			var propertyPage = content.GetPage(0);
			propertyPage.Dock = DockStyle.Fill;
			propertyWindow.Controls.Add(propertyPage);
			propertyWindow.Controls.Add(new Label { Text = content.SourceName + " - " + content.GetPageName(0), Dock = DockStyle.Top });
			DataEnvironment.Environment.PropertyWindow.Content = content;
			DataEnvironment.Environment.PropertyWindow.VisibleChanged += (s, e) => propertyWindow.Visible = DataEnvironment.Environment.PropertyWindow.Visible;

			// Docking runs from the last added control to the first, so the ribbon takes the top,
			// the property panel the right, and the sheet view fills the rest.
			Controls.Add(sheetView);
			Controls.Add(propertyWindow);
			Controls.Add(ribbon);
		}

		public DataEnvironment DataEnvironment { get; }

		/// <summary>
		/// new hides the Layout event inherited from Control, so Layout on a HostForm reference
		/// means the interactor.
		/// </summary>
		public new ReportLayoutInteractor Layout { get; }

		public ReportVariableObjectControls ObjectControls { get; }

		public InsertReportVariablesRibbonToolStrip InsertStrip { get; }

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// These two are not in Controls, so base.Dispose does not reach them.
				ObjectControls.Dispose();
				InsertStrip.Dispose();
			}

			base.Dispose(disposing);
		}
	}

	public static class Program
	{
		/// <summary>The sample sequence the report is evaluated on.</summary>
		public static SequenceRecord CreateSampleSequence()
		{
			// Three injections, n = 1 to 3, typed Blank, Standard and Unknown in that order; each
			// has two channels with two peaks.
			var sequence = new SequenceRecord { Name = "Caffeine assay", Directory = "Data/Assays" };
			string[] types = { "Blank", "Standard", "Unknown" };
			for (int n = 1; n <= 3; n++)
			{
				// Values grow with n: injection 2 is "Standard 2" at position RA2 with volume 5.0.
				var injection = new InjectionRecord { Number = n, Name = types[n - 1] + " " + n, Type = types[n - 1], Position = "RA" + n, InjectionVolume = 2.5 * n };
				foreach (var channel in new[] { "UV_VIS_1", "UV_VIS_2" })
				{
					var record = new ChannelRecord { ChannelName = channel };
					// UV_VIS_2 gets 0.4 of each area and height. For example, caffeine in
					// injection 3 on UV_VIS_2 has area 1.2 × 3 × 0.4 = 1.44; amounts do not depend
					// on the channel.
					double scale = channel == "UV_VIS_1" ? 1.0 : 0.4;
					record.Peaks.Add(new PeakRecord { Name = "Caffeine", RetentionTime = 2.31, Area = 1.2 * n * scale, Height = 3.4 * n * scale, Amount = 0.05 * n });
					record.Peaks.Add(new PeakRecord { Name = "Theobromine", RetentionTime = 3.87, Area = 0.7 * n * scale, Height = 1.9 * n * scale, Amount = 0.02 * n });
					injection.Channels.Add(record);
				}

				sequence.Injections.Add(injection);
			}

			return sequence;
		}

		[STAThread]
		public static void Main()
		{
			Application.EnableVisualStyles();
			// The message loop runs until the form is closed.
			Application.Run(new HostForm(CreateSampleSequence()));
		}
	}
}
