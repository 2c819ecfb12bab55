/*
 * Builds one ribbon tab out of five ribbon groups: an EditReportFormulaRibbonToolStrip, a
 * SelectChannelComponentRibbonToolStrip, and font, alignment and number-format strips for cells.
 * The first two share the report variable interactor, the data environment and the context
 * converter. The three cell strips work on the formatting interactor of the sheet reached through
 * the variable's single-cell interactor, and they share the sheet dialogs. Only each strip's
 * RibbonGroup is placed on the tab's panel. The strips themselves are kept in fields so that they
 * are disposed together with the tab.
 */
using System.Windows.Forms;
using Syncfusion.Windows.Forms.Tools;
using Dionex.Chromeleon.Evaluation.ReportCategories.ReportDefinition;
using Brimerel.Chromeleon.ReportLayout.RibbonUI.RibbonGroups;
using Brimerel.Chromeleon.UserInterface.VisualComponents.ReportApplication.Evaluation;
using Brimerel.Luna.ReportLayout.Interfaces.Extensions;
using Brimerel.Luna.ReportLayout.Interfaces.Interactors;
using Brimerel.Luna.ReportLayout.View.WinForms;

namespace Brimerel.Chromeleon.ReportVariablesView.RibbonGroups
{
    public class ReportVariableRibbonToolStripItem : ToolStripTabItem
    {
        #region Construction and destruction

        public ReportVariableRibbonToolStripItem(IReportVariableObjectInteractor interactor, DataEnvironment dataEnvironment, IReportingContextConverter contextConverter, ISheetDialogs sheetDialogs)
        {
            // The panel's name, text and tab index come from resources here, before any group is
            // added to it.
            this.InitializeComponent();
            
            m_EditFormulaRibbonToolStrip = new EditReportFormulaRibbonToolStrip(interactor, dataEnvironment, contextConverter);
            // Only the ToolStripEx returned by RibbonGroup goes onto the panel. The strip object
            // stays alive through the field, so its event subscriptions keep working.
            this.Panel.Controls.Add(m_EditFormulaRibbonToolStrip.RibbonGroup);

            m_SelectChannelComponentRibbonToolStrip = new SelectChannelComponentRibbonToolStrip(interactor, dataEnvironment, contextConverter);
            this.Panel.Controls.Add(m_SelectChannelComponentRibbonToolStrip.RibbonGroup);

            // The same formatting interactor feeds all three cell strips; alignment and number
            // format receive its sub-interactors.
            var cellFormattingInteractor = interactor.SingleCellObjectInteractor.ReportLayout.Sheet.Cells.Formatting;
            m_CellFontRibbonToolStrip = new CellFontRibbonToolStrip(cellFormattingInteractor, sheetDialogs);
            this.Panel.Controls.Add(m_CellFontRibbonToolStrip.RibbonGroup);

            m_CellAlignmentRibbonToolStrip = new CellAlignmentRibbonToolStrip(cellFormattingInteractor.Alignment, sheetDialogs);
            this.Panel.Controls.Add(m_CellAlignmentRibbonToolStrip.RibbonGroup);

            m_CellNumberFormatRibbonToolStrip = new CellNumberFormatRibbonToolStrip(cellFormattingInteractor.NumberFormat, sheetDialogs);
            this.Panel.Controls.Add(m_CellNumberFormatRibbonToolStrip.RibbonGroup);
        }

        #endregion

        #region Disposing

        /// <summary>
        /// Each strip was created by this tab and never added as a control itself, so it is
        /// disposed here explicitly. The null checks only matter if construction failed partway
        /// through.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            if (disposing)
            {
                if (m_EditFormulaRibbonToolStrip != null)
                {
                    m_EditFormulaRibbonToolStrip.Dispose();
                }

                if (m_SelectChannelComponentRibbonToolStrip != null)
                {
                    m_SelectChannelComponentRibbonToolStrip.Dispose();
                }

                if (m_CellFontRibbonToolStrip != null)
                {
                    m_CellFontRibbonToolStrip.Dispose();
                }

                if (m_CellAlignmentRibbonToolStrip != null)
                {
                    m_CellAlignmentRibbonToolStrip.Dispose();
                }

                if (m_CellNumberFormatRibbonToolStrip != null)
                {
                    m_CellNumberFormatRibbonToolStrip.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Implementation

        /// <summary>
        /// The 36-pixel left and right padding sets the tab item's margins; the panel caption is
        /// read from resources.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportVariableRibbonToolStripItem));
            this.Padding = new System.Windows.Forms.Padding(36, 1, 36, 1);
            this.Panel.Name = "";
            this.Panel.ScrollPosition = 0;
            this.Panel.TabIndex = ((int)(resources.GetObject("resource.TabIndex")));
            this.Panel.Text = resources.GetString("resource.Text");
            resources.ApplyResources(this, "$this");
        }

        #endregion

        #region Attributes

        /// <summary>
        /// These fields exist so that Dispose can reach the strips whose groups were handed to the
        /// panel.
        /// </summary>
        private readonly EditReportFormulaRibbonToolStrip m_EditFormulaRibbonToolStrip;
        private readonly SelectChannelComponentRibbonToolStrip m_SelectChannelComponentRibbonToolStrip;
        private readonly CellFontRibbonToolStrip m_CellFontRibbonToolStrip;
        private readonly CellAlignmentRibbonToolStrip m_CellAlignmentRibbonToolStrip;
        private readonly CellNumberFormatRibbonToolStrip m_CellNumberFormatRibbonToolStrip;
        private System.ComponentModel.IContainer components;
        #endregion
    }
}
