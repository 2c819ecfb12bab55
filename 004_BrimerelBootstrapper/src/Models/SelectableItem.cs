/*
 * Wraps one selectable component from the manifest. Most properties come straight from the
 * manifest item, while the selection state lives here and is set directly or by
 * SelectFromDetectedState. Packages and group mode are looked up in ChromeleonBa.Burn on each
 * read, so the Burn model must be set up first. GetState turns the selection into a
 * SelectableItemState.
 */
namespace Brimerel.Bootstrapper.Models
{
    using System.Collections.Generic;
    using System.Linq;
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
    using Brimerel.Bootstrapper.BootstrapperApplicationData;
    using Brimerel.Bootstrapper.Utilities;

    /// <summary>
    /// A component the user can select; selecting it requests its packages.
    /// </summary>
    internal sealed class SelectableItem
    {
        private readonly ManifestSelectableItem m_ManifestItem;

        internal SelectableItem(ManifestSelectableItem manifestItem)
        {
            m_ManifestItem = manifestItem;
        }

        internal RequestState DefaultInstallState
        {
            get { return m_ManifestItem.RequestState; }
        }

        internal string Description
        {
            get { return m_ManifestItem.Description; }
        }

        internal string DisplayName
        {
            get { return m_ManifestItem.DisplayName; }
        }

        internal string Id
        {
            get { return m_ManifestItem.Id; }
        }

        internal bool IsCheckBoxGroupMember
        {
            get { return ParentSelectionGroupMode == SelectionGroupMode.CheckBox; }
        }

        /// <summary>
        /// An installed item with a permanent package cannot be removed, so it cannot be changed.
        /// </summary>
        internal bool IsEnabled
        {
            // A selected item with a permanent package already on the machine is disabled.
            // Unselected items, and items without such a package, stay enabled.
            get { return !(IsSelected && Packages.Any(package => package.IsPermanent && package.IsDetectedAsPresent)); }
        }

        internal bool IsNone
        {
            get { return m_ManifestItem.IsNone; }
        }

        internal bool IsRadioButtonGroupMember
        {
            get { return ParentSelectionGroupMode == SelectionGroupMode.RadioButton; }
        }

        internal bool IsSelected { get; set; }

        internal string Label
        {
            get { return m_ManifestItem.Label; }
        }

        /// <summary>
        /// Package ids that name no package of the bundle are left out.
        /// </summary>
        internal IEnumerable<Package> Packages
        {
            // Lazily evaluated: each enumeration looks up the ids again, in manifest order.
            get { return m_ManifestItem.PackageIds.Select(id => ChromeleonBa.Burn.Packages[id]).Where(package => package != null); }
        }

        internal SelectionGroupMode ParentSelectionGroupMode
        {
            get
            {
                // The first group whose id matches wins. An item with no matching group reports
                // None, the same as a group whose mode is None.
                var group = ChromeleonBa.Burn.Manifest.SelectionGroups.FirstOrDefault(item => item.Id.IsMatch(SelectionGroupId));
                return group == null ? SelectionGroupMode.None : group.Mode;
            }
        }

        internal string SelectionGroupId
        {
            get { return m_ManifestItem.SelectionGroupId; }
        }

        internal string ShortName
        {
            get { return m_ManifestItem.ShortName; }
        }

        internal SelectableItemState GetState()
        {
            return new SelectableItemState { Id = Id, IsSelected = IsSelected };
        }

        /// <summary>
        /// Selected when its packages are on the machine: all of them when the manifest requires
        /// all packages, else any one.
        /// </summary>
        internal void SelectFromDetectedState()
        {
            var packages = Packages.ToList();
            // With no known packages, the selection is left as it was.
            if (!packages.Any())
            {
                return;
            }

            // For example, with package A present and B absent, AllPackagesRequired gives false
            // and any-one gives true.
            IsSelected = m_ManifestItem.AllPackagesRequired
                ? packages.All(IsDetected)
                : packages.Any(IsDetected);
        }

        public override string ToString()
        {
            return string.Format("{0} ({1}): {2}", Id, ShortName, IsSelected ? "selected" : "not selected");
        }

        private static bool IsDetected(Package package)
        {
            // Related bundles and a true extended detect condition also count as being on the
            // machine.
            return package.IsDetectedAsPresent || package.IsDetectedAsRelated || package.ExtendedAttributes.IsExtendedDetectConditionTrue;
        }
    }
}
