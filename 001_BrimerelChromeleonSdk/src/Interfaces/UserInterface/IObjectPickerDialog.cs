namespace Brimerel.Chromeleon.Sdk.Interfaces.UserInterface
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// An interface which represents an object picker dialog.
    /// </summary>
    public interface IObjectPickerDialog : IDialog, IDisposable
    {
        /// <summary>
        /// Adds the data item type which should pass the filter.
        /// </summary>
        /// <param name="itemType">Type of the item.</param>
        void AddFilter(Type itemType);

        /// <summary>
        /// Gets the selected urls.
        /// </summary>
        /// <value>
        /// The selected urls.
        /// </value>
        IEnumerable<Uri> SelectedUrls { get; }

        /// <summary>
        /// Gets or sets the initial url.
        /// </summary>
        /// <value>
        /// The initial URL.
        /// </value>
        Uri InitialUrl { get; set; }

        /// <summary>
        /// Gets the selected parent url.
        /// </summary>
        /// <value>
        /// The selected parent url.
        /// </value>
        Uri SelectedParentUrl { get; }

        /// <summary>
        /// Gets the selected channel.
        /// </summary>
        /// <value>
        /// The selected channel.
        /// </value>
        string SelectedChannel { get; }

        /// <summary>
        /// Gets or sets a value indicating whether [hide locked objects].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [hide locked objects]; otherwise, (<c>false</c>).
        /// </value>
        bool HideLockedObjects { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [hide read-only data vaults].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [hide read only data vaults]; otherwise, (<c>false</c>).
        /// </value>
        bool HideReadOnlyDataVaults { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether [multi select].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [multi select]; otherwise, (<c>false</c>).
        /// </value>
        bool MultiSelect { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether [overwrite prompt].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [overwrite prompt]; otherwise, (<c>false</c>).
        /// </value>
        bool OverwritePrompt { get; set; }

        /// <summary>
        /// Gets or sets the pick button text.
        /// </summary>
        /// <value>
        /// The pick button text.
        /// </value>
        string PickButtonText { get; set; }

        /// <summary>
        /// Gets or sets the picker mode.
        /// </summary>
        /// <value>
        /// The picker mode.
        /// </value>
        ObjectPickerMode PickerMode { get; set; }

        /// <summary>
        /// Gets or sets the default view.
        /// </summary>
        /// <value>
        /// The default view.
        /// </value>
        ObjectPickerView DefaultView { get; set; }
    }
}
