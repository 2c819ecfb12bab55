using Dionex.Chromeleon.Common.DataTypes;
using Dionex.Chromeleon.Common.Symbols.Interfaces;
using Dionex.Chromeleon.Evaluation.ReportCategories.ReportContext;
using Dionex.Chromeleon.Functionality.DataItemUtilities;
using Dionex.Chromeleon.InstrumentMethod.Interfaces;
using Dionex.Chromeleon.Symbols.Helper;
using Dionex.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog;
using Dionex.Common.Controls.SpreadsheetControl;
using Dionex.Common.LogicUtil.TrayLayout;
using Unit = Dionex.Common.PhysicalUnits.Unit;
using Dionex.Common.ReportFormula;
using log4net;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Data.Collections;
using Brimerel.Chromeleon.Sdk.Evaluation;
using Brimerel.Chromeleon.Sdk.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Evaluation;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Interfaces.Types.Collections;
using Brimerel.Chromeleon.Sdk.Properties;
using Brimerel.Chromeleon.Sdk.Types;
using Brimerel.Chromeleon.Sdk.Types.Collections;
using Brimerel.Chromeleon.Sdk.Utilities;
using DataTypesIRange = Dionex.Chromeleon.Common.DataTypes.IRange<double>;
using Range = Dionex.Chromeleon.Common.DataTypes.Range<double>;
using TypeNumeric = Dionex.Chromeleon.Common.DataTypes.TypeNumeric;
using TypeString = Dionex.Chromeleon.Common.DataTypes.TypeString;
using ITypeNumeric = Dionex.Chromeleon.Common.DataTypes.ITypeNumeric;
using RackPosition = Dionex.Common.LogicUtil.TrayLayout.RackPosition;

namespace Brimerel.Chromeleon.Sdk.Data
{
    /// <summary>
    /// A Chromeleon <see cref="ISequence">Sequence</see>.
    /// </summary>
    internal class Sequence : ParentItem<Dionex.Chromeleon.Data.ISequence>, ISequence
    {
        static readonly ILog s_Logger = LogManager.GetLogger(typeof(Sequence));

        private InjectionList m_InjectionListAdapter;
        private ParentCustomFieldCollection m_CustomFieldCollectionAdapter;
        private IElectronicReport m_ElectronicReportAdapter ;
        private ElectronicSignature m_ElectronicSignatureAdapter;

        #region Constructors and Overrides

        /// <summary>
        /// Create a new instance wrapping an opened sequence.
        /// </summary>
        /// <param name="adaptee">The adaptee sequence.</param>
        /// <exception cref="ArgumentException">Unexpected adaptee sequence type.</exception>
        public Sequence(Dionex.Chromeleon.Data.ISequence adaptee)
        {
            Initialize(adaptee);
        }

        /// <summary>
        /// Create a new instance with a new underlying sequence.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <exception cref="DataException">Sequence creation failure attempted.</exception>
        public Sequence(string name)
        {
            // The privilege is checked before the underlying sequence is created, so a denied
            // caller leaves nothing behind.
            CheckPrivilege("CreateSequence");

            Dionex.Chromeleon.Data.Sequence newSequence = new Dionex.Chromeleon.Data.Sequence(name);
            
            Initialize(newSequence);
        }

        /// <summary>
        /// Override of Delete
        /// </summary>
        public override void Delete()
        {
            // The signature is checked before the base delete runs, so a signed sequence is never
            // partly removed.
            if (ElectronicSignature.Status != SignatureStatus.Unsigned)
            {
                throw new DataException(Resources.DeleteSignedSequence);
            }

            base.Delete();
        }

        protected override void HookUpChildCollectionObserver(ChildCollection childCollection)
        {
            // The base observer is hooked up first. The injection adapter is built here only once,
            // and the Injections getter builds an identical one if this has not run, so both paths
            // must stay in step.
            base.HookUpChildCollectionObserver(childCollection);

            //Replaces the base version and hooks up a new observer
            if (m_InjectionListAdapter == null)
            {
                // A missing child collection here is an internal error rather than something to
                // build later, because the injection adapter is bound to it.
                if (childCollection == null)
                {
                    throw new SdkException(Resources.InternalError);
                }

                m_InjectionListAdapter = new InjectionList(Adaptee.Injections,
                                                           Adaptee,
                                                           childCollection);
                HookChildListNotification(m_InjectionListAdapter, () => Injections);

                //Example of HookChildPropertyNotification usage.
                //We re-raise Injections property change notifications on behalf of the child collection.
                HookChildPropertyNotification(m_InjectionListAdapter, () => Injections);
            }
        }
        
        /// <summary>
        /// Base handling runs first. Only structural or value changes to the custom field list need
        /// the extra privilege. Other change types and other child lists pass unchecked.
        /// </summary>
        protected override void OnChildListChanging(object sender, ListChangingEventArgs e)
        {
            base.OnChildListChanging(sender, e);

            if (sender == m_CustomFieldCollectionAdapter)
            {
                if (e.ListChangingType == ListChangingType.ItemAdding ||
                    e.ListChangingType == ListChangingType.ItemDeleting ||
                    e.ListChangingType == ListChangingType.ItemMoving ||
                    e.ListChangingType == ListChangingType.ItemUpdating)
                {
                    CheckPrivilege("ManageSequenceVariables");
                }
            }
        }

        public IWorkflow OriginalWorkflow
        {
            get
            {
                if (Adaptee.OriginalProcedure != null)
                {
                    return Adaptee.OriginalProcedure.GetSdkWrapper() as IWorkflow;
                }

                return null;
            }
        }

        protected override void NotifyPropertyChanging(string info)
        {
            // Modifications on read-only sequences are prohibited (with the exception of deleting a read-only sequence)
            if (IsReadOnly &&
                !CheckPropertyName(info, () => Parent) && //This cannot be unlocked.
                !CheckPropertyName(info, () => IsDeleted)) //Allow deleting a read-only sequence
            {
                //To unlock the data item - lock again - but now writable!
                if (!CheckPropertyName(info, () => IsReadOnly) || !IsSelfLocked)
                {
                    throw new DataException(Resources.ModifyReadOnlyDataItem);
                }
            }

            //Modify a signed sequence is prohibited
            if (!CheckPropertyName(info, () => ElectronicSignature) &&
                !CheckPropertyName(info, () => Parent) && //This cannot be unlocked.
                ElectronicSignature.Status != SignatureStatus.Unsigned)
            {
                throw new DataException(Resources.ModifySignedSequence);
            }

            base.NotifyPropertyChanging(info);
        }

