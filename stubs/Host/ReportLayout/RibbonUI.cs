// Stand-in for the host's report-layout ribbon (Brimerel.Chromeleon.ReportLayout.RibbonUI): the base of
// ribbon groups, and the font, alignment and number-format groups that change the current cell.
using System;
using System.Drawing;
using System.Windows.Forms;
using Brimerel.Luna.ReportLayout.Interactors;
using Brimerel.Luna.ReportLayout.Interfaces.Interactors;
using Brimerel.Luna.ReportLayout.View.WinForms;
using Dionex.Chromeleon.UserInterface.VisualComponents.DataPresentation.ReportView;
using Syncfusion.Windows.Forms.Tools;

namespace Brimerel.Chromeleon.ReportLayout.RibbonUI
{
	/// <summary>
	/// A ribbon group's control: it owns the group (RibbonGroup) that the ribbon shows, and updates it
	/// when the layout tells of a change. Enabling the control enables its group.
	/// </summary>
	public class RibbonToolStripBase : UserControl
	{
		/// <summary>Shows an error of a ribbon group to the user; the host's message box unless replaced.</summary>
		public static Action<IWin32Window, string> ErrorDialog { get; set; } =
			(owner, message) => MessageBox.Show(owner, message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);

		protected RibbonToolStripBase()
		{
		}

		protected RibbonToolStripBase(IReportLayoutInteractor reportLayoutInteractor)
		{
			ReportLayoutInteractor = reportLayoutInteractor;
		}

		protected IReportLayoutInteractor ReportLayoutInteractor { get; }

		public virtual ToolStripEx RibbonGroup => null;

		protected virtual void UpdateRibbonToolStrip()
		{
		}

		protected virtual void SubscribeEvents()
		{
			if (ReportLayoutInteractor != null)
			{
				ReportLayoutInteractor.Events.ActiveSheetChanged += OnUpdateRibbonToolStripRequested;
				ReportLayoutInteractor.Events.ReadOnlyChanged += OnUpdateRibbonToolStripRequested;
			}
		}

		protected virtual void UnsubscribeEvents()
		{
			if (ReportLayoutInteractor != null)
			{
				ReportLayoutInteractor.Events.ActiveSheetChanged -= OnUpdateRibbonToolStripRequested;
				ReportLayoutInteractor.Events.ReadOnlyChanged -= OnUpdateRibbonToolStripRequested;
			}
		}

		protected void OnUpdateRibbonToolStripRequested(object sender, EventArgs e)
		{
			UpdateRibbonToolStrip();
		}

		protected void ShowErrorDialog(string message)
		{
			ErrorDialog(this, message);
		}

		protected override void OnEnabledChanged(EventArgs e)
		{
			base.OnEnabledChanged(e);
			if (RibbonGroup != null)
			{
				RibbonGroup.Enabled = Enabled;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				UnsubscribeEvents();
			}

			base.Dispose(disposing);
		}
	}
}

namespace Brimerel.Chromeleon.ReportLayout.RibbonUI.RibbonGroups
{
	/// <summary>Base of groups acting on the current cell: they also follow selection and protection.</summary>
	public class CellRibbonToolStripBase : RibbonToolStripBase
	{
		protected CellRibbonToolStripBase()
		{
		}

		protected CellRibbonToolStripBase(IReportLayoutInteractor reportLayoutInteractor)
			: base(reportLayoutInteractor)
		{
		}

		protected bool IsFrameObjectSelected => ReportLayoutInteractor != null && ReportLayoutInteractor.IsFrameObjectSelected;

		protected bool IsSheetProtected => ReportLayoutInteractor != null && ReportLayoutInteractor.Sheet.IsProtected;

		protected override void SubscribeEvents()
		{
			base.SubscribeEvents();
			if (ReportLayoutInteractor != null)
			{
				ReportLayoutInteractor.Events.CurrentCellSelectionChanged += OnUpdateRibbonToolStripRequested;
				ReportLayoutInteractor.Events.SheetProtectionChanged += OnUpdateRibbonToolStripRequested;
			}
		}

		protected override void UnsubscribeEvents()
		{
			base.UnsubscribeEvents();
			if (ReportLayoutInteractor != null)
			{
				ReportLayoutInteractor.Events.CurrentCellSelectionChanged -= OnUpdateRibbonToolStripRequested;
				ReportLayoutInteractor.Events.SheetProtectionChanged -= OnUpdateRibbonToolStripRequested;
			}
		}
	}

