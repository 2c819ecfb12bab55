/*
 * Wraps a Chromeleon folder, either an existing one or a new subfolder created by name. A locked
 * folder rejects property changes, with the same rule as a data vault: Parent may always change,
 * and IsReadOnly may change only while the folder is self-locked. Privilege ids are added per
 * operation, and the Add overloads pass each child item to the inherited Children collection.
 */
using System.Collections.Generic;
using System.Threading;

using System.Diagnostics.CodeAnalysis;

using Brimerel.Chromeleon.Sdk.Data.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.Collections;
using Brimerel.Chromeleon.Sdk.Properties;

namespace Brimerel.Chromeleon.Sdk.Data
{
    internal class Folder : ParentItem<Dionex.Chromeleon.Data.IFolder>, IFolder
    {
        public Folder(Dionex.Chromeleon.Data.IFolder adaptee)
        {
            Initialize(adaptee);
        }

        /// <summary>
        /// Creates a new subfolder with the given name. The privilege is checked before the
        /// subfolder is created, so a failed check leaves nothing half built.
        /// </summary>
        public Folder(string name)
        {
            CheckPrivilege("CreateFolder");
            var newFolder = new Dionex.Chromeleon.Data.SubFolder(name);
            Initialize(newFolder);
        }

        protected override void NotifyPropertyChanging(string info)
        {
            // On a locked folder, a change to Name throws. A change to IsReadOnly is allowed only
            // when IsSelfLocked is true. A change to Parent is never blocked here.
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
        /// Each of create, copy, move, delete, rename, lock and unlock adds its own folder id to
        /// the base ids. Any other operation returns only the base ids.
        /// </summary>
        protected override IEnumerable<string> OnGetPrivilegeIds(PrivilegedOperation operation)
        {
            var privileges = new List<string>(base.OnGetPrivilegeIds(operation));

            switch (operation)
            {
                case PrivilegedOperation.Create:
                    privileges.Add("CreateFolder");
                    break;
                case PrivilegedOperation.Copy:
                    privileges.Add("CopyFolder");
                    break;
                case PrivilegedOperation.Move:
                    privileges.Add("MoveFolder");
                    break;
                case PrivilegedOperation.Delete:
                    privileges.Add("DeleteFolder");
                    break;
                case PrivilegedOperation.Rename:
                    privileges.Add("RenameFolder");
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
 
        public bool IsReadOnly 
        {
            get
            {
                return Adaptee.Locked;
            }

            set
            {
                // The change is named IsReadOnly, which is the name the lock check above tests. A
                // new value is written to the wrapped folder's Locked flag.
                this.SetPropertyValue(value, () => IsReadOnly, newValue => Adaptee.Locked = newValue);
            }
        }
        
        /// <summary>
        /// Each of these overloads forwards the item and its AddOperation to Children unchanged.
        /// </summary>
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
        
        public void Add(IFolder folder, AddOperation operation)
        {
            Children.Add(folder, operation);
        }
    }
}