        /// <summary>
        /// Reset all property adapters.
        /// </summary>
        protected override void ResetAdapters()
        {
            base.ResetAdapters();

            if (m_InjectionListAdapter != null)
            {
                //HookChildListNotification automatically dehooks property notification inside.
                UnHookChildListNotification(m_InjectionListAdapter, () => Injections);
                m_InjectionListAdapter = null;
            }

            if (m_CustomFieldCollectionAdapter != null)
            {
                //HookChildListNotification automatically dehooks property notification inside.
                UnHookChildListNotification(m_CustomFieldCollectionAdapter, () => CustomFields);
                m_CustomFieldCollectionAdapter = null;
            }

            // These hold no subscriptions, so clearing them is enough. The getters recreate them
            // on demand.
            m_ElectronicReportAdapter = null;
            m_ElectronicSignatureAdapter = null;
        }

        protected override void NotifyPropertyChanged(string info)
        {
            // The electronic report is renamed after the sequence name has changed and before
            // listeners are notified, so they see both names already in step. A report object that
            // is not the internal ElectronicReport type is treated as an internal error.
            if (CheckPropertyName(info, () => Name)
                //We do not need to worry about renaming the electronic report when the electronic report object
                //is the transaction object since it has not yet been renamed.
                && ElectronicReport != null)
            {
                ElectronicReport areport = ElectronicReport as ElectronicReport;

                if (areport == null)
                {
                    throw new SdkException(Resources.InternalError);
                }

                areport.Rename(Name);
            }
            base.NotifyPropertyChanged(info);
        }

        protected override IEnumerable<string> OnGetPrivilegeIds(PrivilegedOperation operation)
        {
            List<string> privilegeIds = new List<string>(base.OnGetPrivilegeIds(operation));

            switch (operation)
            {
                case PrivilegedOperation.Create:
                    privilegeIds.Add("CreateSequence");
                    break;

                case PrivilegedOperation.Copy:
                    privilegeIds.Add("CopySequence");
                    break;

                case PrivilegedOperation.Move:
                    privilegeIds.Add("MoveSequence");
                    break;

                case PrivilegedOperation.Delete:
                    // Deleting a locked sequence requires a separate privilege from deleting an
                    // unlocked one.
                    privilegeIds.Add(IsReadOnly ? "DeleteLockedSequence" : "DeleteSequence");
                    break;

                case PrivilegedOperation.Rename:
                    // Renaming needs a stronger privilege once any raw data exists.
                    privilegeIds.Add(this.HasRawData() ? "RenameSequenceWithRawData" : "RenameSequence");
                    break;

                case PrivilegedOperation.Modify:
                    privilegeIds.Add("ModifySequence");
                    break;

                case PrivilegedOperation.Lock:
                    privilegeIds.Add("LockSequence");
                    break;

                case PrivilegedOperation.Unlock:
                    privilegeIds.Add("UnlockSequence");
                    break;
            }

            return privilegeIds;
        }

        protected override void CheckLockedForDelete()
        {

            // A lock held by this session does not block deletion; a lock held elsewhere does.
            if (IsReadOnly && !IsSelfLocked)
            {
                throw new DataException(Resources.ModifyReadOnlyDataItem);
            }
        }

        #endregion


        #region Implementation of ISequence

        /// <summary>
        /// Gets or sets the name of the instrument to which this sequence belongs to. Adaption of 
        /// <see cref="Dionex.Chromeleon.Data.Sequence.Instrument"/>.
        /// </summary>
        /// <value>
        /// The name of the instrument.
        /// </value>
        public string Instrument
        {
            get
            {
                return Adaptee.Instrument;
            }

            set
            {
                this.SetPropertyValue(value,
                                      () => Instrument,
                                      (newValue) =>
                                      {
                                          Adaptee.Instrument = newValue;
                                          // This runs inside the setter's change action, after the
                                          // new instrument name is stored. It is called without
                                          // connecting, so setting the property never waits on an
                                          // instrument connection, and its errors are swallowed
                                          // into the return value.
                                          UpdateInstrumentTypeDefinition();
                                      });
            }
        }

        /// <summary>
        /// Gets or sets the URI of the instrument to which this sequence belongs to. Adaption of 
        /// <see cref="Dionex.Chromeleon.Data.Sequence.InstrumentUri"/>.
        /// </summary>
        /// <value>
        /// The URI of the instrument.
        /// </value>
        public Uri InstrumentUri
        {
            get
            {
                return Adaptee.InstrumentUri;
            }

            set
            {
                this.SetPropertyValue(value,
                                      () => InstrumentUri,
                                      (newValue) =>
                                      {
                                          Adaptee.InstrumentUri = newValue;
                                          // Same as for Instrument. The lookup uses the URI just
                                          // assigned, and a null URI leaves the types unchanged.
                                          UpdateInstrumentTypeDefinition();
                                      });
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the sequence has been frozen. Adaption of
        /// <see cref="Dionex.Chromeleon.Data.Sequence.Locked"/>.
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return Adaptee.Locked;
            }
            set
            {
                this.SetPropertyValue(value, () => IsReadOnly,
                                      (newValue) =>
                                      {
                                          Adaptee.Locked = newValue;
                                      });
            }
        }

        /// <summary>
        /// Gets or sets the description of this sequence. Adaption of 
        /// <see cref="Dionex.Chromeleon.Data.Sequence.Title"/>.
        /// </summary>
        public string Description
        {
            get
            {
                return Adaptee.Title;
            }

            set
            {
                this.SetPropertyValue(value,
                                      () => Description,
                                      (newValue) =>
                                      {
                                          Adaptee.Title = newValue;
                                      });
            }
        }

        /// <summary>
        /// Gets the collection of custom fields for the sequence. Adaption of 
        /// <see cref="Dionex.Chromeleon.Data.Sequence.CustomFields"/> and
        /// <see cref="Dionex.Chromeleon.Data.Sequence.CustomFieldValues"/>.
        /// </summary>
        public IParentCustomFieldCollection CustomFields
        {
            get
            {
                if (m_CustomFieldCollectionAdapter == null)
                {
                    // The adapter is created on first access and hooked so that list changes on it
                    // go through OnChildListChanging, which enforces the variables privilege.
                    m_CustomFieldCollectionAdapter = new ParentCustomFieldCollection(Adaptee.CustomFields,
                                                                                     Adaptee.CustomFieldValues,
                                                                                     FieldDefinitionContext.Sequence);
                    HookChildListNotification(m_CustomFieldCollectionAdapter, () => CustomFields);
                }

                return m_CustomFieldCollectionAdapter;
            }
        }

        /// <summary>
        /// Gets or sets the server name (if any). Adaption of 
        /// <see cref="Dionex.Chromeleon.Data.Sequence.Server"/>.
        /// </summary>
        public string Server
        {
            get
            {
                return Adaptee.Server;
            }
            set
            {
                this.SetPropertyValue(value, () => Server,
                                      (newValue) =>
                                      {
                                          Adaptee.Server = newValue;
                                      });
            }
        }

