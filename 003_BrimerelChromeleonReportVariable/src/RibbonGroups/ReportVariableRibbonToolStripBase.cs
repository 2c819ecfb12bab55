/*
 * This is the shared base for the report variable ribbon groups. It holds the object interactor,
 * the data environment and the context converter, and keeps VariableInteractor set to whatever
 * Interactor.CreateReportVariableInteractor returns as a Chromeleon variable interactor. Cell
 * selection changes and added cell objects are routed to the base class's
 * OnUpdateRibbonToolStripRequested. Setting changes on the active sheet call UpdateRibbonToolStrip
 * directly. Derived classes override UpdateRibbonToolStrip and call this version first, so
 * VariableInteractor is current before they read it. The class also builds formula evaluation
 * contexts and exposes the current report definition as a custom formula source.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Dionex.Chromeleon.Data;
using Dionex.Chromeleon.Evaluation.ReportCategories.ReportDefinition;
using Brimerel.Chromeleon.UserInterface.VisualComponents.ReportApplication.Evaluation;
using Brimerel.Chromeleon.ReportLayout.RibbonUI;
using Brimerel.Chromeleon.ReportLayout.RibbonUI.RibbonGroups;
using Brimerel.Luna.ReportLayout.Interfaces.Chromeleon.EventArgs;
using Brimerel.Luna.ReportLayout.Interfaces.Chromeleon.Interactors.ReportVariables;
using Brimerel.Luna.ReportLayout.Interfaces.EventArgs;
using Brimerel.Luna.ReportLayout.Interfaces.Extensions;

namespace Brimerel.Chromeleon.ReportVariablesView.RibbonGroups
{
    public class ReportVariableRibbonToolStripBase : RibbonToolStripBase
    {
        /// <summary>
        /// The interactor must not be null, because its SingleCellObjectInteractor.ReportLayout is
        /// read for the base constructor before anything is stored.
        /// </summary>
        public ReportVariableRibbonToolStripBase(IReportVariableObjectInteractor interactor, DataEnvironment dataEnvironment, IReportingContextConverter contextConverter)
            : base(interactor.SingleCellObjectInteractor.ReportLayout)
        {
            this.Interactor = interactor;
            m_DataEnvironment = dataEnvironment;
            m_ReportingContextConverter = contextConverter;
            this.InitializeComponent();
        }

        protected DataEnvironment DataEnvironment
        {
            get { return m_DataEnvironment; }
        }

        protected IReportVariableObjectInteractor Interactor { get; private set; }

        protected IChromeleonReportVariableInteractor VariableInteractor
        {
            get { return m_VariableInteractor; }
            // The VariableSettingsChanged handler is moved from the old interactor to the new one
            // only when the reference changes. Assigning the same instance again therefore never
            // adds a second subscription, and assigning null just detaches.
            private set
            {
                if (m_VariableInteractor != value)
                {
                    if (m_VariableInteractor != null)
                    {
                        m_VariableInteractor.Events.VariableSettingsChanged -= OnVariableSettingsChanged;
                    }

                    m_VariableInteractor = value;

                    if (m_VariableInteractor != null)
                    {
                        m_VariableInteractor.Events.VariableSettingsChanged += OnVariableSettingsChanged;
                    }
                }
            }
        }

        protected override void UpdateRibbonToolStrip()
        {
            // A new interactor is requested on every update. The as cast yields null when the
            // result is not a Chromeleon variable interactor, which derived classes treat as
            // having no variable.
            this.VariableInteractor = this.Interactor.CreateReportVariableInteractor() as IChromeleonReportVariableInteractor;
        }

        /// <summary>
        /// Both layout events go to the base class's update handler. The check skips wiring when
        /// the layout interactor is null.
        /// </summary>
        protected override void SubscribeEvents()
        {
            base.SubscribeEvents();

            if (base.ReportLayoutInteractor != null)
            {
                base.ReportLayoutInteractor.Events.CurrentCellSelectionChanged += base.OnUpdateRibbonToolStripRequested;
                base.ReportLayoutInteractor.Events.CellObjectAdded += base.OnUpdateRibbonToolStripRequested;
            }
        }

        /// <summary>
        /// This also detaches the variable-settings handler, but m_VariableInteractor keeps its
        /// reference. A later assignment of that same instance would therefore not resubscribe.
        /// </summary>
        protected override void UnsubscribeEvents()
        {
            base.UnsubscribeEvents();

            if (base.ReportLayoutInteractor != null)
            {
                base.ReportLayoutInteractor.Events.CurrentCellSelectionChanged -= base.OnUpdateRibbonToolStripRequested;
                base.ReportLayoutInteractor.Events.CellObjectAdded -= base.OnUpdateRibbonToolStripRequested;
            }

            if (m_VariableInteractor != null)
            {
                m_VariableInteractor.Events.VariableSettingsChanged -= OnVariableSettingsChanged;
            }
        }

        /// <summary>
        /// The context is built from a fresh data environment context passed through the converter.
        /// With a variable its FixedChannel and FixedComponent are passed; with none, both are
        /// null.
        /// </summary>
        protected ReportDefinitionReportContext CreateReportContext()
        {
            var context = m_ReportingContextConverter.ConvertToReportingContext(this.m_DataEnvironment.CreateContext());
            if (VariableInteractor == null)
            {
                return context.CreateReportContext(null, null, false);
            }

            return context.CreateReportContext(VariableInteractor.FixedChannel, VariableInteractor.FixedComponent, false);
        }

        /// <summary>
        /// This returns null when the current report definition does not implement
        /// ICustomFormulaSource.
        /// </summary>
        protected ICustomFormulaSource GetCustomFormulaSource()
        {
            return m_DataEnvironment.ContextHelper.CurrentReportDefinition as ICustomFormulaSource;
        }

        /// <summary>
        /// The property window is made visible only when it already has content; otherwise the call
        /// does nothing.
        /// </summary>
        protected void LaunchPropertyDialog()
        {
            if (m_DataEnvironment.Environment.PropertyWindow.Content != null)
            {
                m_DataEnvironment.Environment.PropertyWindow.Visible = true;
            }
        }

        /// <summary>
        /// Changes on sheets other than the active one are ignored, so only the sheet shown in the
        /// layout triggers a refresh.
        /// </summary>
        private void OnVariableSettingsChanged(object sender, VariableSettingsChangedEventArgs e)
        {
            if (e.SheetName.Equals(base.ReportLayoutInteractor.Sheet.ActiveSheetName))
            {
                UpdateRibbonToolStrip();
            }
        }

        #region Disposing

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Implementation

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReportVariableRibbonToolStripBase));
            this.SuspendLayout();
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ReportVariableRibbonToolStripBase";
            this.ResumeLayout(false);
        }
        #endregion

        #region Fields

        /// <summary>
        /// This field is written only through the VariableInteractor setter, which keeps its event
        /// subscription in step with it.
        /// </summary>
        private IChromeleonReportVariableInteractor m_VariableInteractor;
        private readonly DataEnvironment m_DataEnvironment;
        private readonly IReportingContextConverter m_ReportingContextConverter;
        private IContainer components;

        #endregion
    }
}
