using System;

using Brimerel.Bootstrapper.Models;
using Brimerel.Bootstrapper.WpfHelper.Mvvm;

namespace Brimerel.Bootstrapper.ViewModels.CustomControls
{
    /// <summary>
    /// Provides the ui elements for selecting items.
    /// </summary>
    public sealed class SelectableItemViewModel : ViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SelectableItemViewModel"/> class.
        /// </summary>
        /// <param name="item">The selectable item.</param>
        /// <exception cref="ArgumentNullException"><paramref name="item"/> is null.</exception>
        internal SelectableItemViewModel(SelectableItem item)
        {
            if (null == item)
            {
                // Rejecting null here lets every property below read SelectableItem without its
                // own check.
                throw new ArgumentNullException("item");
            }

            this.SelectableItem = item;
        }

        /// <summary>
        /// Gets the description.
        /// </summary>
        public string Description
        {
            get
            {
                return this.SelectableItem.Description;
            }
        }

        /// <summary>
        /// Gets the display name.
        /// </summary>
        public string DisplayName
        {
            get
            {
                return this.SelectableItem.DisplayName;
            }
        }

        /// <summary>
        /// Gets the group id.
        /// </summary>
        public string GroupId
        {
            get
            {
                return this.SelectableItem.SelectionGroupId;
            }
        }

        /// <summary>
        /// Gets the id.
        /// </summary>
        public string Id
        {
            get
            {
                return this.SelectableItem.Id;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is enabled.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return this.SelectableItem.IsEnabled;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is selected.
        /// </summary>
        public bool IsSelected
        {
            get
            {
                return this.SelectableItem.IsSelected;
            }

            set
            {
                // The value is written through to the shared model item, and a change is announced
                // only when the value really changes.
                if (this.SelectableItem.IsSelected != value)
                {
                    this.SelectableItem.IsSelected = value;
                    OnPropertyChanged("IsSelected");
                }
            }
        }

        /// <summary>
        /// Gets the label.
        /// </summary>
        public string Label
        {
            get
            {
                return this.SelectableItem.Label;
            }
        }

        /// <summary>
        /// Gets the selectable item.
        /// </summary>
        /// <value>
        /// The selectable item.
        /// </value>
        private SelectableItem SelectableItem { get; set; }
    }
}
