using System;
using System.Collections.ObjectModel;
using System.Linq;

using Brimerel.Bootstrapper.BootstrapperApplicationData;
using Brimerel.Bootstrapper.Utilities;
using Brimerel.Bootstrapper.WpfHelper.Mvvm;

namespace Brimerel.Bootstrapper.ViewModels.CustomControls
{
    /// <summary>
    /// Provides the ui elements for selecting multiple items.
    /// </summary>
    public sealed class SelectionGroupViewModel : ViewModel
    {
        private ObservableCollection<SelectableItemViewModel> m_Items;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectionGroupViewModel"/> class.
        /// </summary>
        /// <param name="manifestSelectionGroup">The selectable item.</param>
        public SelectionGroupViewModel(ManifestSelectionGroup manifestSelectionGroup)
        {
            this.ManifestSelectionGroup = manifestSelectionGroup;
            // Only items whose group id matches this group are taken, sorted by display name under
            // the current culture.
            foreach (Brimerel.Bootstrapper.Models.SelectableItem item in ChromeleonBa.Burn.SelectableItems.Where(item => item.SelectionGroupId.IsMatch(manifestSelectionGroup.Id)).OrderBy(item => item.DisplayName, StringComparer.CurrentCulture))
            {
                SelectableItemViewModel viewModel = new SelectableItemViewModel(item);
                // "None" items are moved to the front. Each one is inserted at index 0, so they
                // end up in reverse sorted order. For example, sorted A(none), B, C(none) becomes
                // C, A, B.
                if (item.IsNone)
                {
                    this.Items.Insert(0, viewModel);
                }
                else
                {
                    this.Items.Add(viewModel);
                }
            }
        }

        /// <summary>
        /// Gets the group's description.
        /// </summary>
        public string Description
        {
            get
            {
                return this.ManifestSelectionGroup.Description;
            }
        }

        /// <summary>
        /// Gets the group's display name.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return this.ManifestSelectionGroup.DisplayName;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                // A group is always enabled. Whether each item can be chosen is decided by the
                // item itself.
                return true;
            }
        }

        /// <summary>
        /// Gets value indicating whether the group is to be visible.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                return !this.ManifestSelectionGroup.IsHidden;
            }
        }
        
        /// <summary>
        /// Gets the group name.
        /// </summary>
        public string GroupName
        {
            get
            {
                return this.ManifestSelectionGroup.Id;
            }
        }

        /// <summary>
        /// Gets a collection of items.
        /// </summary>
        public ObservableCollection<SelectableItemViewModel> Items
        {
            get
            {
                return m_Items ?? (m_Items = new ObservableCollection<SelectableItemViewModel>());
            }
        }

        /// <summary>
        /// Gets the manifest selection group provided in the constructor.
        /// </summary>
        /// <value>
        /// The manifest selection group.
        /// </value>
        private ManifestSelectionGroup ManifestSelectionGroup { get; set; }

        /// <summary>
        /// Gets the <see cref="SelectionGroupMode"/> for this instance.
        /// </summary>
        public SelectionGroupMode Mode
        {
            get
            {
                return this.ManifestSelectionGroup.Mode;
            }
        }
    }
}
