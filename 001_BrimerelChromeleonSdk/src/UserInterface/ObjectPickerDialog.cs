using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Dionex.Chromeleon.Data;
using Dionex.Chromeleon.Data.Common;
using Dionex.Chromeleon.UserInterface.CommonControls.ObjectPicker;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.UserInterface;
using Brimerel.Chromeleon.Sdk.Properties;
using Brimerel.Chromeleon.Sdk.Utilities;
using ObjectPickerView = Brimerel.Chromeleon.Sdk.Interfaces.UserInterface.ObjectPickerView;

namespace Brimerel.Chromeleon.Sdk.UserInterface
{
    /// <summary>
    ///     Dialog for picking chromeleon items of a specified type.
    /// </summary>
    internal class ObjectPickerDialog : AdapterItem<Dionex.Chromeleon.UserInterface.CommonControls.ObjectPicker.ObjectPickerDialog>, IObjectPickerDialog
    {
        #region Fields

        /// <summary>
        ///     The flag of the object is disposed or not.
        /// </summary>
        private bool m_Disposed = false;

        #endregion Fields

        #region Constructors

        /// <summary>
        ///     Creates a new instance of this class.
        /// </summary>
        public ObjectPickerDialog()
            : base(new Dionex.Chromeleon.UserInterface.CommonControls.ObjectPicker.ObjectPickerDialog())
        {
            // Legacy data vaults are hidden from the start, and no property here lets a caller
            // change that.
            Adaptee.HideLegacyDataVaults = true;
        }

        #endregion Constructors

        #region IObjectPickerDialog Members

        /// <summary>
        ///     Gets or sets the text associated with this object.
        /// </summary>
        /// <remarks>
        ///     This will be the title of the dialog window
        /// </remarks>
        public string Title
        {
            get { return Adaptee.Title; }
            set { Adaptee.Title = value; }
        }

        /// <summary>
        ///     Displays the object picker dialog as a modeless dialog with a specified owner.
        /// </summary>
        /// <param name="window">
        ///     The window that will own the dialog.
        /// </param>
        public void Show(IWin32Window window)
        {
            UserInterfaceExtensions.PerformAction(() => Adaptee.Show(window));
        }

        /// <summary>
        ///     Displays the object picker dialog as a modeless dialog without specifying an owner.
        /// </summary>
        public void Show()
        {
            UserInterfaceExtensions.PerformAction(() => Adaptee.Show());
        }

        /// <summary>
        ///     Displays the object picker as a modal dialog with a specified owner.
        /// </summary>
        /// <param name="window">
        ///     The window that will own the dialog box.
        /// </param>
        /// <returns>
        ///     A <see cref="DialogResult"/> indicating how the user closed the modal dialog.
        /// </returns>
        public DialogResult ShowDialog(IWin32Window window)
        {
            // The result stays Cancel unless the lambda assigns the value that ShowDialog
            // returned.
            DialogResult result = DialogResult.Cancel;

            UserInterfaceExtensions.PerformAction(() => result = Adaptee.ShowDialog(window));

            return result;
        }

        /// <summary>
        ///     Displays the object picker as a modal dialog without specifying an owner.
        /// </summary>
        /// <returns>
        ///     A <see cref="DialogResult"/> indicating how the user closed the modal dialog.
        /// </returns>
        /// <remarks>
        ///     When using this overload of the method, the actual parent of the dialog will be determined using the
        ///     <see cref="Form.ActiveForm"/> property.
        /// </remarks>
        public DialogResult ShowDialog()
        {
            // The result stays Cancel unless the lambda assigns the value that ShowDialog
            // returned.
            DialogResult result = DialogResult.Cancel;

            UserInterfaceExtensions.PerformAction(() => result = Adaptee.ShowDialog());

            return result;
        }

        /// <summary>
        ///     Gets or sets the URL initially selected in the control. 
        /// </summary>
        public Uri InitialUrl
        {
            get { return Adaptee.InitialUrl; }
            // The setter goes through PerformAction, while the getter reads the adaptee directly.
            set { UserInterfaceExtensions.PerformAction(() => Adaptee.InitialUrl = value); }
        }

