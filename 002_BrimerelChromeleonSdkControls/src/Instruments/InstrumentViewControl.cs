/*
 * A WinForms user control that shows the host's instrument view, or a placeholder label in design
 * mode. UseMockup decides which child fills the control. The instrument URI and the tab and
 * toolbar visibility flags are either kept in fields while the placeholder is active, or passed
 * straight to the lazily created host view. The flag enums are converted by integer value through
 * UserControlHelpers. Values stored while the placeholder is active are not copied to the host
 * view when the switch changes.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using Dionex.Chromeleon.InstrumentViews;
using Brimerel.Chromeleon.Sdk.Common;

namespace Brimerel.Chromeleon.SdkControls.Instruments
{
  public class InstrumentViewControl : UserControl
  {
    /// <summary>
    /// Converted to and from the host's tab options by integer value alone, so each bit here
    /// carries whatever meaning the host gives the same bit; All (0x3FF) sets all ten single bits.
    /// </summary>
    [Flags]
    public enum TabVisibilityOptions
    {
      None = 0x0,

      Home = 0x1,
      Device = 0x2,
      SmartX = 0x4,
      AuditRealTime = 0x8,
      AuditHistorical = 0x10,
      Queue = 0x20,
      MsFilter = 0x40,
      ePanelEdit = 0x80,
      Status = 0x100,
      DiagnosticsHistorical = 0x200,

      All = 0x3ff
    }

    [Flags]
    public enum ToolbarVisibilityOptions
    {
      None = 0x0,

      LauncheWorkflow = 0x1,
      StartupUseQueue = 0x2,
      StartupUseMethod = 0x4,

      SmartShutdown = 0x8,
      SmartStandby = 0x10,

      /// <summary>
      /// SmartXGroup 0x1E covers StartupUseQueue, StartupUseMethod, SmartShutdown and SmartStandby
      /// (0x2|0x4|0x8|0x10 = 0x1E).
      /// </summary>
      SmartXGroup = 0x1E,

      TakeControl = 0x20,
      ReleaseControl = 0x40,

      MonitorBaseline = 0x80,
      MonitorBaselinePreferences = 0x100,

      Command = 0x200,
      /// <summary>
      /// CommandGroup 0x3E0 covers TakeControl, ReleaseControl, both baseline monitors and Command
      /// (0x20|0x40|0x80|0x100|0x200 = 0x3E0).
      /// </summary>
      CommandGroup = 0x3E0,

      Detach = 0x400,

      PanelSet = 0x800,
      /// <summary>
      /// PanelSetGroup 0xC00 covers Detach and PanelSet (0x400|0x800).
      /// </summary>
      PanelSetGroup = 0xC00,

      Consumables = 0x1000,

      Troubleshooting = 0x2000,

      FluidicDescription = 0x4000,

      /// <summary>
      /// All 0x7FFF sets every bit from 0x1 through 0x4000.
      /// </summary>
      All = 0x7FFF
    }

    /// <summary>
    /// Stays null until CmControl is first read, which creates the host view once and reuses it
    /// afterwards.
    /// </summary>
    private InstrumentView m_CmInstrumentView;

    /// <summary>
    /// Holds the URI only while the placeholder is active; otherwise the host view owns the value.
    /// </summary>
    private Uri m_InstrumentUri;

    private System.ComponentModel.IContainer components;

    private System.Windows.Forms.Label m_InstrumentViewDummy;

    private InstrumentViewControl.TabVisibilityOptions m_TabVisibilityOptions = InstrumentViewControl.TabVisibilityOptions.All;
    private InstrumentViewControl.ToolbarVisibilityOptions m_ToolbarVisibilityOptions = InstrumentViewControl.ToolbarVisibilityOptions.All;

    /// <summary>
    /// Starts true to match InitializeComponent, which adds the placeholder label, so the
    /// constructor's assignment swaps children only outside design mode.
    /// </summary>
    private bool m_UseMockup = true;

    public InstrumentViewControl()
    {
      this.InitializeComponent();
      UserControlHelpers.InitializeSdkUserControl(true);
      UseMockup = IsInDesignMode;
    }

    private bool UseMockup
    {
      get { return m_UseMockup; }
      set
      {
        if (value != m_UseMockup)
        {
          SuspendLayout();

          // Existing children are removed first so that only the newly chosen view fills the
          // control.
          this.Controls.Clear();
          m_UseMockup = value;

          if (UseMockup)
          {
            m_InstrumentViewDummy.Dock = DockStyle.Fill;
            this.Controls.Add(m_CmInstrumentView);
          }
          else
          {
            CmControl.Dock = DockStyle.Fill;
            this.Controls.Add(CmControl);
          }

          ResumeLayout(true);
        }
      }
    }

    private InstrumentView CmControl
    {
      get { return m_CmInstrumentView ?? (m_CmInstrumentView = new InstrumentView()); }
    }

    private bool IsInDesignMode
    {
      // Either check is enough: a designer host service once the control is sited, or the license
      // manager's design-time mode, which also applies during construction before siting.
      get { return GetService(typeof(IDesignerHost)) != null || LicenseManager.UsageMode == LicenseUsageMode.Designtime; }
    }

    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    public Uri InstrumentUri
    {
      get
      {
        if (!UseMockup)
        {
          return CmControl.InstrumentUri;
        }

        return m_InstrumentUri;
      }
      set
      {
        if (UseMockup)
        {
          m_InstrumentUri = value;
          return;
        }

        CmControl.InstrumentUri = value;
      }
    }

    public TabVisibilityOptions TabVisibility
    {
      get
      {
        if (!UseMockup)
        {
          return CmControl.TabVisibility.GetAdapter();
        }

        return m_TabVisibilityOptions;
      }
      set
      {
        if (UseMockup)
        {
          m_TabVisibilityOptions = value;
          return;
        }

        // Converted by integer value, so bits the host enum does not define are passed through
        // unchanged.
        CmControl.TabVisibility = value.GetAdaptee();
      }
    }

    public ToolbarVisibilityOptions ToolbarVisibility
    {
      get
      {
        if (!UseMockup)
        {
          return CmControl.ToolbarVisibility.GetAdapter();
        }

        return m_ToolbarVisibilityOptions;
      }
      set
      {
        if (UseMockup)
        {
          m_ToolbarVisibilityOptions = value;
          return;
        }

        CmControl.ToolbarVisibility = value.GetAdaptee();
      }
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (components != null)
        {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      var resources = new System.ComponentModel.ComponentResourceManager(typeof(InstrumentViewControl));
      this.m_InstrumentViewDummy = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // m_InstrumentViewDummy
      // 
      this.m_InstrumentViewDummy.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
      this.m_InstrumentViewDummy.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
      resources.ApplyResources(this.m_InstrumentViewDummy, "m_InstrumentViewDummy");
      this.m_InstrumentViewDummy.Name = "m_InstrumentViewDummy";
      // 
      // InstrumentViewControl
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.m_InstrumentViewDummy);
      this.Name = "InstrumentViewControl";
      this.ResumeLayout(false);
    }
  }
}
