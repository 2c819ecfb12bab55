/*
 * Adapts a sheet description to ISheet, exposing its name, modified and protected flags, and
 * lazily created cell and page-setup adapters. Before it reads rendered extents or hands out cells
 * or page setup, it makes its own sheet the parent's current sheet. That way the work happens with
 * this sheet current rather than whichever sheet was selected last.
 */
namespace Brimerel.Chromeleon.Sdk.Data
{
    using Dionex.Common.Controls.SpreadsheetControl;
    using Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition;

    using Brimerel.Chromeleon.Sdk.Interfaces.Data;
    using Brimerel.Chromeleon.Sdk.Interfaces.Data.Collections;

    using Brimerel.Chromeleon.Sdk.Common;
    using Brimerel.Chromeleon.Sdk.Data.Collections;

    internal class Sheet : AdapterItem<ISheetDescription>, ISheet
    {
        private IReportTemplate m_ReportTemplate;
        private ICellCollection m_CellCollection;
        private Brimerel.Chromeleon.Sdk.Interfaces.IPageSetup m_PageSetup;

        public Sheet(ISheetDescription adaptee, IReportTemplate reportTemplate)
            : base(adaptee)
        {
            m_ReportTemplate = reportTemplate;
        }

        #region properties
        internal IReportTemplate ReportTemplate
        {
            get { return m_ReportTemplate; }
        }

        /// <summary>
        /// The parent's current sheet is switched only when it is a different object, compared by
        /// reference. The assignment runs inside an activation scope that is disposed as soon as
        /// the assignment finishes.
        /// </summary>
        private void SelectSheet()
        {
            if (!object.ReferenceEquals(Adaptee, Adaptee.Parent.CurrentSheet))
            {
                using (new FormulaOneSideBySideActivationContextScope())
                {
                    Adaptee.Parent.CurrentSheet = Adaptee;
                }
            }
        }

        #endregion

        #region ISheet Members

        public bool IsModified
        {
            get { return Adaptee.IsModified; }
        }

        public bool IsProtected
        {
            get { return Adaptee.Protected; }
        }

        public string Name
        {
            get { return Adaptee.Name; }
        }

        public int LastRowIndex
        {
            get
            {
                SelectSheet();

                // The renderer is read only after selection, so it is read while this sheet is
                // current.
                return Adaptee.Renderer.LastRow;
            }
        }

        public int LastColumnIndex
        {
            get
            {
                SelectSheet();

                return Adaptee.Renderer.LastColumn;
            }
        }

        public ICellCollection Cells
        {
            get
            {
                // Selection runs on every access, even when the cell collection is already cached,
                // because another sheet may have been made current in between.
                SelectSheet();

                if (m_CellCollection == null)
                {
                    m_CellCollection = new CellCollection(this);
                }

                return m_CellCollection;
            }
        }

        public Brimerel.Chromeleon.Sdk.Interfaces.IPageSetup PageSetup
        {
            get
            {
                SelectSheet();

                if (m_PageSetup == null)
                {
                    // Built once from the description and reused on later calls; the sheet is
                    // still selected each time.
                    m_PageSetup = new PageSetup(Adaptee);
                }

                return m_PageSetup;
            }
        }
        #endregion
    }
}
