// Stand-in for Syncfusion's Windows Forms controls (ButtonAdv, ComboBoxAdv and their style enums):
// plain Windows Forms controls with the members the report-variable plug-in sets.
using System.ComponentModel;
using System.Drawing;

namespace Syncfusion.Windows.Forms
{
	public enum Office2007Theme { Blue, Silver, Black, Managed }

	public enum VisualStyle { Default, Office2007, Office2010, Metro }

	/// <summary>Button with the touch-size and backstage settings of the designer code.</summary>
	public class ButtonAdv : System.Windows.Forms.Button
	{
		public Size BeforeTouchSize { get => Size; set => Size = value; }

		public bool IsBackStageButton { get; set; }
	}
}

namespace Syncfusion.Windows.Forms.Tools
{
	/// <summary>Combo box that takes the Office 2007 colour theme as its back colour.</summary>
	public class ComboBoxAdv : System.Windows.Forms.ComboBox, ISupportInitialize
	{
		private Office2007Theme m_Theme;

		public Size BeforeTouchSize { get => Size; set => Size = value; }

		public Office2007Theme Office2007ColorTheme
		{
			get => m_Theme;
			set
			{
				m_Theme = value;
				BackColor = value == Office2007Theme.Black ? Color.DimGray : value == Office2007Theme.Blue ? Color.AliceBlue : BackColor;
			}
		}

		public VisualStyle Style
		{
			get => FlatStyle == System.Windows.Forms.FlatStyle.Flat ? VisualStyle.Office2007 : VisualStyle.Default;
			set => FlatStyle = value == VisualStyle.Default ? System.Windows.Forms.FlatStyle.Standard : System.Windows.Forms.FlatStyle.Flat;
		}

		public void BeginInit() => BeginUpdate();

		public void EndInit() => EndUpdate();
	}
}