        /// <summary>
        /// Gets the list of injections for this sequence. Adaption of 
        /// <see cref="Dionex.Chromeleon.Data.Sequence.Injections"/>.
        /// </summary>
        public IInjectionList Injections
        {
            get
            {
                //By overriding HookUpChildCollectionObserver, we do not have to do a lazy loading on children collection.
                //We can directly call base class method to get the collection (which is already loaded by constructor).
                ChildCollection childCollection = Children as ChildCollection;
                if (childCollection == null)
                {
                    throw new SdkException(Resources.InternalError);
                }

                if (m_InjectionListAdapter == null)
                {
                    m_InjectionListAdapter = new InjectionList(Adaptee.Injections,
                                                               Adaptee,
                                                               childCollection);
                    HookChildListNotification(m_InjectionListAdapter, () => Injections);

                    //Example of HookChildPropertyNotification usage.
                    //We re-raise Injections property change notifications on behalf of the child collection.
                    HookChildPropertyNotification(m_InjectionListAdapter, () => Injections);
                }

                return m_InjectionListAdapter;
            }
        }

        /// <summary>
        /// Gets the collection of report templates in this sequence. Adaption of 
        /// <see cref="Dionex.Chromeleon.Functionality.Data.DataItemUtilities.SequenceHelpers.ExtractReportDefinitions"/>.
        /// </summary>
        public IEnumerable<IReportTemplate> ReportTemplates
        {
            get
            {
                // Only report templates are kept from the mixed children. The query is lazy and
                // re-reads Children each time it is enumerated.
                return Children.Cast<IDataItem>().Where(d => d is IReportTemplate).Select(d => d as IReportTemplate);
            }
        }

        /// <summary>
        /// Gets or sets the name of the default channel used in this sequence. Adaption of 
        /// <see cref="Dionex.Chromeleon.Data.Sequence.PreferredChannel"/>.
        /// </summary>
        public string DefaultChannel
        {
            get
            {
                return Adaptee.PreferredChannel;
            }
            set
            {
                this.SetPropertyValue(value,
                                      () => DefaultChannel,
                                      (newValue) =>
                                      {
                                          Adaptee.PreferredChannel = newValue;
                                      });
            }
        }

        /// <summary>
        /// Gets or sets the name of the default report template. Adaption of 
        /// <see cref="Dionex.Chromeleon.Data.Sequence.PreferredReportDefinitionName"/>.
        /// </summary>
        public string DefaultReportTemplateName
        {
            get
            {
                return Adaptee.PreferredReportDefinitionName;
            }
            set
            {
                this.SetPropertyValue(value,
                                      () => DefaultReportTemplateName,
                                      (newValue) =>
                                      {
                                          Adaptee.PreferredReportDefinitionName = newValue;
                                      });
            }
        }

        /// <summary>
        /// Gets the default report template. Adaption of 
        /// <see cref="Dionex.Chromeleon.Data.Sequence.PreferredReportDefinition"/>.
        /// </summary>        
        public IReportTemplate DefaultReportTemplate
        {
            get
            {
                // A template is returned only when a name is set and that name exists in the
                // sequence's report definitions. A dangling preferred name yields null instead of
                // a stale definition.
                if (!string.IsNullOrEmpty(DefaultReportTemplateName) &&
                    Adaptee.ReportDefinitions.ContainsKey(DefaultReportTemplateName) &&
                    Adaptee.PreferredReportDefinition != null)
                {
                    return Adaptee.PreferredReportDefinition.GetSdkWrapper() as IReportTemplate;
                }

                return null;
            }
        }

        /// <summary>
        /// Gets electronic report. Adaption of 
        /// <see cref="Dionex.Chromeleon.Data.Sequence.ElectronicReports"/>.
        /// A sequence can have at most one electronic reports
        /// </summary>        
        public IElectronicReport ElectronicReport
        {
            get
            {
                Dionex.Chromeleon.Data.IElectronicReport currentAdaptee = null;

                // Only the first electronic report is considered. A sequence is expected to have
                // at most one.
                if (Adaptee.ElectronicReports.Count > 0)
                {
                    currentAdaptee = Adaptee.ElectronicReports[0];
                }

                // The cached wrapper is dropped when the report is gone and replaced when a
                // different report, by Id, has taken its place. Otherwise the same wrapper is
                // returned.
                if (currentAdaptee == null)
                {
                    m_ElectronicReportAdapter = null;
                }
                else if (m_ElectronicReportAdapter == null)
                {
                    m_ElectronicReportAdapter = currentAdaptee.GetSdkWrapper() as IElectronicReport;
                }
                else if (!currentAdaptee.Id.Equals(m_ElectronicReportAdapter.Id))
                {
                    m_ElectronicReportAdapter = currentAdaptee.GetSdkWrapper() as IElectronicReport;
                }

                return m_ElectronicReportAdapter;
            }
        }

        /// <summary>
        /// Prints the sequence. Adaption of 
        /// <see cref="Dionex.Chromeleon.Functionality.Printing.PrintHelper.PrintReport(ReportDefinition, string, PrinterSettings, IKeyValueCollection, System.Func{ReportSheet, bool})"/> and
        /// <see cref="Dionex.Chromeleon.Functionality.Printing.PrintHelper.CreatePrinterSettings(string, PrinterSettings)"/>.
        /// </summary>
        /// <returns>
        /// An instance of <see cref="IPrintReportResult"/> specifying the report print result.
        /// </returns>
        public IPrintReportResult Print()
        {
            // Without a default template, printing fails with an explicit message instead of a
            // null dereference.
            if (DefaultReportTemplate == null) throw new SdkException(Resources.PrintFailedNoDefaultReportTemplate);
            return DefaultReportTemplate.Print(Injections, DefaultChannel);
        }

        /// <summary>
        /// Prints the report. Adaption of 
        /// <see cref="Dionex.Chromeleon.Functionality.Printing.PrintHelper.PrintReport(ReportDefinition, string, PrinterSettings, IKeyValueCollection, System.Func{ReportSheet, bool})"/>.
        /// </summary>
        /// <param name="reportTemplate">The report template.</param>
        /// <param name="channel">The channel.</param>
        /// <param name="printerSettings">The printer settings.</param>
        /// <param name="sheetsToPrintDelegate">The delegate that allows specifying which sheets should be printed.</param>
        /// <returns>
        /// An instance of <see cref="IPrintReportResult"/> specifying the report print result.
        /// </returns>
        public IPrintReportResult Print(IReportTemplate reportTemplate, string channel, PrinterSettings printerSettings, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToPrintDelegate)
        {
            if (reportTemplate == null)
            {
                throw new ArgumentNullException("reportTemplate");
            }

            //The print call will validate the channel name.
            return reportTemplate.Print(Injections, channel, printerSettings, sheetsToPrintDelegate);
        }