	/// <summary>Base of the formatting groups: a captioned group that refreshes on selection and format changes.</summary>
	public abstract class CellFormatRibbonToolStripBase : IDisposable
	{
		private readonly ReportLayoutEvents m_Events;

		protected CellFormatRibbonToolStripBase(ReportLayoutEvents events, ISheetDialogs sheetDialogs, string caption)
		{
			m_Events = events;
			RibbonGroup = new ToolStripEx { Text = caption, GripStyle = ToolStripGripStyle.Hidden, ForeColor = Color.MidnightBlue };
			m_Events.CurrentCellSelectionChanged += OnChanged;
			m_Events.CurrentCellFormatChanged += OnChanged;
			m_Events.CurrentCellNumberFormatChanged += OnChanged;
		}

		public ToolStripEx RibbonGroup { get; }

		protected abstract void Update();

		private void OnChanged(object sender, EventArgs e) => Update();

		public void Dispose()
		{
			m_Events.CurrentCellSelectionChanged -= OnChanged;
			m_Events.CurrentCellFormatChanged -= OnChanged;
			m_Events.CurrentCellNumberFormatChanged -= OnChanged;
			RibbonGroup.Dispose();
		}
	}

	public class CellFontRibbonToolStrip : CellFormatRibbonToolStripBase
	{
		private readonly CellFormattingInteractor m_Interactor;
		private readonly ToolStripButton m_Bold = new ToolStripButton("B") { Font = new Font(Control.DefaultFont, FontStyle.Bold) };
		private readonly ToolStripButton m_Italic = new ToolStripButton("I") { Font = new Font(Control.DefaultFont, FontStyle.Italic) };

		public CellFontRibbonToolStrip(CellFormattingInteractor interactor, ISheetDialogs sheetDialogs)
			: base(interactor.Events, sheetDialogs, "Font")
		{
			m_Interactor = interactor;
			m_Bold.Click += (s, e) => m_Interactor.ToggleFontStyle(FontStyle.Bold);
			m_Italic.Click += (s, e) => m_Interactor.ToggleFontStyle(FontStyle.Italic);
			RibbonGroup.Items.AddRange(new ToolStripItem[] { m_Bold, m_Italic });
			Update();
		}

		protected override void Update()
		{
			m_Bold.Checked = (m_Interactor.FontStyle & FontStyle.Bold) != 0;
			m_Italic.Checked = (m_Interactor.FontStyle & FontStyle.Italic) != 0;
		}
	}

	public class CellAlignmentRibbonToolStrip : CellFormatRibbonToolStripBase
	{
		private readonly CellAlignmentInteractor m_Interactor;

		public CellAlignmentRibbonToolStrip(CellAlignmentInteractor interactor, ISheetDialogs sheetDialogs)
			: base(interactor.Events, sheetDialogs, "Alignment")
		{
			m_Interactor = interactor;
			foreach (HorizontalAlignment alignment in new[] { HorizontalAlignment.Left, HorizontalAlignment.Center, HorizontalAlignment.Right })
			{
				var button = new ToolStripButton(alignment.ToString()) { Tag = alignment };
				button.Click += (s, e) => m_Interactor.ChangeAlignment(alignment);
				RibbonGroup.Items.Add(button);
			}

			Update();
		}

		protected override void Update()
		{
			foreach (ToolStripItem item in RibbonGroup.Items)
			{
				((ToolStripButton)item).Checked = (HorizontalAlignment)item.Tag == m_Interactor.Alignment;
			}
		}
	}

	public class CellNumberFormatRibbonToolStrip : CellFormatRibbonToolStripBase
	{
		private readonly CellNumberFormatInteractor m_Interactor;
		private readonly ToolStripComboBox m_Format = new ToolStripComboBox { Width = 100 };

		public CellNumberFormatRibbonToolStrip(CellNumberFormatInteractor interactor, ISheetDialogs sheetDialogs)
			: base(interactor.Events, sheetDialogs, "Number")
		{
			m_Interactor = interactor;
			m_Format.Items.AddRange(FormulaColumnViewModel.GetStandardFormats(true).ToArray());
			m_Format.SelectedIndexChanged += (s, e) =>
			{
				string format = m_Format.Text.ToInvariantFormat();
				if (format != (m_Interactor.NumberFormat ?? Constants.GeneralFormat))
				{
					m_Interactor.ChangeCellNumberFormat(format, false);
				}
			};
			RibbonGroup.Items.Add(m_Format);
			Update();
		}

		protected override void Update()
		{
			m_Format.Text = (m_Interactor.NumberFormat ?? Constants.GeneralFormat).ToLocalizedFormat();
		}
	}
}
