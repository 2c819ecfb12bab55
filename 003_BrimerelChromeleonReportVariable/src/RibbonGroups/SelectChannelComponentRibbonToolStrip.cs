/*
 * Shows a ribbon group with two combo boxes for choosing a fixed channel and a fixed component for
 * the current report variable. The constructor builds the controls, calls SubscribeEvents and then
 * UpdateRibbonToolStrip, which refills both lists, shows the interactor's current values and
 * enables each box only when the formula needs it. User choices go back to the interactor through
 * the selection-changed, Return key-up and Validated handlers. The m_IsInitializing flag is shared
 * by all of these, so values the code itself writes into the boxes are not sent back as user
 * edits.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using Dionex.Chromeleon.Data;
using Dionex.Chromeleon.Evaluation.ReportCategories.ReportDefinition;
using Dionex.Common.ReportFormula;
using Brimerel.Chromeleon.ReportVariablesView.Extensions;
using Brimerel.Chromeleon.ReportVariablesView.Properties;
using Brimerel.Chromeleon.UserInterface.VisualComponents.ReportApplication.Evaluation;
using Brimerel.Luna.ReportLayout.Interfaces.Extensions;

namespace Brimerel.Chromeleon.ReportVariablesView.RibbonGroups
{
  public sealed class SelectChannelComponentRibbonToolStrip : ReportVariableRibbonToolStripBase
  {
    /// <summary>
    /// True while code fills or sets the combo boxes, so the event handlers ignore the events this
    /// raises. Each setter saves and restores the previous value rather than resetting it to false,
    /// so a nested call such as InitializeChannelList inside UpdateRibbonToolStrip cannot clear the
    /// flag early.
    /// </summary>
    private bool m_IsInitializing;
    private System.ComponentModel.IContainer components;
    private Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer ribbonPanelMergeContainer;
    private Syncfusion.Windows.Forms.Tools.ToolStripEx m_RibbonGroup;
    private ToolStripLabel toolStripLabelChannel;
    private ToolStripComboBox toolStripComboBoxChannel;
    private ToolStripLabel toolStripLabelComponent;
    private ToolStripComboBox toolStripComboBoxComponent;
    private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItemLabels;
    private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItemComboBoxes;

    public SelectChannelComponentRibbonToolStrip(IReportVariableObjectInteractor interactor, DataEnvironment dataEnvironment,
      IReportingContextConverter contextConverter)
      : base(interactor, dataEnvironment, contextConverter)
    {
      InitializeComponent();
      SubscribeEvents();

      // Fills the boxes at construction, so they show the interactor's state before any later
      // update.
      UpdateRibbonToolStrip();
    }

    public override Syncfusion.Windows.Forms.Tools.ToolStripEx RibbonGroup
    {
      get
      {
        return m_RibbonGroup;
      }
    }

    private void InitializeChannelList()
    {
      var oldIsInitializing = m_IsInitializing;
      m_IsInitializing = true;

      toolStripComboBoxChannel.ComboBox.PopulateChannels(DataEnvironment);

      m_IsInitializing = oldIsInitializing;
    }

    private void InitializeComponentList(IReportObject reportContext)
    {
      var oldIsInitializing = m_IsInitializing;
      m_IsInitializing = true;

      // The component list is built from whatever text the channel box currently holds, so the
      // channel box must be filled and set first.
      toolStripComboBoxComponent.ComboBox.PopulateComponents(reportContext, toolStripComboBoxChannel.Text);

      m_IsInitializing = oldIsInitializing;
    }

    private void SetSelectedFixedChannel()
    {
      // With no interactor there is nowhere to store the choice, so the edit is silently dropped.
      if (VariableInteractor == null)
      {
        return;
      }
      VariableInteractor.SetSelectedFixedChannel(toolStripComboBoxChannel.Text);
    }

    private void SetSelectedFixedComponent()
    {
      if (VariableInteractor == null)
      {
        return;
      }
      VariableInteractor.SetSelectedFixedComponent(toolStripComboBoxComponent.Text);
    }

    protected override void UpdateRibbonToolStrip()
    {
      // The base update runs first, before this class refreshes its own controls.
      base.UpdateRibbonToolStrip();

      var oldIsInitializing = m_IsInitializing;
      m_IsInitializing = true;

      if (VariableInteractor != null)
      {
        ReportDefinitionReportContext reportContext = CreateReportContext();
        var reportFormula = new ReportFormula(VariableInteractor.InvariantReportFormula);
        ICustomFormulaSource customFormulaSource = GetCustomFormulaSource();

        // Channel
        InitializeChannelList();
        bool requiresChannel = VariableInteractor.RequiresChannel(reportFormula, customFormulaSource);
        toolStripComboBoxChannel.Text = VariableInteractor.GetFixedChannelDisplayValue(requiresChannel);
        toolStripComboBoxChannel.Enabled = requiresChannel;

        // Component
        InitializeComponentList(reportContext);
        bool requiresComponent = VariableInteractor.RequiresComponent(reportFormula, customFormulaSource);
        toolStripComboBoxComponent.Text = VariableInteractor.GetFixedComponentDisplayValue(requiresComponent);
        toolStripComboBoxComponent.Enabled = requiresComponent;

        // The group stays enabled if either value is needed. For example, requiresChannel true and
        // requiresComponent false leaves the group enabled with only the channel box active.
        Enabled = requiresComponent || requiresChannel;
      }
      else
      {
        // With no interactor, the boxes show placeholder resource texts and the whole group is
        // disabled.
        toolStripComboBoxChannel.Text = Resources.SelectedChannel;
        toolStripComboBoxComponent.Text = Resources.SelectedComponent;

        Enabled = false;
      }

      m_IsInitializing = oldIsInitializing;
    }

    private void OnLauncherClicked(object sender, EventArgs e)
    {
      LaunchPropertyDialog();
    }

    private void OnKeyUp(object sender, KeyEventArgs e)
    {
      if (m_IsInitializing)
      {
        return;
      }

      // Typed text is sent only when Return is pressed; any other key leaves it pending until
      // Validated or a list selection sends it.
      if (sender == toolStripComboBoxChannel)
      {
        if (e.KeyData == Keys.Return)
        {
          SetSelectedFixedChannel();
        }
      }
      else if (sender == toolStripComboBoxComponent)
      {
        if (e.KeyData == Keys.Return)
        {
          SetSelectedFixedComponent();
        }
      }
    }

    private void OnSelectedIndexChanged(object sender, EventArgs e)
    {
      if (m_IsInitializing)
      {
        return;
      }

      // Picking a list item sends it at once.
      if (sender == toolStripComboBoxChannel)
      {
        SetSelectedFixedChannel();
      }
      else if (sender == toolStripComboBoxComponent)
      {
        SetSelectedFixedComponent();
      }
    }

    /// <summary>
    /// Sends typed text when focus leaves the box, so an edit not confirmed with Return still
    /// reaches the interactor.
    /// </summary>
    private void OnValidated(object sender, EventArgs e)
    {
      if (m_IsInitializing)
      {
        return;
      }

      if (sender == toolStripComboBoxChannel)
      {
        SetSelectedFixedChannel();
      }
      else if (sender == toolStripComboBoxComponent)
      {
        SetSelectedFixedComponent();
      }
    }

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      // components is disposed only when it is not null.
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Puts the label panel and the combo-box panel side by side in the ribbon group and wires the
    /// launcher and combo-box events. The group's Image is set twice; the later Component16x16
    /// assignment is the one that takes effect.
    /// </summary>
    private void InitializeComponent()
    {
      var resources = new System.ComponentModel.ComponentResourceManager(typeof(SelectChannelComponentRibbonToolStrip));
      this.ribbonPanelMergeContainer = new Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer();
      this.m_RibbonGroup = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
      this.toolStripPanelItemLabels = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
      this.toolStripLabelChannel = new ToolStripLabel();
      this.toolStripLabelComponent = new ToolStripLabel();
      this.toolStripPanelItemComboBoxes = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
      this.toolStripComboBoxChannel = new ToolStripComboBox();
      this.toolStripComboBoxComponent = new ToolStripComboBox();
      this.ribbonPanelMergeContainer.SuspendLayout();
      this.m_RibbonGroup.SuspendLayout();
      this.SuspendLayout();
      this.ribbonPanelMergeContainer.Controls.Add(this.m_RibbonGroup);
      resources.ApplyResources(this.ribbonPanelMergeContainer, "ribbonPanelMergeContainer");
      this.ribbonPanelMergeContainer.Name = "ribbonPanelMergeContainer";
      this.ribbonPanelMergeContainer.OfficeColorScheme = Syncfusion.Windows.Forms.Tools.ToolStripEx.ColorScheme.Silver;
      this.ribbonPanelMergeContainer.ScrollPosition = 0;
      this.m_RibbonGroup.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Far;
      resources.ApplyResources(this.m_RibbonGroup, "m_RibbonGroup");
      this.m_RibbonGroup.ForeColor = System.Drawing.Color.MidnightBlue;
      this.m_RibbonGroup.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
      this.m_RibbonGroup.Image = null;
      this.m_RibbonGroup.Items.AddRange(new ToolStripItem[]
      {
        this.toolStripPanelItemLabels,
        this.toolStripPanelItemComboBoxes
      });
      this.m_RibbonGroup.Name = "m_RibbonGroup";
      this.m_RibbonGroup.Image = Resources.Component16x16;
      this.m_RibbonGroup.LauncherClick += this.OnLauncherClicked;
      this.toolStripPanelItemLabels.CausesValidation = false;
      this.toolStripPanelItemLabels.ForeColor = System.Drawing.Color.MidnightBlue;
      this.toolStripPanelItemLabels.Items.AddRange(new ToolStripItem[]
      {
        this.toolStripLabelChannel,
        this.toolStripLabelComponent
      });
      this.toolStripPanelItemLabels.Name = "toolStripPanelItemLabels";
      resources.ApplyResources(this.toolStripPanelItemLabels, "toolStripPanelItemLabels");
      this.toolStripPanelItemLabels.Transparent = true;
      this.toolStripLabelChannel.Name = "toolStripLabelChannel";
      this.toolStripLabelChannel.Padding = new System.Windows.Forms.Padding(0, 4, 0, 4);
      resources.ApplyResources(this.toolStripLabelChannel, "toolStripLabelChannel");
      this.toolStripLabelComponent.Name = "toolStripLabelComponent";
      this.toolStripLabelComponent.Padding = new System.Windows.Forms.Padding(0, 4, 0, 4);
      resources.ApplyResources(this.toolStripLabelComponent, "toolStripLabelComponent");
      this.toolStripPanelItemComboBoxes.CausesValidation = false;
      this.toolStripPanelItemComboBoxes.ForeColor = System.Drawing.Color.MidnightBlue;
      this.toolStripPanelItemComboBoxes.Items.AddRange(new ToolStripItem[]
      {
        this.toolStripComboBoxChannel,
        this.toolStripComboBoxComponent
      });
      this.toolStripPanelItemComboBoxes.Margin = new System.Windows.Forms.Padding(1, 1, 1, 0);
      this.toolStripPanelItemComboBoxes.Name = "toolStripPanelItemComboBoxes";
      resources.ApplyResources(this.toolStripPanelItemComboBoxes, "toolStripPanelItemComboBoxes");
      this.toolStripPanelItemComboBoxes.Transparent = true;
      this.toolStripComboBoxChannel.Margin = new System.Windows.Forms.Padding(1, 1, 1, 3);
      this.toolStripComboBoxChannel.Name = "toolStripComboBoxChannel";
      resources.ApplyResources(this.toolStripComboBoxChannel, "toolStripComboBoxChannel");
      this.toolStripComboBoxChannel.SelectedIndexChanged += this.OnSelectedIndexChanged;
      this.toolStripComboBoxChannel.KeyUp += this.OnKeyUp;
      this.toolStripComboBoxChannel.Validated += this.OnValidated;
      this.toolStripComboBoxComponent.Margin = new System.Windows.Forms.Padding(1);
      this.toolStripComboBoxComponent.Name = "toolStripComboBoxComponent";
      resources.ApplyResources(this.toolStripComboBoxComponent, "toolStripComboBoxComponent");
      this.toolStripComboBoxComponent.SelectedIndexChanged += this.OnSelectedIndexChanged;
      this.toolStripComboBoxComponent.KeyUp += this.OnKeyUp;
      this.toolStripComboBoxComponent.Validated += this.OnValidated;
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.ribbonPanelMergeContainer);
      this.Name = "SelectChannelComponentRibbonToolStrip";
      this.ribbonPanelMergeContainer.ResumeLayout(false);
      this.ribbonPanelMergeContainer.PerformLayout();
      this.m_RibbonGroup.ResumeLayout(false);
      this.m_RibbonGroup.PerformLayout();
      this.ResumeLayout(false);
    }
  }
}