        /// <summary>
        /// Creates the ELC report for this sequence using the default report template. Adaption of 
        /// <see cref="EnterpriseSequenceLifeCycleHelper.CreateElectronicReport"/>.
        /// </summary>
        /// <returns>An instance of <see cref="IElectronicReportCreationResult"/> specifying the result.</returns>
        /// <exception cref="SdkException">Thrown when the creation of the ELC report has not succeeded</exception>
        public IElectronicReportCreationResult CreateElectronicReport()
        {
            if (DefaultReportTemplate == null)
            {
                throw new SdkException(Resources.ElectronicReportCreationFailedNoDefaultReportTemplate);
            }

            return CreateElectronicReport(DefaultReportTemplate, DefaultChannel, null);
        }

        /// <summary>
        /// Creates the ELC report for this sequence using the given report template and channel from these two report template.       
        /// Adaption of 
        /// <see cref="EnterpriseSequenceLifeCycleHelper.CreateElectronicReport"/>.
        /// The ELC report is stored in the Add. Data" folder
        /// </summary>
        /// <param name="reportTemplate">Report template to be used for creating the ELC report</param>
        /// <param name="channel">Channel name to be used</param>
        /// <param name="sheetsToFreezeDelegate">The delegate that allows specifying which sheets should be printed.</param>
        /// <returns>An instance of <see cref="IElectronicReportCreationResult"/> specifying the result.</returns>
        /// <exception cref="SdkException">Thrown when the creation of the ELC report has not succeeded</exception>
        public IElectronicReportCreationResult CreateElectronicReport(IReportTemplate reportTemplate, string channel, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToFreezeDelegate)   
        {
            if (reportTemplate == null)
            {
                throw new ArgumentNullException("reportTemplate");
            }

            // An empty channel name is rejected the same way as a null one.
            if (string.IsNullOrEmpty(channel))
            {
                throw new ArgumentNullException("channel");
            }

            // The template must be one of this sequence's own children.
            if (!Children.Contains(reportTemplate))
            {
                throw new ArgumentException(string.Format(Brimerel.Chromeleon.Sdk.Properties.Resources.ReportTemplateNotFound, reportTemplate.Name));
            }

            PrintLog log;
            // The template adds the new report to this sequence. A null result means creation did
            // not happen, and the log is returned without touching the cached wrapper.
            var electronicReport = (reportTemplate as ReportTemplate).CreateElectronicReport(this, channel, sheetsToFreezeDelegate, out log);
            if (electronicReport == null) return new ElectronicReportCreationResult(null, log);

            // The new report must now be the sequence's first electronic report. Anything else is
            // treated as a failed addition rather than returned to the caller.
            if (electronicReport.Id != Adaptee.ElectronicReports[0].Id)
            {
                throw new Exception("Electronic Report was not added to sequence");
            }

            // The cached wrapper is refreshed straight away so ElectronicReport returns the new
            // report without waiting for an Id comparison.
            m_ElectronicReportAdapter = Adaptee.ElectronicReports[0].GetSdkWrapper() as IElectronicReport;
            return new ElectronicReportCreationResult(m_ElectronicReportAdapter, log);
        }

        /// <summary>
        /// Exports the sequence.
        /// </summary>
        /// <returns>An instance of <see cref="IExportReportResult"/> specifying the report export result.</returns>
        public IExportReportResult Export()
        {
            if (DefaultReportTemplate == null)
            {
                throw new SdkException(Resources.ExportFailedNoDefaultReportTemplate);
            }

            return DefaultReportTemplate.Export(Injections, DefaultChannel);
        }

        /// <summary>
        /// Exports to excel.
        /// </summary>
        /// <param name="reportTemplate">The report template to use to export.</param>
        /// <param name="channel">The channel used to export.</param>
        /// <param name="fileName">File name to export to.</param>
        /// <param name="sheetsToExportToExcelDelegate">The delegate that determines what sheets should be modified.</param>
        /// <returns>An instance of <see cref="IExportReportResult"/> specifying the report export result.</returns>
        public IExportReportResult ExportToExcel(IReportTemplate reportTemplate, string channel, string fileName, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToExportToExcelDelegate)
        {
            if (reportTemplate == null)
            {
                throw new ArgumentNullException("reportTemplate");
            }

            return reportTemplate.ExportToExcel(Injections, channel, fileName, sheetsToExportToExcelDelegate);
        }

        /// <summary>
        /// Exports to pdf.
        /// </summary>
        /// <param name="reportTemplate">The report template to use to export.</param>
        /// <param name="channel">The channel used to export.</param>
        /// <param name="fileName">File name to export to.</param>
        /// <param name="sheetsToExportToPdfDelegate">The delegate that determines what sheets should be modified.</param>
        /// <returns>An instance of <see cref="IExportReportResult"/> specifying the report export result.</returns>
        public IExportReportResult ExportToPdf(IReportTemplate reportTemplate, string channel, string fileName, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToExportToPdfDelegate)
        {
            if (reportTemplate == null)
            {
                throw new ArgumentNullException("reportTemplate");
            }

            return reportTemplate.ExportToPdf(Injections, channel, fileName, sheetsToExportToPdfDelegate);
        }

        /// <summary>
        /// Exports to text.
        /// </summary>
        /// <param name="reportTemplate">The report template to use to export.</param>
        /// <param name="channel">The channel used to export.</param>
        /// <param name="fileName">File name to export to.</param>
        /// <param name="sheetsToExportToTextDelegate">The delegate that determines what sheets should be exported.</param>
        /// <returns>An instance of <see cref="IExportReportResult"/> specifying the report export result.</returns>
        public IExportReportResult ExportToText(IReportTemplate reportTemplate, string channel, string fileName, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToExportToTextDelegate)
        {
            if (reportTemplate == null)
            {
                throw new ArgumentNullException("reportTemplate");
            }

            return reportTemplate.ExportToText(Injections, channel, fileName, sheetsToExportToTextDelegate);
        }

        /// <summary>
        /// Exports to GAML.
        /// </summary>
        /// <param name="reportTemplate">The report template to use to export.</param>
        /// <param name="channel">The channel used to export.</param>
        /// <param name="fileName">File name to export to.</param>
        /// <param name="sheetsToExportToGamlDelegate">The delegate that allows specifying the sheets that have to be exported.</param>
        /// <returns>An instance of <see cref="IExportReportResult"/> specifying the report export result.</returns>
        public IExportReportResult ExportToGaml(IReportTemplate reportTemplate, string channel, string fileName, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToExportToGamlDelegate)
        {
            if (reportTemplate == null)
            {
                throw new ArgumentNullException("reportTemplate");
            }

            return reportTemplate.ExportToGaml(Injections, channel, fileName, sheetsToExportToGamlDelegate);
        }

