/*
 * Builds a ribbon group for inserting report variable objects into a report layout. Three
 * drop-down buttons list the sequence, injection and chromatogram variables. Each list is filled
 * on its first opening, and each entry inserts a default formula for its variable through the
 * interactor. A separate button opens a formula editor dialog and inserts whatever formula the
 * user confirms. Every insertion rechecks that the interactor allows another report variable
 * object, shows failures in a message box, and re-evaluates whether the group stays enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics.CodeAnalysis;
using Dionex.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor;
using Syncfusion.Windows.Forms.Tools;
using Dionex.Chromeleon.Evaluation.ReportCategories.Chromatogram;
using Dionex.Chromeleon.Evaluation.ReportCategories.Component;
using Dionex.Chromeleon.Evaluation.ReportCategories.Injection;
using Dionex.Chromeleon.Evaluation.ReportCategories.Sequence;
using Brimerel.Chromeleon.ReportLayout.RibbonUI.RibbonGroups;
using Dionex.Common.ReportFormula;
using Dionex.Common.ReportFormula.Categories;
using Brimerel.Luna.ReportLayout.Interfaces.Extensions;
using Brimerel.Luna.ReportProcessing.Interfaces.Chromeleon.DataAccess;
using Dionex.Chromeleon.Evaluation.ReportCategories.ReportDefinition;
using Brimerel.Luna.ReportLayout.Interfaces;

namespace Brimerel.Chromeleon.ReportVariablesView.RibbonGroups
{
	/// <summary>
	/// Contains a ribbon group used to insert Report Variables
	/// </summary>
	public sealed class InsertReportVariablesRibbonToolStrip : CellRibbonToolStripBase
    {
        #region private data members
        /// <summary>
        /// formula group control
        /// </summary>
        private ToolStripEx m_ReportFormulaGroup;

		private ToolStripPanelItem m_FormulaPanel1;
		private ToolStripDropDownButton m_DropDownSequenceFormulas;
		private ToolStripDropDownButton m_DropDownInjectionFormulas;
		private ToolStripDropDownButton m_DropDownChromatogramFormulas;
		private ToolStripSeparator toolStripSeparator2;
		private ToolStripButton m_BtReportFormulaEditor;

		/// <summary>
		/// <see cref="ToolStripItem"/> for all the variables menu
		/// </summary>
		private ToolStripItem m_AllChromatogramReportFormulasItem;

		/// <summary>
		/// <see cref="ToolStripItem"/> for all the variables menu
		/// </summary>
		private ToolStripItem m_AllInjectionReportFormulasItem;

		/// <summary>
		/// <see cref="ToolStripItem"/> for all the variables menu
		/// </summary>
		private ToolStripItem m_AllSequenceReportFormulasItem;

		private readonly IChromeleonDataEnvironment m_DataEnvironment;
		private readonly IReportingContextConverter m_ReportingContextConverter;

		#endregion private data members
		#region constructor
		/// <summary>
		/// Initializes a new instance of the <see cref="InsertReportVariablesRibbonToolStrip"/> class
		/// </summary>
		public InsertReportVariablesRibbonToolStrip(IReportObjectCollectionInteractor interactor, IChromeleonDataEnvironment env, IReportingContextConverter contextConverter)
            :base(interactor.ReportLayout)
        {
            // Interactor is read-only and set only here; the designer constructor leaves it null.
            Interactor = interactor;
			m_DataEnvironment = env ?? throw new ArgumentNullException(nameof(env));
			m_ReportingContextConverter = contextConverter ?? throw new ArgumentNullException(nameof(contextConverter));

			// InitializeComponent must run first, because UpdateRibbonToolStrip reads RibbonGroup,
			// the group created there, and would throw on a null group otherwise.
			InitializeComponent();
            SubscribeEvents();
            UpdateRibbonToolStrip();
        }
		#endregion constructor

		#region Windows Form Designer generated code

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();

			// The three m_All... items are created in the drop-down opening handlers, so each is
			// still null if its list was never opened.
			if (disposing)
			{
                if (m_AllChromatogramReportFormulasItem != null)
                {
                    m_AllChromatogramReportFormulasItem.Dispose();
                }

				if (m_AllInjectionReportFormulasItem != null)
				{
					m_AllInjectionReportFormulasItem.Dispose();
				}

				if (m_AllSequenceReportFormulasItem != null)
				{
					m_AllSequenceReportFormulasItem.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InsertReportVariablesRibbonToolStrip));
			this.m_ReportFormulaGroup = new Syncfusion.Windows.Forms.Tools.ToolStripEx();
			this.m_FormulaPanel1 = new Syncfusion.Windows.Forms.Tools.ToolStripPanelItem();
			this.m_DropDownSequenceFormulas = new System.Windows.Forms.ToolStripDropDownButton();
			this.m_DropDownInjectionFormulas = new System.Windows.Forms.ToolStripDropDownButton();
			this.m_DropDownChromatogramFormulas = new System.Windows.Forms.ToolStripDropDownButton();
			this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
			this.m_BtReportFormulaEditor = new System.Windows.Forms.ToolStripButton();
			this.m_ReportFormulaGroup.SuspendLayout();
			this.SuspendLayout();
			// 
			// m_ReportFormulaGroup
			// 
			this.m_ReportFormulaGroup.CaptionAlignment = Syncfusion.Windows.Forms.Tools.CaptionAlignment.Bottom;
			resources.ApplyResources(this.m_ReportFormulaGroup, "m_ReportFormulaGroup");
			this.m_ReportFormulaGroup.ForeColor = System.Drawing.Color.MidnightBlue;
			this.m_ReportFormulaGroup.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.m_ReportFormulaGroup.Image = Properties.Resources.ReportFormula_16x16;
			this.m_ReportFormulaGroup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.m_FormulaPanel1,
				this.toolStripSeparator2,
				this.m_BtReportFormulaEditor});
			this.m_ReportFormulaGroup.Name = "m_ReportFormulaGroup";
			this.m_ReportFormulaGroup.ShowItemToolTips = true;
			this.m_ReportFormulaGroup.ShowLauncher = false;
			// 
			// m_FormulaPanel1
			// 
			this.m_FormulaPanel1.CausesValidation = false;
			this.m_FormulaPanel1.ForeColor = System.Drawing.Color.MidnightBlue;
			this.m_FormulaPanel1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
				this.m_DropDownSequenceFormulas,
				this.m_DropDownInjectionFormulas,
				this.m_DropDownChromatogramFormulas});
			this.m_FormulaPanel1.Name = "m_FormulaPanel1";
			this.m_FormulaPanel1.ShowItemToolTips = true;
			resources.ApplyResources(this.m_FormulaPanel1, "m_FormulaPanel1");
			this.m_FormulaPanel1.Transparent = true;
			// 
			// m_DropDownSequenceFormulas
			// 
			this.m_DropDownSequenceFormulas.Image = Properties.Resources.Sequence_16x16;
			resources.ApplyResources(this.m_DropDownSequenceFormulas, "m_DropDownSequenceFormulas");
			this.m_DropDownSequenceFormulas.Name = "m_DropDownSequenceFormulas";
			this.m_DropDownSequenceFormulas.DropDownOpening += new System.EventHandler(this.OnSequenceDropDownOpening);
			// 
			// m_DropDownInjectionFormulas
			// 
			this.m_DropDownInjectionFormulas.Image = Properties.Resources.Sample_16x16;
			resources.ApplyResources(this.m_DropDownInjectionFormulas, "m_DropDownInjectionFormulas");
			this.m_DropDownInjectionFormulas.Name = "m_DropDownInjectionFormulas";
			this.m_DropDownInjectionFormulas.DropDownOpening += new System.EventHandler(this.OnInjectionDropDownOpening);
			// 
			// m_DropDownChromatogramFormulas
			// 
			this.m_DropDownChromatogramFormulas.Image = Properties.Resources.Chromatogram_16x16;
			resources.ApplyResources(this.m_DropDownChromatogramFormulas, "m_DropDownChromatogramFormulas");
			this.m_DropDownChromatogramFormulas.Name = "m_DropDownChromatogramFormulas";
			this.m_DropDownChromatogramFormulas.DropDownOpening += new System.EventHandler(this.OnChromatogramDropDownOpening);
			// 
			// toolStripSeparator2
			// 
			this.toolStripSeparator2.Name = "toolStripSeparator2";
			resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
			// 
			// m_BtReportFormulaEditor
			// 
			this.m_BtReportFormulaEditor.Image = Properties.Resources.ReportFormula_32x32;
			resources.ApplyResources(this.m_BtReportFormulaEditor, "m_BtReportFormulaEditor");
			this.m_BtReportFormulaEditor.Margin = new System.Windows.Forms.Padding(2, 1, 0, 2);
			this.m_BtReportFormulaEditor.Name = "m_BtReportFormulaEditor";
			this.m_BtReportFormulaEditor.Click += new System.EventHandler(this.OnAllVariablesButtonClick);
			// 
			// InsertReportVariablesRibbonToolStrip
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.m_ReportFormulaGroup);
			this.Name = "InsertReportVariablesRibbonToolStrip";
			this.m_ReportFormulaGroup.ResumeLayout(false);
			this.m_ReportFormulaGroup.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

        /// <summary>
        /// Parameterless constructor used by the designer
        /// </summary>
        private InsertReportVariablesRibbonToolStrip() 
        {
            // Only the controls are built; Interactor and the data fields stay null in this
            // instance.
            InitializeComponent();
        }

        private IReportObjectCollectionInteractor Interactor { get; }

        protected override void UpdateRibbonToolStrip() 
        {
			// The group is enabled only when an interactor exists, it permits another report
			// variable object, no frame object is selected and the sheet is not protected. The &&
			// chain stops at the first false, so a null Interactor is never dereferenced.
			RibbonGroup.Enabled = (Interactor != null) && Interactor.MayAddReportVariableObject() && !IsFrameObjectSelected && !IsSheetProtected;
        }

        public override ToolStripEx RibbonGroup
        {
            get { return m_ReportFormulaGroup; }
        }

		#endregion Windows Form Designer generated code

		#region event handlers and message receivers
		/// <summary>
		/// Shared by the three category click handlers: categoryId picks the category ('seq',
		/// 'injection' or 'chm') and description picks the variable, or is null.
		/// </summary>
		private void ExecuteInsertReportFormula(string categoryId, IReportVariableDescription description)
		{
			// Checked again at click time rather than relying on the enabled state of the group.
			if (Interactor.MayAddReportVariableObject())
			{
				try
				{
					// The default formula text is composed from a fresh report context for the
					// chosen category and variable. The ribbon is updated only after the add
					// succeeds, so its enabled state reflects the layout after the addition.
					Interactor.AddReportVariableObject(FormulaHelper.ComposeDefaultFormulaString(CreateReportContext(), categoryId, description, null));
					UpdateRibbonToolStrip();
				}
				catch (Exception ex)
				{
					// Any failure from composing or adding is shown with the product name as
					// caption and goes no further.
					MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}
		}

		private Dionex.Chromeleon.Evaluation.ReportCategories.ReportDefinition.ReportDefinitionReportContext CreateReportContext()
		{
			// Converts a context created from the data environment into a reporting context, then
			// wraps it as a report definition context; each call builds a new one.
			var context = m_ReportingContextConverter.ConvertToReportingContext(m_DataEnvironment.CreateContext());

			return ReportingContextExtensions.CreateReportContext(context, null, null, false);
		}

		private void OnSequenceDropDownOpening(object sender, EventArgs e)
		{
			// The list is built once: after the first opening it holds items, so later openings
			// return at once.
			if (m_DropDownSequenceFormulas.DropDownItems.Count > 0)
				return;

			// Variables come from the category's neutral instance and are listed in ascending
			// order of name under the default string comparer.
			IOrderedEnumerable<IReportVariableDescription> variables = SequenceReportCategory.NeutralInstance.Variables.OrderBy(v => v.Name);

			foreach (IReportVariableDescription variable in variables)
			{
				// The button's Tag carries the variable description, which the click handler reads
				// back.
				ToolStripItem button = new ToolStripButton(variable.Name)
				{
					Tag = variable
				};

				button.Click += OnSequenceFormulaButtonClick;
				m_DropDownSequenceFormulas.DropDownItems.Add(button);
			}
			m_DropDownSequenceFormulas.DropDownItems.Add(new ToolStripSeparator());

			// Kept in a field so the click handler can recognise it by reference and Dispose can
			// release it.
			m_AllSequenceReportFormulasItem = new ToolStripButton
			{
				Text = Properties.Resources.AllSequenceReportFormulas,
				Enabled = false
			};
			m_DropDownSequenceFormulas.DropDownItems.Add(m_AllSequenceReportFormulasItem);
		}

		private void OnSequenceFormulaButtonClick(object sender, EventArgs e)
		{
			// The trailing item is matched by reference and passes a null description.
			if (sender == m_AllSequenceReportFormulasItem)
			{
				ExecuteInsertReportFormula("seq", null);
				return;
			}

			// Any other button passes its Tag; a Tag that is not a description becomes null
			// through 'as'.
			if (sender is ToolStripButton toolStripButton)
			{
				ExecuteInsertReportFormula("seq", toolStripButton.Tag as IReportVariableDescription);
			}
		}

		/// <summary>
		/// Same once-only fill as the sequence list, using the injection category.
		/// </summary>
		private void OnInjectionDropDownOpening(object sender, EventArgs e)
		{
			if (m_DropDownInjectionFormulas.DropDownItems.Count > 0)
				return;

			IOrderedEnumerable<IReportVariableDescription> variables = InjectionReportCategory.NeutralInstance.Variables.OrderBy(v => v.Name);

			foreach (IReportVariableDescription variable in variables)
			{
				ToolStripItem button = new ToolStripButton(variable.Name)
				{
					Tag = variable
				};

				button.Click += OnInjectionFormulaButtonClick;
				m_DropDownInjectionFormulas.DropDownItems.Add(button);
			}
			m_DropDownInjectionFormulas.DropDownItems.Add(new ToolStripSeparator());

			m_AllInjectionReportFormulasItem = new ToolStripButton
			{
				Text = Properties.Resources.AllInjectionReportFormulas,
				Enabled = false
			};
			m_DropDownInjectionFormulas.DropDownItems.Add(m_AllInjectionReportFormulasItem);
		}

		/// <summary>
		/// Mirrors the sequence handler with category id 'injection'.
		/// </summary>
		private void OnInjectionFormulaButtonClick(object sender, EventArgs e)
		{
			if (sender == m_AllInjectionReportFormulasItem)
			{
				ExecuteInsertReportFormula("injection", null);
				return;
			}

			if (sender is ToolStripButton toolStripButton)
			{
				ExecuteInsertReportFormula("injection", toolStripButton.Tag as IReportVariableDescription);
			}
		}

		/// <summary>
		/// Same once-only fill as the sequence list, using the chromatogram category.
		/// </summary>
		private void OnChromatogramDropDownOpening(object sender, EventArgs e)
		{
			if (m_DropDownChromatogramFormulas.DropDownItems.Count > 0)
				return;

			IOrderedEnumerable<IReportVariableDescription> variables = ChromatogramReportCategory.NeutralInstance.Variables.OrderBy(v => v.Name);

			foreach (IReportVariableDescription variable in variables)
			{
				ToolStripItem button = new ToolStripButton(variable.Name)
				{
					Tag = variable
				};

				button.Click += OnChromatogramFormulaButtonClick;
				m_DropDownChromatogramFormulas.DropDownItems.Add(button);
			}
			m_DropDownChromatogramFormulas.DropDownItems.Add(new ToolStripSeparator());

			m_AllChromatogramReportFormulasItem = new ToolStripButton
			{
				Text = Properties.Resources.AllChromatogramReportFormulas,
				Enabled = false
			};
			m_DropDownChromatogramFormulas.DropDownItems.Add(m_AllChromatogramReportFormulasItem);
		}

		/// <summary>
		/// Mirrors the sequence handler with category id 'chm'.
		/// </summary>
		private void OnChromatogramFormulaButtonClick(object sender, EventArgs e)
		{
			if (sender == m_AllChromatogramReportFormulasItem)
			{
				ExecuteInsertReportFormula("chm", null);
				return;
			}

			if (sender is ToolStripButton toolStripButton)
			{
				ExecuteInsertReportFormula("chm", toolStripButton.Tag as IReportVariableDescription);
			}
		}

		private void OnAllVariablesButtonClick(object sender, EventArgs e)
		{
			// The dialog is disposed when the block ends, whether or not the user confirmed.
			using (ReducedFormulaEditorDialog dlg = new ReducedFormulaEditorDialog(null, null))
			{
				// The editor gets the same kind of report context the drop-down insertions use,
				// built from the current data environment.
				dlg.Editor.Context = CreateReportContext();

				if (dlg.ShowDialog() == DialogResult.OK)
				{
					if (Interactor.MayAddReportVariableObject())
					{
						try
						{
							// The editor's invariant formula text is inserted. The permission
							// check, ribbon update and error message follow the same pattern as
							// ExecuteInsertReportFormula.
							Interactor.AddReportVariableObject(dlg.Editor.InvariantFormula);
							UpdateRibbonToolStrip();
						}
						catch (Exception ex)
						{
							MessageBox.Show(ex.Message, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
						}
					}
				}
			}
        }
        #endregion event handlers and message receivers
    }
}
