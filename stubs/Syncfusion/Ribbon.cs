// Stand-in for Syncfusion's ribbon pieces (ToolStripEx groups, ToolStripPanelItem, ToolStripTabItem,
// RibbonPanelMergeContainer, XPMenus.BarItems), built on Windows Forms tool strips and panels.
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace Syncfusion.Windows.Forms.Tools
{
	public enum CaptionAlignment { Near, Center, Far, Top, Bottom }

	/// <summary>
	/// A ribbon group: a tool strip that draws its Text as caption below the items and, when
	/// ShowLauncher is set, a launcher box in the bottom right corner that raises LauncherClick.
	/// </summary>
	public class ToolStripEx : ToolStrip
	{
		public enum ColorScheme { Managed, Blue, Silver, Black }

		private const int CaptionHeight = 16;
		private bool m_ShowLauncher;

		public ToolStripEx()
		{
			Dock = DockStyle.None;
			AutoSize = true;
			Padding = new Padding(2, 2, 2, CaptionHeight);
		}

		public event EventHandler LauncherClick;

		public CaptionAlignment CaptionAlignment { get; set; } = CaptionAlignment.Bottom;

		/// <summary>Image shown when the group is collapsed; drawn beside the caption.</summary>
		public Image Image { get; set; }

		public bool ShowLauncher
		{
			get => m_ShowLauncher;
			set { m_ShowLauncher = value; Invalidate(); }
		}

		/// <summary>Wide enough for the items side by side, high enough for the highest item and the caption.</summary>
		public override Size GetPreferredSize(Size proposedSize)
		{
			var sizes = Items.Cast<ToolStripItem>().Where(i => i.Available).Select(i => i.GetPreferredSize(Size.Empty) + i.Margin.Size).ToList();
			int captionWidth = TextRenderer.MeasureText(Text ?? string.Empty, Font).Width + (m_ShowLauncher ? CaptionHeight : 0);
			return new Size(Math.Max(captionWidth, sizes.Sum(s => s.Width)), sizes.Select(s => s.Height).DefaultIfEmpty(0).Max()) + Padding.Size + new Size(4, 4);
		}

		private Rectangle LauncherBounds => new Rectangle(Width - CaptionHeight, Height - CaptionHeight, CaptionHeight - 2, CaptionHeight - 2);

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			var caption = new Rectangle(0, Height - CaptionHeight, Width - (m_ShowLauncher ? CaptionHeight : 0), CaptionHeight);
			var flags = TextFormatFlags.VerticalCenter | (CaptionAlignment == CaptionAlignment.Far ? TextFormatFlags.Right
				: CaptionAlignment == CaptionAlignment.Near ? TextFormatFlags.Left : TextFormatFlags.HorizontalCenter);
			TextRenderer.DrawText(e.Graphics, Text, Font, caption, ForeColor, flags);
			if (m_ShowLauncher)
			{
				e.Graphics.DrawRectangle(SystemPens.ControlDark, LauncherBounds);
				e.Graphics.DrawLine(SystemPens.ControlText, LauncherBounds.Left + 3, LauncherBounds.Top + 3, LauncherBounds.Right - 3, LauncherBounds.Bottom - 3);
			}
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (m_ShowLauncher && LauncherBounds.Contains(e.Location))
			{
				LauncherClick?.Invoke(this, EventArgs.Empty);
			}
		}
	}

	/// <summary>
	/// Tool strip item that stacks its own items one below the other, hosted as an inner tool strip.
	/// </summary>
	public class ToolStripPanelItem : ToolStripControlHost
	{
		public ToolStripPanelItem()
			: base(new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, Dock = DockStyle.None, AutoSize = false, CanOverflow = false, LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow })
		{
		}

		private ToolStrip Strip => (ToolStrip)Control;

		public ToolStripItemCollection Items => Strip.Items;

		protected override void OnBoundsChanged()
		{
			base.OnBoundsChanged();
			Strip.Size = Size;
			Strip.PerformLayout();
		}

		public override Size GetPreferredSize(Size constrainingSize)
		{
			var sizes = Strip.Items.Cast<ToolStripItem>().Select(i => i.GetPreferredSize(Size.Empty) + i.Margin.Size).ToList();
			return sizes.Count == 0 ? Size.Empty
				: new Size(sizes.Max(s => s.Width), sizes.Sum(s => s.Height)) + Strip.Padding.Size + new Size(4, 4);
		}

		/// <summary>Rows of the panel as the designer laid it out; the items are stacked in one column.</summary>
		public int RowCount { get; set; }

		public bool ShowItemToolTips { get => Strip.ShowItemToolTips; set => Strip.ShowItemToolTips = value; }

		public bool Transparent
		{
			get => Strip.RenderMode == ToolStripRenderMode.System;
			set => Strip.RenderMode = value ? ToolStripRenderMode.System : ToolStripRenderMode.ManagerRenderMode;
		}
	}

	/// <summary>The panel of a ribbon tab that holds its groups side by side.</summary>
	public class RibbonPanel : FlowLayoutPanel
	{
		public RibbonPanel()
		{
			WrapContents = false;
			AutoScroll = true;
		}

		public int ScrollPosition
		{
			get => -AutoScrollPosition.X;
			set => AutoScrollPosition = new Point(value, 0);
		}
	}

	/// <summary>A ribbon tab: the tab button and the panel of groups it shows.</summary>
	public class ToolStripTabItem : ToolStripButton
	{
		public ToolStripTabItem()
		{
			Panel = new RibbonPanel();
		}

		public RibbonPanel Panel { get; }

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				Panel.Dispose();
			}

			base.Dispose(disposing);
		}
	}

	/// <summary>Container that holds a ribbon group until a tab takes it over.</summary>
	public class RibbonPanelMergeContainer : Panel
	{
		private ToolStripEx.ColorScheme m_Scheme;

		public ToolStripEx.ColorScheme OfficeColorScheme
		{
			get => m_Scheme;
			set
			{
				m_Scheme = value;
				BackColor = value == ToolStripEx.ColorScheme.Silver ? Color.Gainsboro : SystemColors.Control;
			}
		}

		public int ScrollPosition
		{
			get => -AutoScrollPosition.X;
			set => AutoScrollPosition = new Point(value, 0);
		}
	}
}

namespace Syncfusion.Windows.Forms.Tools.XPMenus
{
	/// <summary>A menu command of a context menu.</summary>
	public class BarItem : Component
	{
		public string Text { get; set; }
	}

	/// <summary>The items of a context menu.</summary>
	public class BarItems : Collection<BarItem>
	{
	}
}