        /// <summary>
        /// Exports to ANDI MS.
        /// </summary>
        /// <param name="reportTemplate">The report template to use to export.</param>
        /// <param name="channel">The channel used to export.</param>
        /// <param name="fileName">File name to export to.</param>
        /// <param name="sheetsToExportToAndiDelegate">The delegate that allows specifying the sheets that have to be exported.</param>
        /// <returns>An instance of <see cref="IExportReportResult"/> specifying the report export result.</returns>
        public IExportReportResult ExportToAndi(IReportTemplate reportTemplate, string channel, string fileName, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToExportToAndiDelegate)
        {
            if (reportTemplate == null)
            {
                throw new ArgumentNullException("reportTemplate");
            }

            return reportTemplate.ExportToAndi(Injections, channel, fileName, sheetsToExportToAndiDelegate);
        }

        /// <summary>
        /// Exports to RAW.
        /// </summary>
        /// <param name="reportTemplate">The report template to use to export.</param>
        /// <param name="channel">The channel used to export.</param>
        /// <param name="fileName">File name to export to.</param>
        /// <param name="sheetsToExportToRawDelegate">The delegate that allows specifying the sheets that have to be exported.</param>
        /// <returns>An instance of <see cref="IExportReportResult"/> specifying the report export result.</returns>
        public IExportReportResult ExportToRaw(IReportTemplate reportTemplate, string channel, string fileName, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToExportToRawDelegate)
        {
            if (reportTemplate == null)
            {
                throw new ArgumentNullException("reportTemplate");
            }

            return reportTemplate.ExportToRaw(Injections, channel, fileName, sheetsToExportToRawDelegate);
        }

        /// <summary>
        /// Exports to CMBX.
        /// </summary>
        /// <param name="reportTemplate">The report template to use to export.</param>
        /// <param name="channel">The channel used to export.</param>
        /// <param name="fileName">File name to export to.</param>
        /// <param name="sheetsToExportToCmbxDelegate">The delegate that allows specifying the sheets that have to be exported.</param>
        /// <returns>An instance of <see cref="IExportReportResult"/> specifying the report export result.</returns>
        public IExportReportResult ExportToCmbx(IReportTemplate reportTemplate, string channel, string fileName, Func<IReportTemplate, IInjection, IEnumerable<string>> sheetsToExportToCmbxDelegate)
        {
            if (reportTemplate == null)
            {
                throw new ArgumentNullException("reportTemplate");
            }

            return reportTemplate.ExportToCmbx(Injections, channel, fileName, sheetsToExportToCmbxDelegate);
        }

        /// <summary>
        /// Adds the specified spectra library.
        /// </summary>
        /// <param name="spectraLibrary">The spectra library.</param>
        /// <param name="operation">The operation.</param>
        /// <exception cref="ArgumentException">The given data item is not fully qualified or is already part of the system.</exception>
        public void Add(ISpectraLibrary spectraLibrary, AddOperation operation)
        {
            Children.Add(spectraLibrary, operation);
        }

        /// <summary>
        /// Adds the specified layout.
        /// </summary>
        /// <param name="layout">The layout.</param>
        /// <param name="operation">The operation.</param>
        /// <exception cref="ArgumentException">The given data item is not fully qualified or is already part of the system.</exception>
        public void Add(IDataPresentationLayout layout, AddOperation operation)
        {
            Children.Add(layout, operation);
        }

        /// <summary>
        /// Adds the specified file.
        /// </summary>
        /// <param name="file">The file.</param>
        /// <param name="operation">The operation.</param>
        /// <exception cref="ArgumentException">The given data item is not fully qualified or is already part of the system.</exception>
        public void Add(IAssociatedFile file, AddOperation operation)
        {
            Children.Add(file, operation);
        }

        /// <summary>
        /// Adds the specified ELC object to the sequence.
        /// </summary>
        /// <param name="electronicReport">The electronic report to be added to this sequence.</param>
        /// <param name="operation">The operation.</param>
        /// <exception cref="ArgumentException">The given data item is not fully qualified or is already part of the system.</exception>
        public void Add(IElectronicReport electronicReport, AddOperation operation)
        {
            Children.Add(electronicReport, operation);
        }

        /// <summary>
        /// Adds the specified report template.
        /// </summary>
        /// <param name="reportTemplate">The report template to be added to this sequence.</param>
        /// <param name="operation">The operation.</param>
        /// <exception cref="ArgumentException">The given data item is not fully qualified or is already part of the system.</exception>
        public void Add(IReportTemplate reportTemplate, AddOperation operation)
        {
            Children.Add(reportTemplate, operation);
        }

        /// <summary>
        /// Adds the specified instrument method.
        /// </summary>
        /// <param name="instrumentMethod">The instrument method to be added to this sequence.</param>
        /// <param name="operation">The operation.</param>
        /// <exception cref="ArgumentException">The given data item is not fully qualified or is already part of the system.</exception>
        public void Add(IInstrumentMethod instrumentMethod, AddOperation operation)
        {
            Children.Add(instrumentMethod, operation);
        }

        /// <summary>
        /// Adds the specified processing method.
        /// </summary>
        /// <param name="processingMethod">The processing method to be added to this sequence.</param>
        /// <param name="operation">The operation.</param>
        /// <exception cref="ArgumentException">The given data item is not fully qualified or is already part of the system.</exception>
        public void Add(IProcessingMethod processingMethod, AddOperation operation)
        {
            Children.Add(processingMethod, operation);
        }