        /// <summary>
        ///     Adds an item type the control should filter for.
        /// </summary>
        /// <param name="itemType">
        ///     A <see cref="Type"/> object that identifies the item type the control should filter for. The type must be derived from
        ///     <see cref="IDataItem"/> and be registered with the users's profile in the DiscoveryAccess.
        /// </param>
        /// <exception cref="ArgumentException">
        ///     The <paramref name="itemType"/> is not derived from <see cref="IDataItem"/> or its not registered with the users's
        ///     profile in the DiscoveryAccess.
        /// </exception>
        public void AddFilter(Type itemType)
        {
            // Types that map to no internal item type id are rejected here, before the picker sees
            // them, which gives the ArgumentException described above.
            ItemTypeId filterType = itemType.GetInternalTypeId();
            if (filterType == ItemTypeId.UndefinedItemType)
                throw new ArgumentException(Resources.InvalidFilterType);

            // Only a type that passed the check above reaches the picker's filter list.
            UserInterfaceExtensions.PerformAction(() => Adaptee.AddFilter(filterType));
        }

        /// <summary>
        ///     Gets the channel associated with the selected item. 
        /// </summary>
        /// <returns>
        ///     The name of the channel, or <see cref="String.Empty"/> if the item is not a stream.
        /// </returns>
        public string SelectedChannel
        {
            get { return Adaptee.SelectedChannel; }
        }

        /// <summary>
        ///     Gets the data item that was inserted in the "Create New Item" case. 
        /// </summary>
        public Uri SelectedParentUrl
        {
            get { return Adaptee.SelectedParentUrl; }
        }

        /// <summary>
        ///     Gets the item URLs the user selected in the control.
        /// </summary>
        public IEnumerable<Uri> SelectedUrls
        {
            get { return Adaptee.SelectedUrls; }
        }

        /// <summary>
        ///     Gets or sets the default view for the dialog.
        /// </summary>
        public ObjectPickerView DefaultView
        {
            // The picker uses its own view enumeration, so values are converted in both
            // directions. The getter returns the SDK view and the setter stores the internal one.
            get { return Adaptee.DefaultView.GetSdkView(); }
            set { Adaptee.DefaultView = value.GetInternalView(); }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether locked objects are hidden from the user.
        /// </summary>
        public bool HideLockedObjects
        {
            get { return Adaptee.HideLockedObjects; }
            set { Adaptee.HideLockedObjects = value; }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether read-only data vaults are hidden from the user.
        /// </summary>
        public bool HideReadOnlyDataVaults
        {
            get { return Adaptee.HideReadOnlyDataVaults; }
            set { Adaptee.HideReadOnlyDataVaults = value; }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether the dialog allows selecting multiple items to pick.
        /// </summary>
        public bool MultiSelect
        {
            get { return Adaptee.MultiSelect; }
            set { Adaptee.MultiSelect = value; }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether the picker should check if item that is added already exists and show a message if it does.
        /// </summary>
        public bool OverwritePrompt
        {
            get { return Adaptee.OverwritePrompt; }
            set { Adaptee.OverwritePrompt = value; }
        }

        /// <summary>
        ///     Gets or sets the button text for the pick button.
        /// </summary>
        public string PickButtonText
        {
            get { return Adaptee.PickButtonText; }
            set { Adaptee.PickButtonText = value; }
        }

        /// <summary>
        ///     Gets or sets the mode the dialog is used for.
        /// </summary>
        public ObjectPickerMode PickerMode
        {
            get { return Adaptee.PickMode.GetSdkMode(); }
            // The picker uses its own pick mode enumeration, so values are converted in both
            // directions, just as for the default view.
            set { Adaptee.PickMode = value.GetInternalMode(); }
        }

        #endregion

        #region IDispose

        /// <summary>
        ///     Performs resource defined by this type, such as closing and releasing instances that were created using the type.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls release the adaptee only once.
            if (!m_Disposed)
            {
                if (disposing)
                {
                    //Dispose the adaptee object.
                    var adaptee = Adaptee; if (null != adaptee) adaptee.Dispose();
                }

                m_Disposed = true;
            }
        }

        /// <summary>
        ///     Performs resource defined by this type, such as closing and releasing instances that were created using the type.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
