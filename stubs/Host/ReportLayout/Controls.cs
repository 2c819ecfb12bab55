// Stand-in for the host's common Windows Forms controls (Dionex.Common.Controls): panels, a separator
// line and a combo box whose entries carry a value beside their display text.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Dionex.Chromeleon.Evaluation.ReportCategories.Utilities;
using Syncfusion.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;

namespace Dionex.Common.Controls
{
	/// <summary>Panel painted in the colour of an Office 2007 scheme.</summary>
	public class SimpleBackgroundPanel : Panel
	{
		private Office2007Theme m_Schema;

		public Office2007Theme Office2007ColorSchema
		{
			get => m_Schema;
			set
			{
				m_Schema = value;
				Invalidate();
			}
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground(e);
			using (var pen = new Pen(m_Schema == Office2007Theme.Silver ? Color.Silver : Color.SteelBlue))
			{
				e.Graphics.DrawRectangle(pen, 0, 0, Width - 1, Height - 1);
			}
		}
	}

	/// <summary>Flow layout panel that can keep its scroll position when a child gets the focus.</summary>
	public class CustomFlowLayoutPanel : FlowLayoutPanel
	{
		public bool DisableScrollToControl { get; set; }

		protected override Point ScrollToControl(Control activeControl)
		{
			return DisableScrollToControl ? DisplayRectangle.Location : base.ScrollToControl(activeControl);
		}
	}

	public class DoubleBufferedPanel : Panel
	{
		public DoubleBufferedPanel()
		{
			DoubleBuffered = true;
		}
	}

	/// <summary>A horizontal line with an optional image at its left, and the control's Text beside it.</summary>
	public class SeparatorLine : Control
	{
		public SeparatorLine()
		{
			SetStyle(ControlStyles.SupportsTransparentBackColor | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
		}

		public Image Image { get; set; }

		public Color LineColor { get; set; } = Color.LightGray;

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			int x = 0;
			if (Image != null)
			{
				e.Graphics.DrawImage(Image, 0, 0);
				x = Image.Width + 2;
			}

			Size text = TextRenderer.MeasureText(Text, Font);
			TextRenderer.DrawText(e.Graphics, Text, Font, new Point(x, 0), ForeColor);
			using (var pen = new Pen(LineColor))
			{
				e.Graphics.DrawLine(pen, x + text.Width + 2, Height / 2, Width, Height / 2);
			}
		}
	}

	/// <summary>
	/// Combo box whose entries are shown by display text and stand for a value: special cases with
	/// values of their own, and plain entries whose value is their name.
	/// </summary>
	public class SpecialCaseComboBox : ComboBoxAdv
	{
		public class SpecialCase
		{
			public SpecialCase(string displayText, string value)
			{
				DisplayText = displayText;
				Value = value;
			}

			public string DisplayText { get; }

			public string Value { get; }

			public override string ToString() => DisplayText;
		}

		private readonly Dictionary<string, string> m_Values = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		public bool TrimLeadingWhitespace { get; set; }

		public bool TrimTrailingWhitespace { get; set; }

		/// <summary>The value behind the shown text; typed text that is no entry stands for itself. Setting it shows its entry.</summary>
		public string TextValue
		{
			get
			{
				string text = Trim(Text);
				return m_Values.TryGetValue(text, out string value) ? value : text;
			}
			set
			{
				string display = m_Values.FirstOrDefault(p => p.Value == value).Key;
				Text = display ?? value ?? string.Empty;
			}
		}

		public void Populate(string specialCaseText, IEnumerable<string> names)
		{
			Fill(new[] { new SpecialCase(specialCaseText, string.Empty) }, names.Select(n => new KeyValuePair<string, string>(n, n)));
		}

		/// <summary>Lists the special cases, then the channels by their display names.</summary>
		public void PopulateWithChannels(IEnumerable<SpecialCase> specialCases, IEnumerable<string> channelNames)
		{
			Fill(specialCases, channelNames.Select(n => new KeyValuePair<string, string>(ProcessingMethodUtilities.TryGetChannelLocalizedName(n), n)));
		}

		private void Fill(IEnumerable<SpecialCase> specialCases, IEnumerable<KeyValuePair<string, string>> entries)
		{
			string text = Text;
			BeginUpdate();
			Items.Clear();
			m_Values.Clear();
			foreach (var entry in specialCases.Select(s => new KeyValuePair<string, string>(s.DisplayText, s.Value)).Concat(entries))
			{
				m_Values[entry.Key] = entry.Value;
				Items.Add(entry.Key);
			}

			EndUpdate();
			Text = text;
		}

		private string Trim(string text)
		{
			text = text ?? string.Empty;
			text = TrimLeadingWhitespace ? text.TrimStart() : text;
			return TrimTrailingWhitespace ? text.TrimEnd() : text;
		}
	}
}
