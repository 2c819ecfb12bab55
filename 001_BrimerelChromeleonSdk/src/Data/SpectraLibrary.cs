/*
 * Adapts a spectral library to ISpectraLibrary, exposing its title and its list of library
 * spectra. The spectra list is a child-collection observer held only through a weak reference. It
 * is created either when Spectra is read or when the base hooks up child observers, and each time
 * it is hooked so its changes reach OnChildListChanging, where add and delete privileges are
 * checked. OnGetPrivilegeIds supplies library-level privilege names, and ResetAdapters unhooks and
 * drops the observer.
 */
namespace Brimerel.Chromeleon.Sdk.Data
{
    using System;
    using System.Collections.Generic;

    using Brimerel.Chromeleon.Sdk.Utilities;
    using Dionex.Chromeleon.Functionality.Exporting;

    using Brimerel.Chromeleon.Sdk.Interfaces.Common;
    using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;
    using Brimerel.Chromeleon.Sdk.Common;
    using Brimerel.Chromeleon.Sdk.Data.Collections;
    using Brimerel.Chromeleon.Sdk.Interfaces.Data;
    using Brimerel.Chromeleon.Sdk.Properties;

    internal class SpectraLibrary : ParentItem<Dionex.Chromeleon.Data.ISpectraLibrary>, ISpectraLibrary
    {
        /// <summary>
        /// Because the reference is weak, the observer can be collected when no caller still holds
        /// the list returned by Spectra. The getter and HookUpChildCollectionObserver then build a
        /// new one.
        /// </summary>
        private Brimerel.Chromeleon.Sdk.Common.WeakReference<ChildCollectionObserver<Dionex.Chromeleon.Data.ILibrarySpectraList, Dionex.Chromeleon.Data.ILibrarySpectrum, ILibrarySpectrum>> m_Spectra;

        public SpectraLibrary(Dionex.Chromeleon.Data.ISpectraLibrary adaptee)
        {
            Initialize(adaptee);
        }

        #region ISpectraLibrary Members

        public string Title
        {
            get
            {
                return Adaptee.Title;
            }
            set
            {
                // Goes through SetPropertyValue with the property selector and a setter delegate.
                // The adaptee's Title is assigned only inside that delegate.
                this.SetPropertyValue(value, () => Title, newValue =>
                {
                    Adaptee.Title = newValue;
                });
            }
        }

        public IList<ILibrarySpectrum> Spectra
        {
            get
            {
                var childCollection = Children as ChildCollection;

                // Children must be a ChildCollection for the observer to be built; anything else
                // is reported as an internal SDK error.
                if (childCollection == null)
                {
                    throw new SdkException(Resources.InternalError);
                }

                // Rebuilds the observer when none exists or the previous one was collected, and
                // hooks its notifications so list changes reach OnChildListChanging. The observer
                // is held in a local until it is hooked and returned.
                var spectra = m_Spectra?.Target;
                if (spectra == null)
                {
                    spectra = new ChildCollectionObserver<Dionex.Chromeleon.Data.ILibrarySpectraList, Dionex.Chromeleon.Data.ILibrarySpectrum, ILibrarySpectrum>(Adaptee.Spectra, Adaptee, childCollection);
                    m_Spectra = new Brimerel.Chromeleon.Sdk.Common.WeakReference<ChildCollectionObserver<Dionex.Chromeleon.Data.ILibrarySpectraList, Dionex.Chromeleon.Data.ILibrarySpectrum, ILibrarySpectrum>>(spectra);

                    this.HookChildListNotification(spectra, () => Spectra);
                }

                return spectra;
            }
        }

        #endregion

        protected override void HookUpChildCollectionObserver(ChildCollection childCollection)
        {
            base.HookUpChildCollectionObserver(childCollection);

            // A new observer is built and hooked only when none exists or the old one has been
            // collected, so a live observer is never hooked twice from here.
            if (m_Spectra == null || !m_Spectra.IsAlive)
            {
                var spectra = new ChildCollectionObserver<Dionex.Chromeleon.Data.ILibrarySpectraList, Dionex.Chromeleon.Data.ILibrarySpectrum, ILibrarySpectrum>(Adaptee.Spectra, Adaptee, childCollection);
                m_Spectra = new Brimerel.Chromeleon.Sdk.Common.WeakReference<ChildCollectionObserver<Dionex.Chromeleon.Data.ILibrarySpectraList, Dionex.Chromeleon.Data.ILibrarySpectrum, ILibrarySpectrum>>(spectra);

                this.HookChildListNotification(spectra, () => Spectra);
            }
        }

        protected override void OnChildListChanging(object sender, ListChangingEventArgs e)
        {
            // Only changes to the spectra list are checked, matched by reference. Adds need
            // AddSpectrum and deletes need DeleteSpectrum. Other change types and other lists go
            // straight to the base.
            if (ReferenceEquals(sender, this.Spectra))
            {
                if (ListChangingType.ItemAdding == e.ListChangingType)
                {
                    CheckPrivilege("AddSpectrum");
                }
                else if (ListChangingType.ItemDeleting == e.ListChangingType)
                {
                    CheckPrivilege("DeleteSpectrum");
                }
            }

            base.OnChildListChanging(sender, e);
        }

        protected override void ResetAdapters()
        {
            base.ResetAdapters();

            // The live observer, if any, is unhooked before the reference is dropped, so the old
            // list stops routing changes to this library.
            if (m_Spectra != null && m_Spectra.Target != null)
            {
                this.UnHookChildListNotification(m_Spectra.Target, () => Spectra);
            }

            m_Spectra = null;
        }

        protected override IEnumerable<string> OnGetPrivilegeIds(PrivilegedOperation operation)
        {
            // Starts from the base ids and adds at most one library-specific id. For Rename, the
            // result is the base ids followed by RenameSpectralLibrary. Any operation outside the
            // six cases returns only the base ids.
            var ids = new List<string>(base.OnGetPrivilegeIds(operation));

            switch (operation)
            {
                case PrivilegedOperation.Create:
                    ids.Add("CreateSpectralLibrary");
                    break;
                case PrivilegedOperation.Copy:
                    ids.Add("CopySpectralLibrary");
                    break;
                case PrivilegedOperation.Move:
                    ids.Add("MoveSpectralLibrary");
                    break;
                case PrivilegedOperation.Delete:
                    ids.Add("DeleteSpectralLibrary");
                    break;
                case PrivilegedOperation.Rename:
                    ids.Add("RenameSpectralLibrary");
                    break;
                case PrivilegedOperation.Modify:
                    ids.Add("ModifySpectralLibrary");
                    break;
            }

            return ids;
        }
    }
}
