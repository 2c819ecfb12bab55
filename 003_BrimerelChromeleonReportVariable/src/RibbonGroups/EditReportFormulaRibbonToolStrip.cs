/*
 * Shows and edits the report formula of the current report variable in a ribbon group that holds a
 * formula text box, a button and a group launcher. The base class supplies VariableInteractor.
 * UpdateRibbonToolStrip copies that interactor's invariant formula into the box and enables the
 * control only while an interactor exists. Edits go from the box's FormulaChanged event to
 * ChangeReportFormula; if that throws, the message is shown and the stored formula is reloaded.
 * The box requests its evaluation context through ContextUpdateRequested, which is answered from
 * the base class's data environment. The button and the launcher both open the property window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using Dionex.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine;
using Brimerel.Chromeleon.UserInterface.VisualComponents.ReportApplication.Evaluation;
using Brimerel.Chromeleon.ReportVariablesView.Properties;
using Brimerel.Luna.ReportLayout.Interfaces.Extensions;

namespace Brimerel.Chromeleon.ReportVariablesView.RibbonGroups
{
    public sealed class EditReportFormulaRibbonToolStrip : ReportVariableRibbonToolStripBase
    {
        #region Construction and destruction

        /// <summary>
        /// The controls must exist before SubscribeEvents and UpdateRibbonToolStrip run, because
        /// the update writes into m_FormulaEditField and sets Enabled.
        /// </summary>
        public EditReportFormulaRibbonToolStrip(IReportVariableObjectInteractor interactor, DataEnvironment dataEnvironment, Dionex.Chromeleon.Evaluation.ReportCategories.ReportDefinition.IReportingContextConverter contextConverter)
          : base(interactor, dataEnvironment, contextConverter)
        {
            this.InitializeComponent();
            this.SubscribeEvents();
            this.UpdateRibbonToolStrip();

            // The parser localization is built for the current thread. The context handler
            // attached on the next line is detached again in Dispose.
            m_FormulaEditField.Model.ParserLocalization = Dionex.Common.ReportFormula.ReportFormula.CreateCurrentThreadParserLocalization();
            m_FormulaEditField.Model.ContextUpdateRequested += this.OnContextUpdateRequested;
        }

        #endregion
        #region Public properties

        public override ToolStripEx RibbonGroup
        {
            get { return m_RibbonGroup; }
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// The base call replaces VariableInteractor first, so the formula and the enabled state
        /// below always reflect the newly fetched interactor.
        /// </summary>
        protected override void UpdateRibbonToolStrip()
        {
            base.UpdateRibbonToolStrip();

            if (this.VariableInteractor != null)
            {
                m_FormulaEditField.InvariantFormula = this.VariableInteractor.InvariantReportFormula;
                this.Enabled = true;
            }
            else
            {
                m_FormulaEditField.InvariantFormula = string.Empty;
                this.Enabled = false;
            }
        }

        /// <summary>
        /// The custom formula source and its manager are assigned only while none is set, so this
        /// is retried on later requests whenever GetCustomFormulaSource returned null. A fresh
        /// context is built on every request.
        /// </summary>
        private void OnContextUpdateRequested(object sender, EventArgs e)
        {
            if (m_FormulaEditField.CustomFormulaSource == null)
            {
                m_FormulaEditField.CustomFormulaSource = this.GetCustomFormulaSource();
                m_FormulaEditField.CustomFormulaSourceManager = this.DataEnvironment.ContextHelper.CurrentCustomFormulaSourceManager;
            }

            m_FormulaEditField.Context = this.CreateReportContext();
        }

        private void OnFormulaChanged(object sender, EventArgs e)
        {
            if (this.VariableInteractor == null)
            {
                return;
            }

            try
            {
                // Comparing invariant forms skips a write when the box only re-raised the stored
                // formula, for example after UpdateRibbonToolStrip loaded it. The localized
                // Formula is what gets passed on.
                if (this.VariableInteractor.InvariantReportFormula != m_FormulaEditField.InvariantFormula)
                {
                    this.VariableInteractor.ChangeReportFormula(m_FormulaEditField.Formula);
                }
            }
            catch (Exception error)
            {
                // Reloading from the interactor puts the box back to the last accepted formula, so
                // the rejected text does not stay on screen.
                ShowErrorDialog(error.Message);
                UpdateRibbonToolStrip();
            }
        }

        private void OnShowFormulaEditorButtonClicked(object sender, EventArgs e)
        {
            LaunchPropertyDialog();
        }

        private void OnLauncherButtonClicked(object sender, EventArgs e)
        {
            LaunchPropertyDialog();
        }

        #endregion
        #region Disposing

        /// <summary>
        /// The ContextUpdateRequested handler was attached by hand in the constructor, so it is
        /// removed here before the components and the base class are disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_FormulaEditField.Model.ContextUpdateRequested -= this.OnContextUpdateRequested;
            }

            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion
        #region Implementation

        /// <summary>
        /// The panel item uses RowCount 2, so toolStripLabel1 sits above m_FormulaEditField next to
        /// the show-editor button. FormulaChanged and LauncherClick are wired here rather than in
        /// the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(EditReportFormulaRibbonToolStrip));
            this.ribbonPanelMergeContainer = new Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer();
            this.m_RibbonGroup = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
            this.toolStripButtonShowFormulaEditor = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripPanelItem1 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
            this.toolStripLabel1 = new System.Windows.Forms.ToolStripLabel();
            this.m_FormulaEditField = new Dionex.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.ToolStripFormulaTextBox();
            this.ribbonPanelMergeContainer.SuspendLayout();
            this.m_RibbonGroup.SuspendLayout();
            this.SuspendLayout();
            // 
            // ribbonPanelMergeContainer
            // 
            this.ribbonPanelMergeContainer.Controls.Add(this.m_RibbonGroup);
            resources.ApplyResources(this.ribbonPanelMergeContainer, "ribbonPanelMergeContainer");
            this.ribbonPanelMergeContainer.Name = "ribbonPanelMergeContainer";
            this.ribbonPanelMergeContainer.OfficeColorScheme = Syncfusion.Windows.Forms.Tools.ToolStripEx.ColorScheme.Managed;
            this.ribbonPanelMergeContainer.ScrollPosition = 0;
            // 
            // m_RibbonGroup
            // 
            this.m_RibbonGroup.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
            resources.ApplyResources(this.m_RibbonGroup, "m_RibbonGroup");
            this.m_RibbonGroup.DefaultDropDownDirection = System.Windows.Forms.ToolStripDropDownDirection.BelowRight;
            this.m_RibbonGroup.ForeColor = System.Drawing.Color.MidnightBlue;
            this.m_RibbonGroup.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_RibbonGroup.Image = global::Brimerel.Chromeleon.ReportVariablesView.Properties.Resources.ReportFormula_16x16;
            this.m_RibbonGroup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripButtonShowFormulaEditor,
            this.toolStripSeparator1,
            this.toolStripPanelItem1});
            this.m_RibbonGroup.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.m_RibbonGroup.Name = "m_RibbonGroup";
            this.m_RibbonGroup.ShowItemToolTips = true;
            this.m_RibbonGroup.ShowLauncher = true;
            this.m_RibbonGroup.LauncherClick += new System.EventHandler(this.OnLauncherButtonClicked);
            // 
            // toolStripButtonShowFormulaEditor
            // 
            this.toolStripButtonShowFormulaEditor.Image = global::Brimerel.Chromeleon.ReportVariablesView.Properties.Resources.ReportFormula_32x32;
            resources.ApplyResources(this.toolStripButtonShowFormulaEditor, "toolStripButtonShowFormulaEditor");
            this.toolStripButtonShowFormulaEditor.Name = "toolStripButtonShowFormulaEditor";
            this.toolStripButtonShowFormulaEditor.Click += new System.EventHandler(this.OnShowFormulaEditorButtonClicked);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            // 
            // toolStripPanelItem1
            // 
            this.toolStripPanelItem1.CausesValidation = false;
            this.toolStripPanelItem1.ForeColor = System.Drawing.Color.MidnightBlue;
            this.toolStripPanelItem1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel1,
            this.m_FormulaEditField});
            this.toolStripPanelItem1.Margin = new System.Windows.Forms.Padding(1, 8, 1, 0);
            this.toolStripPanelItem1.Name = "toolStripPanelItem1";
            this.toolStripPanelItem1.Padding = new System.Windows.Forms.Padding(2, 0, 2, 2);
            this.toolStripPanelItem1.RowCount = 2;
            resources.ApplyResources(this.toolStripPanelItem1, "toolStripPanelItem1");
            this.toolStripPanelItem1.Transparent = true;
            // 
            // toolStripLabel1
            // 
            this.toolStripLabel1.Name = "toolStripLabel1";
            resources.ApplyResources(this.toolStripLabel1, "toolStripLabel1");
            // 
            // m_FormulaEditField
            // 
            this.m_FormulaEditField.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(255)))));
            this.m_FormulaEditField.Margin = new System.Windows.Forms.Padding(3);
            this.m_FormulaEditField.Name = "m_FormulaEditField";
            this.m_FormulaEditField.OpenDialogButtonVisible = true;
            resources.ApplyResources(this.m_FormulaEditField, "m_FormulaEditField");
            this.m_FormulaEditField.TextColor = System.Drawing.SystemColors.WindowText;
            this.m_FormulaEditField.FormulaChanged += new System.EventHandler(this.OnFormulaChanged);
            // 
            // EditReportFormulaRibbonToolStrip
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.ribbonPanelMergeContainer);
            this.Name = "EditReportFormulaRibbonToolStrip";
            this.ribbonPanelMergeContainer.ResumeLayout(false);
            this.ribbonPanelMergeContainer.PerformLayout();
            this.m_RibbonGroup.ResumeLayout(false);
            this.m_RibbonGroup.PerformLayout();
            this.ResumeLayout(false);

        }
        #endregion
        #region Attributes

        private IContainer components;
        private Syncfusion.Windows.Forms.Tools.RibbonPanelMergeContainer ribbonPanelMergeContainer;
        private Syncfusion.Windows.Forms.Tools.ToolStripEx m_RibbonGroup;
        private ToolStripLabel toolStripLabel1;
        private Dionex.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine.ToolStripFormulaTextBox m_FormulaEditField;
        private System.Windows.Forms.ToolStripButton toolStripButtonShowFormulaEditor;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private Syncfusion.Windows.Forms.Tools.ToolStripPanelItem toolStripPanelItem1;

        #endregion
    }
}
