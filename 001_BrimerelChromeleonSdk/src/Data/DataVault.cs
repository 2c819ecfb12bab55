/*
 * Wraps a Chromeleon data source as an SDK data vault. Most read-only properties pass straight
 * through to the wrapped source, and every Add overload hands its item to the inherited Children
 * collection. NotifyPropertyChanging stops edits while the vault is locked. The global custom
 * field list is built on first use and hooked so that its list changes reach OnChildListChanging,
 * which checks a privilege. ResetAdapters unhooks and drops that list, so the next read builds a
 * new one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using System.Diagnostics.CodeAnalysis;

using Dionex.Chromeleon.Instruments.Client;
using IInstrument = Brimerel.Chromeleon.Sdk.Interfaces.Instruments.IInstrument;

using Brimerel.Chromeleon.Sdk.Data.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Interfaces.Types.Collections;
using Brimerel.Chromeleon.Sdk.Properties;
using Brimerel.Chromeleon.Sdk.Types.Collections;
using Brimerel.Chromeleon.Sdk.Utilities;

namespace Brimerel.Chromeleon.Sdk.Data
{
    internal class DataVault : ParentItem<Dionex.Chromeleon.Data.IDataSource>, IDataVault
    {
        /// <summary>
        /// Built on the first read of GlobalCustomFields and cleared again by ResetAdapters; null
        /// means no adapter is hooked yet.
        /// </summary>
        private FieldDefinitionCollection m_GlobalCustomFieldCollectionAdapter;

        public DataVault(Dionex.Chromeleon.Data.IDataSource adaptee)
        {
            Initialize(adaptee);
        }

        /// <summary>
        /// A locked vault rejects every property change except Parent, and it rejects a change to
        /// IsReadOnly unless IsSelfLocked is true. For example, on a locked vault a change to Name
        /// throws, while setting IsReadOnly when IsSelfLocked is true passes through to the base
        /// notification.
        /// </summary>
        protected override void NotifyPropertyChanging(string info)
        {
            if (IsReadOnly &&
                !this.CheckPropertyName(info, () => Parent))
            {
                if (!this.CheckPropertyName(info, () => IsReadOnly) ||
                    !IsSelfLocked)
                {
                    throw new DataException(Resources.ModifyReadOnlyDataItem);
                }
            }

            base.NotifyPropertyChanging(info);
        }

        /// <summary>
        /// Only changes to the global custom field list need this privilege; changes to any other
        /// child list go straight to the base handler.
        /// </summary>
        protected override void OnChildListChanging(object sender, ListChangingEventArgs e)
        {
            if (sender == GlobalCustomFields)
            {
                CheckPrivilege("ModifyDataVaultCustomVariables");
            }

            base.OnChildListChanging(sender, e);
        }

        /// <summary>
        /// Unhooking before the field is cleared keeps the old adapter from raising notifications
        /// on this vault after a new one is built.
        /// </summary>
        protected override void ResetAdapters()
        {
            base.ResetAdapters();

            if (m_GlobalCustomFieldCollectionAdapter != null)
            {
                UnHookChildListNotification(m_GlobalCustomFieldCollectionAdapter, () => GlobalCustomFields);
                m_GlobalCustomFieldCollectionAdapter = null;
            }
        }
        
        /// <summary>
        /// Starts from the base privilege ids and adds one id for rename, lock or unlock; other
        /// operations add nothing here. Locking and unlocking a vault use the same ids as a folder.
        /// </summary>
        protected override IEnumerable<string> OnGetPrivilegeIds(PrivilegedOperation operation)
        {
            var privileges = new List<string>(base.OnGetPrivilegeIds(operation));

            switch (operation)
            {
                case PrivilegedOperation.Rename:
                    privileges.Add("RenameDataVault");
                    break;
                case PrivilegedOperation.Lock:
                    privileges.Add("LockFolder");
                    break;
                case PrivilegedOperation.Unlock:
                    privileges.Add("UnlockFolder");
                    break;
            }

            return privileges;
        }

        public bool IsConnected
        {
            get
            {
                return Adaptee.Connected;
            }
        }

        public string DatabaseProductName
        {
            get
            {
                return Adaptee.DatabaseProductName;
            }
        }

        public string DatabaseProductVersion
        {
            get
            {
                return Adaptee.DatabaseProductVersion;
            }
        }

        /// <summary>
        /// The adapter is built once and then reused. Hooking it right after creation ties its list
        /// changes to the GlobalCustomFields name, so OnChildListChanging can recognise them.
        /// </summary>
        public IFieldDefinitionCollection GlobalCustomFields
        {
            get
            {
                if (m_GlobalCustomFieldCollectionAdapter == null)
                {
                    m_GlobalCustomFieldCollectionAdapter = new FieldDefinitionCollection(Adaptee.GlobalCustomFields,
                                                                                         FieldDefinitionContext.Global);
                    HookChildListNotification(m_GlobalCustomFieldCollectionAdapter, () => GlobalCustomFields);
                }

                return m_GlobalCustomFieldCollectionAdapter;
            }
        }

        public bool IsControllerVault
        {
            get
            {
                return Adaptee.IsControllerVault;
            }
        }
        
        public bool IsItemAuditTrailEnabled
        {
            get
            {
                return Adaptee.ItemAuditTrailEnabled;
            }
        }

        public Version PresentSchemaVersion
        {
            get
            {
                return Adaptee.PresentSchemaVersion;
            }
        }

        public Version RecentSchemaVersion
        {
            get
            {
                return Adaptee.RecentSchemaVersion;
            }
        }
        
        /// <summary>
        /// The privilege is checked before the wrapped source is asked to unmount.
        /// </summary>
        public void Unmount()
        {
            CheckPrivilege("MountDismountDataVault");
            Adaptee.Unmount(false);
        }

        /// <summary>
        /// Matching is by application URI, as decided by InstrumentUri.IsUriMatch.
        /// </summary>
        private bool IsInstrumentMatch(IInstrument associated, IInstrument instrument)
        {
            return (InstrumentUri.IsUriMatch(associated.ApplicationUri,
                                             instrument.ApplicationUri));
        }

        /// <summary>
        /// An empty instrument list means no filter, so every child workflow is returned. The
        /// result is a deferred LINQ query. Children and instruments are enumerated only when the
        /// caller iterates it.
        /// </summary>
        public IEnumerable<IWorkflow> GetWorkflows(IEnumerable<IInstrument> instruments)
        {
            if (instruments.Count() == 0)
            {
                return Children.OfType<IWorkflow>();
            }

            // Pairs each workflow with each instrument. A pair is kept if the workflow has no
            // associated instruments or one of them matches that instrument. A workflow is yielded
            // once for each instrument it matches. With two instruments, a workflow that has no
            // associations appears twice.
            var workflows = from workflow in Children.OfType<IWorkflow>()
                            from instrument in instruments
                            select new
                                   {
                                       workflow,
                                       instrument
                                   } into a
                            where a.workflow.AssociatedInstruments.Count() == 0 ||
                                  a.workflow.AssociatedInstruments.Any(
                                      ai => IsInstrumentMatch(ai, a.instrument))
                            select a.workflow;

            return workflows;
        }
        
        public IEnumerable<IWorkflow> Workflows 
        { 
            get
            {
                return Children.OfType<IWorkflow>();
            }
        }

        /// <summary>
        /// Each of these overloads gives the item to Children together with the chosen
        /// AddOperation. The vault adds no logic of its own.
        /// </summary>
        public void Add(IWorkflow workflow, AddOperation operation)
        {
            Children.Add(workflow, operation);
        }

        /// <summary>
        /// The host's SDK wrapper is cast with 'as', so this returns null if the wrapper is not an
        /// IDataVaultServer.
        /// </summary>
        public IDataVaultServer Server
        {
            get
            {
                return Adaptee.Host.GetSdkWrapper() as IDataVaultServer;
            }
        }
        
        public bool IsReadOnly 
        {
            get
            {
                return Adaptee.Locked;
            }

            set
            {
                // The change goes through SetPropertyValue under the IsReadOnly name, the same
                // name that NotifyPropertyChanging compares against. A new value is then written
                // to the wrapped source's Locked flag.
                this.SetPropertyValue(value, () => IsReadOnly, newValue => Adaptee.Locked = newValue);
            }
        }
        
        public void Add(ISpectraLibrary spectraLibrary, AddOperation operation)
        {
            Children.Add(spectraLibrary, operation);
        }

        public void Add(IAuditTrail instrumentAuditTrail, AddOperation operation)
        {
            Children.Add(instrumentAuditTrail, operation);
        }
        
        public void Add(IDataPresentationLayout layout, AddOperation operation)
        {
            Children.Add(layout, operation);
        }
        
        public void Add(IAssociatedFile file, AddOperation operation)
        {
            Children.Add(file, operation);
        }

        public void Add(IElectronicReport electronicReport, AddOperation operation)
        {
            Children.Add(electronicReport, operation);
        }
        
        public void Add(IInjectionQuery injectionQuery, AddOperation operation)
        {
            Children.Add(injectionQuery, operation);
        }
        
        public void Add(IReportTemplate reportTemplate, AddOperation operation)
        {
            Children.Add(reportTemplate, operation);
        }
        
        public void Add(IInstrumentMethod instrumentMethod, AddOperation operation)
        {
            Children.Add(instrumentMethod, operation);
        }
        
        public void Add(IProcessingMethod processingMethod, AddOperation operation)
        {
            Children.Add(processingMethod, operation);
        }
        
        public void Add(ISequence sequence, AddOperation operation)
        {
            Children.Add(sequence, operation);
        }
        
        public void Add (IFolder folder, AddOperation operation)
        {
            Children.Add(folder, operation);
        }
    }
}