        /// <summary>
        /// Gets the Electronic Signature associated with this sequence. Adaption of 
        /// <see cref="Dionex.Chromeleon.Data.Sequence.ElectronicSignature"/>.
        /// </summary>
        public IElectronicSignature ElectronicSignature
        {
            get
            {
                if (m_ElectronicSignatureAdapter == null)
                {
                    // The wrapper is created once per adaptee and cleared by ResetAdapters.
                    m_ElectronicSignatureAdapter = new ElectronicSignature(Adaptee.ElectronicSignature);
                }
                return m_ElectronicSignatureAdapter;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this sequence has been modified since it was last saved.
        /// <see cref="Dionex.Chromeleon.Data.Sequence.IsModified"/>.
        /// </summary>
        public bool IsModified
        {
            get
            {
                return GetIsModified(this);
            }
        }

        /// <summary>
        /// Attempts to update the type definitions at runtime depending on the current instrument method..
        /// </summary>
        /// <param name="tryConnectInstrument">
        /// <see cref="true"/> to attempt to connect when the instrument found with the InstrumentUri property is not connected; <see cref="false"/> otherwise.
        /// </param>
        /// <returns>
        ///    <see cref="TypeUpdateResult.Successful"/> type definition updated successfully.
        ///    <see cref="TypeUpdateResult.Unchanged"/> no type changes needed.
        ///    <see cref="TypeUpdateResult.Error"/> type update failed.
        /// </returns>
        public TypeUpdateResult UpdateInstrumentTypeDefinition(bool tryConnectInstrument)
        {
            try
            {
                if (InstrumentUri == null)
                {
                    return TypeUpdateResult.Unchanged;
                }

                // Try to find the connected instrument
                IInstrumentAccess instrumentAccess = CmSdk.GetInstrumentAccess();
                IInstrument instrument;
                if (!instrumentAccess.TryFindInstrument(InstrumentUri, out instrument))
                {
                    return TypeUpdateResult.Unchanged;
                }

                // Connect instrument if requried
                if (instrument.Connection != Progress.Completed)
                {
                    if (tryConnectInstrument)
                    {
                        // EndConnect blocks until the connection attempt ends. A cancelled or
                        // failed attempt is reported as Unchanged, not Error.
                        IAsyncResult result = instrument.BeginConnect(null, null);
                        instrument.EndConnect(result);

                        // Cancelled or failed
                        if (instrument.Connection != Progress.Completed)
                        {
                            return TypeUpdateResult.Unchanged;
                        }
                    }
                    else
                    {
                        return TypeUpdateResult.Unchanged;
                    }
                }

                Instrument sdkInstrument = instrument as Instrument;
                if (sdkInstrument == null)
                {
                    throw new SdkException(Resources.InternalError);
                }

                // Get the system software symbol table
                var table = sdkInstrument.Adaptee.SymbolTable.XmlSymbolTable.CreateOfflineSymbolTable(true);
                var symbolTable = table.RootSymbol;

                var devices = symbolTable.GetInjectDevices().ToList();

                Dictionary<Guid, IInstrumentMethod> methods = new Dictionary<Guid, IInstrumentMethod>();
                // Methods are de-duplicated by Id, so many injections sharing one method
                // contribute its device once.
                foreach (IInjection item in Injections)
                {
                    
                    if (item.InstrumentMethod != null && !methods.ContainsKey(item.InstrumentMethod.Id))
                    {
                        methods.Add(item.InstrumentMethod.Id, item.InstrumentMethod);
                    }
                }

                List<IDevice> injectDevices = new List<IDevice>();
                // If no injection has an instrument method, every inject device of the instrument
                // counts. Otherwise only devices named by a method's inject device count, matched
                // case-insensitively. A method whose device is not on the instrument contributes
                // nothing, so the list can end up empty, and then neither field changes.
                if (methods.Count == 0)
                {
                    injectDevices.AddRange(devices);
                }
                else
                {
                    foreach (IInstrumentMethod mItem in methods.Values)
                    {
                        InstrumentMethod sdkMethod = mItem as InstrumentMethod;
                        if (sdkMethod == null)
                        {
                            throw new SdkException(Resources.InternalError);
                        }

                        var methodInjectDevice = sdkMethod.Adaptee.Method.GetInjectDevice();
                        if (methodInjectDevice != null)
                        {
                            
                            var theInjectDevice = devices.FirstOrDefault(dev => string.Equals(dev.Name, methodInjectDevice.Name, StringComparison.OrdinalIgnoreCase));
                            if (theInjectDevice != null)
                            {
                                injectDevices.Add(theInjectDevice);
                            }
                        }
                    }
                }

                bool changedInjectVolume = false;

                // Updates injection volume range
                Dionex.Chromeleon.Data.IField injectVolumeField = Adaptee.Injections.Fields["InjectVolume"];
                if (injectVolumeField != null && injectVolumeField.TypeDefinitionCollection.ContainsKey("InjectVolume"))
                {
                    TypeNumeric injectVolumeType = injectVolumeField.TypeDefinitionCollection["InjectVolume"] as TypeNumeric;
                    if (injectVolumeType == null)
                    {
                        throw new SdkException(Resources.InternalError);
                    }

                    changedInjectVolume = ApplyInjectVolumeType(injectVolumeType, injectDevices);
                }

                // Updates available rack positions
                bool changedPositions = false;
                Dionex.Chromeleon.Data.IField injectPositionField = Adaptee.Injections.Fields["Position"];
                if (injectPositionField != null && injectPositionField.TypeDefinitionCollection.ContainsKey("Position"))
                {
                    TypeString positionType = injectPositionField.TypeDefinitionCollection["Position"] as TypeString;

                    if (positionType == null)
                    {
                        throw new SdkException(Resources.InternalError);
                    }

                    changedPositions = ApplyPositionType(positionType, injectDevices);
                }

                if (changedInjectVolume || changedPositions) return TypeUpdateResult.Successful;
                return TypeUpdateResult.Unchanged;
            }
            catch (Exception ex)
            {
                // Any failure, including the internal-error throws above, is logged and reported
                // as Error instead of propagating. This is why the Instrument and InstrumentUri
                // setters never fail because of this call.
                s_Logger.Error("Failed to update the sequence type definition", ex);
                return TypeUpdateResult.Error;
            }
        }

        /// <summary>
        /// Attempts to update the type definitions at runtime depending on the current instrument method.
        /// </summary>
        /// <returns></returns>
        public TypeUpdateResult UpdateInstrumentTypeDefinition()
        {
            // The parameterless form never tries to connect. A disconnected instrument yields
            // Unchanged.
            return this.UpdateInstrumentTypeDefinition(false);
        }

        /// <summary>
        /// Gets or sets the configured sequence data signature states.
        /// </summary>
        /// <value>Flags that indicate what approved states of signatures are allowed for this sequence data.
        /// <para>
        /// If this property equals <see cref="SignatureStatus.Unsigned"/>, this sequence data must remain unsigned.
        /// </para>
        /// </value>
        public SignatureStatus DesignatedSignatureStates
        {
            get
            {
                return Adaptee.DesignatedSignatureStates.GetSdkWrapper();
            }

            set
            {
                this.SetPropertyValue(value,
                                      () => this.DesignatedSignatureStates,
                                      (newValue) =>
                                      {
                                          Adaptee.DesignatedSignatureStates = newValue.GetAdaptee(); 
                                      });
            }
        }

        /// <summary>
        /// Creates a new sequence custom field definition in the data vault if not already exists with the specified name 
        /// and refreshes the injection list custom field definition, if needed, accordingly.
        /// </summary>
        /// <param name="name">The name of the sequence custom field</param>
        /// <param name="dataVault">The data vault provides a set of standard metadata collections and utility data item storage services for managing field definitions.</param>
        /// <returns>
        /// Non-null <see cref="IUpdateFieldDefinitionResult"/> indicating the result.
        /// </returns>
        public IUpdateFieldDefinitionResult UpdateFieldDefinition(string name, IDataVault dataVault)
        {
            if(dataVault == null)
            {
                throw new ArgumentNullException("dataVault"); 
            }

            if (string.IsNullOrEmpty(name))
            {
                throw new ArgumentNullException("name"); 
            }

            // The vault must be an SDK adapter over a data source. Any other implementation is
            // treated as an internal error.
            IDataItemAdapter dataItemAdapter = dataVault as IDataItemAdapter;
            if (dataItemAdapter == null)
            {
                throw new SdkException(Resources.InternalError); 
            }

            Dionex.Chromeleon.Data.IDataSource dataSource = dataItemAdapter.Adaptee as Dionex.Chromeleon.Data.IDataSource;
            if (dataSource == null)
            {
                throw new SdkException(Resources.InternalError); 
            }

            UpdateFieldDefintionResult result = new UpdateFieldDefintionResult();
            // The global field is matched by short name case-insensitively. It must also exist
            // among this sequence's custom fields, otherwise the result carries an error instead
            // of throwing.
            var gcf = dataSource.GlobalCustomFields.FirstOrDefault(p => string.Equals(p.ShortName, name, StringComparison.InvariantCultureIgnoreCase));
            if (gcf != null && this.CustomFields.Contains(name))
            {
                ICustomField customField = (CustomFields as ICustomFieldCollection)[name];
                // The type is looked up under the global field's mapping name, not under the short
                // name passed in.
                Dionex.Chromeleon.Common.DataTypes.IType type = gcf.TypeDefinitionCollection[gcf.MappingName];
                TypeExtensions.UpdateType(name, type, customField, result);
            }
            else
            {
                result.SetError(string.Format(Resources.CustomFieldNotFound, name));  
            }

            return result;
        }
        #endregion

        #region Implementation of IChannelContext

        /// <summary>
        /// Gets the available channel names.
        /// </summary>
        /// <param name="evaluationChannelsOnly">
        /// if set to <c>true</c> return only evaluation channels names.
        /// </param>
        /// <param name="onlyMs">
        /// if set to <c>true</c> get only channel names to which Ms device is connected.
        /// </param>
        /// <returns>
        /// The channel names.
        /// </returns>
        public IEnumerable<string> GetAvailableChannelNames(bool evaluationChannelsOnly, bool onlyMs)
        {
            var injections = Adaptee.Injections;
            if (injections == null)
            {
                throw new SdkException(Resources.InternalError);
            }

            // The two options only add flags to this starting mask and never remove any.
            ChannelContext context = ~(ChannelContext)0xF;

            if (evaluationChannelsOnly)
            {
                context |= ChannelContext.EvaluationChannels;
            }

            if (onlyMs)
            {
                context |= ChannelContext.MsChannel;
            }

            return ChannelHelpers.GetAvailableChannelNames(injections, context);
        }
        #endregion

        #region ISupportFormulaEvaluation implementation
        /// <summary>
        /// Evaluates the specified formula.
        /// </summary>
        /// <param name="formula">The formula.</param>
        /// <param name="context">The evaluation context.</param>
        /// <returns>
        /// An instance of IReportValue containing the evaluated formula.
        /// </returns>
        public IReportValue Evaluate(string formula, IEvaluationContext context)
        {
            // The evaluation context is not used. Evaluation always runs against this sequence in
            // the invariant localization.
            return Evaluate(formula);
        }

        /// <summary>
        /// Evaluates the specified formula against this instance in the invariant culture.
        /// </summary>
        /// <param name="formula">The formula.</param>
        /// <returns>
        /// An instance of IReportValue containing the evaluated formula.
        /// </returns>
        public IReportValue Evaluate(string formula)
        {
            return Evaluate(formula, ParserLocalization.Invariant);
        }

        /// <summary>
        /// Evaluates the specified formula against this instance using the parser's localization.
        /// </summary>
        /// <param name="formula">The report formula.</param>
        /// <param name="parserLocalization">The reports localization</param>
        /// <returns>
        /// An instance of IReportValue containing the evaluated formula.
        /// </returns>
        public IReportValue Evaluate(string formula, ParserLocalization parserLocalization)
        {
            // The formula is parsed and computed inside this scope, and the scope is disposed even
            // when computation throws.
            using (new FormulaOneSideBySideActivationContextScope())
            {
                var reportFormula = new ReportFormula(parserLocalization.CreateLocalizationContext(), formula);
                SequenceReportContext reportContext = new SequenceReportContext(Adaptee);
                Dionex.Common.ReportFormula.ReportValue result = reportFormula.ComputeResult(reportContext);
                // A formula that resolves to a report object is reduced to that object's default
                // value, so callers always receive a plain value.
                if (result.IsReportObject)
                {
                    result = result.ReportObjectValue.GetDefaultValue();
                }
                return new Brimerel.Chromeleon.Sdk.Evaluation.ReportValue(result);
            }
        }

        /// <summary>
        /// Evaluates the specified formula against this instance using the parser's localization and culture info.
        /// </summary>
        /// <param name="formula">The report formula.</param>
        /// <param name="context">The evaluation context.</param>
        /// <param name="parserLocalization">The reports localization</param>
        /// <returns>
        /// An instance of IReportValue containing the evaluated formula.
        /// </returns>
        public IReportValue Evaluate(string formula, IEvaluationContext context, ParserLocalization parserLocalization)
        {
            // The evaluation context is not used here either. Only the localization is passed on.
            return Evaluate(formula, parserLocalization);
        }
        #endregion

        #region Private Members

        /// <summary>
        /// Gets a value indicating whether this instance is modified.
        /// </summary>
        private static bool GetIsModified(IDataItem dataItem)
        {
            IDataItemAdapter dataItemAdapter = dataItem as IDataItemAdapter;
            // An open transaction counts as modified regardless of what it contains.
            if (dataItemAdapter != null && dataItemAdapter.Adaptee.Transaction != null)
            {
                return true;
            }

            // Report templates answer for themselves, and their children are not walked.
            IReportTemplate reportTemplate = dataItem as IReportTemplate;
            if (reportTemplate != null)
            {
                return reportTemplate.IsModified;
            }

            IParentItem parent = dataItem as IParentItem;
            if (parent != null)
            {
                // The search stops at the first modified descendant, so the cost depends on where
                // that item sits.
                foreach (var child in parent.Children)
                {
                    if (GetIsModified(child))
                    {
                        return true;
                    }
                }
            }

            return false;
        }
        #endregion

        #region DataSourceManager interaction
        private Unit GetUnit(string unitString)
        {
            Unit unit = Unit.None;
            if (!string.IsNullOrEmpty(unitString))
            {
                // The localized unit name is tried first, then the non-localized one. An empty or
                // unknown string gives Unit.None.
                unit = Dionex.Common.PhysicalUnits.FindForLocalizedName(unitString);
                if (unit == Unit.None)
                {
                    unit = Dionex.Common.PhysicalUnits.FindForNonLocalizedName(unitString);
                }
            }
            return unit;
        }

        private bool ApplyInjectVolumeType(TypeNumeric injectVolumeType, IEnumerable<IDevice> devices)
        {
            List<IDevice> injectDevices = devices.ToList();
            // A field type with no range is never updated, whatever devices are present.
            if (injectVolumeType.Range == null)
            {
                return false;
            }

            if (injectDevices.Count > 0)
            {
                // With exactly one device, its own type is copied over the field's type as a
                // whole. With several, a merged type is built. The count is one entry per
                // instrument method, so two methods using the same device still take the merge
                // path.
                if (injectDevices.Count == 1)
                {
                    // A single device without an inject volume property leaves the field
                    // unchanged.
                    var injectVolumeProperty = injectDevices[0].GetInjectVolumeProperty();
                    if (injectVolumeProperty != null)
                    {
                        // The device's volume property must be numeric. Anything else is an
                        // internal error, which the caller logs and reports as Error.
                        ITypeNumeric volumeType = injectVolumeProperty.ValueType as ITypeNumeric;
                        if (volumeType == null)
                        {
                            throw new SdkException(Resources.InternalError);
                        }

                        if (!injectVolumeType.Equals(volumeType))
                        {
                            injectVolumeType.Update(volumeType);
                            return true;
                        }
                    }
                }
                else
                {
                    // These start as the existing field's values. They survive when no device has
                    // a convertible unit or a range. Digits are lowered even for devices whose
                    // unit cannot be converted, because the digits check runs before the unit
                    // check.
                    double min = injectVolumeType.Range.Minimum;
                    double max = injectVolumeType.Range.Maximum;
                    int digits = injectVolumeType.Digits;

                    HashSet<double> mins = new HashSet<double>();
                    HashSet<double> maxs = new HashSet<double>();
                    HashSet<double> defaults = new HashSet<double>();

                    // take the unit of the first device as default unit.
                    var injectDevice = injectDevices.First();
                    var oneProperty = injectDevice.GetInjectVolumeProperty();
                    ITypeNumeric oneType = oneProperty.ValueType as ITypeNumeric;
                    if (oneType == null)
                    {
                        throw new SdkException(Resources.InternalError);
                    }

                    // The first device's unit is the common unit. Every other device's default and
                    // range are converted into it. A device whose unit is not convertible to it is
                    // only logged and adds nothing to the range or defaults.
                    var defaultUnit = oneType.DefaultUnit;
                    var uniDefaultUnit = GetUnit(defaultUnit);

                    foreach (var item in injectDevices)
                    {
                        IProperty liProperty = item.GetInjectVolumeProperty();
                        if (liProperty != null)
                        {
                            var numericType = liProperty.ValueType as ITypeNumeric;
                            if (numericType == null)
                            {
                                throw new SdkException(Resources.InternalError);
                            }

                            if (numericType.Digits < digits)
                            {
                                digits = numericType.Digits;
                            }

                            var unit = GetUnit(numericType.DefaultUnit);
                            if (Dionex.Common.PhysicalUnits.IsConvertible(unit, uniDefaultUnit))
                            {
                                if (numericType.Default != null)
                                {
                                    double value = Dionex.Common.PhysicalUnits.Convert(unit, uniDefaultUnit, (double)numericType.Default);
                                    defaults.Add(value);
                                }

                                if (numericType.Range != null)
                                {
                                    double minValue = Dionex.Common.PhysicalUnits.Convert(unit, uniDefaultUnit, numericType.Range.Minimum);
                                    double maxValue = Dionex.Common.PhysicalUnits.Convert(unit, uniDefaultUnit, numericType.Range.Maximum);

                                    mins.Add(minValue);
                                    maxs.Add(maxValue);
                                }
                            }
                            else
                            {
                                s_Logger.Info("Failed to convert units");
                            }
                        }
                    }

                    // The merged range spans every device: the smallest minimum and the largest
                    // maximum. For example, device ranges 1–50 and 0.5–100 merge to 0.5–100.
                    if (mins.Count > 0)
                    {
                        min = mins.Min();
                    }

                    if (maxs.Count > 0)
                    {
                        max = maxs.Max();
                    }

                    // The default is the first collected device default that lies strictly inside
                    // the merged range, or the merged minimum if none does. For example, device
                    // ranges 1–50 and 0.5–100 merge to 0.5–100. With defaults 5 and 100, the value
                    // 100 sits on the upper bound and is rejected, so 5 is used. With defaults 0.5
                    // and 100, both sit on a bound, so the minimum 0.5 is used. HashSet gives no
                    // fixed order, so with several qualifying defaults the one picked is whichever
                    // the set yields first.
                    double? defaultValue = defaults.Any(dv => dv < max && dv > min) ? defaults.First(dv => dv < max && dv > min) : min;
                    // Null-allowance and read-only flags are carried over from the existing field
                    // type. Only the range, default, digits and unit come from the devices.
                    TypeNumeric type = new TypeNumeric(new Range(min, max), defaultValue, digits, defaultUnit, injectVolumeType.AllowNullValue, injectVolumeType.IsValueReadOnly);
                    if (!injectVolumeType.Equals(type))
                    {
                        injectVolumeType.Update(type);
                        return true;
                    }
                }
            }

            return false;
        }

        private bool ApplyPositionType(TypeString positionType, IEnumerable<IDevice> devices)
        {
            // Positions from all devices are merged case-insensitively. The same position reported
            // by two devices appears only once.
            HashSet<string> availablePositions = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            foreach (var device in devices)
            {
                IList<RackPosition> rps = device.GetRackPositions().ToList();
                foreach (var rackPosition in rps)
                {
                    if (!availablePositions.Contains(rackPosition.ToString()))
                    {
                        availablePositions.Add(rackPosition.ToString());
                    }
                }
            }

            // The position field must keep its legal values in a mutable collection, because the
            // list is rebuilt in place.
            Dionex.Chromeleon.Common.DataTypes.DiscreteValueCollection<string> legalValues = positionType.DiscreteValues as Dionex.Chromeleon.Common.DataTypes.DiscreteValueCollection<string>;
            if (legalValues == null)
            {
                throw new SdkException(Resources.InternalError);
            }

            // When no device reports any position, the existing legal values are kept rather than
            // cleared.
            if (availablePositions.Count > 0)
            {
                // The list is rebuilt only when the counts differ or when any of the current
                // names is not among the available positions. Equal counts with every name
                // shared leave the list untouched.
                if (legalValues.Count != availablePositions.Count || !legalValues.All(item => availablePositions.Contains(item.Name)))
                {
                    legalValues.Clear();
                    foreach (var availablePosition in availablePositions)
                    {
                        legalValues.Add(new Dionex.Chromeleon.Common.DataTypes.DiscreteValue<string>(availablePosition, availablePosition));
                    }
                    return true;
                }
            }

            return false;
        }
        #endregion
    }
}
