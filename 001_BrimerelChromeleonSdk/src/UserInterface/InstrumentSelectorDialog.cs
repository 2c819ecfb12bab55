using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Dionex.Chromeleon.UserInterface.InstrumentControls;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.UserInterface;
using Brimerel.Chromeleon.Sdk.Utilities;

namespace Brimerel.Chromeleon.Sdk.UserInterface
{
    /// <summary>
    ///     Dialog for selecting instruments.
    /// </summary>
    internal class InstrumentSelectorDialog : AdapterItem<InstrumentSelectorForm>, IInstrumentSelectorDialog
    {
        #region Fields

        /// <summary>
        ///     The flag of the object is disposed or not.
        /// </summary>
        private bool m_Disposed = false;

        #endregion Fields

        #region Constructors

        /// <summary>
        ///     Creates a new instance of this type.
        /// </summary>
        public InstrumentSelectorDialog()
            : base(new InstrumentSelectorForm())
        {
        }

        #endregion Constructors

        #region IInstrumentSelectorDialog Members

        /// <summary>
        ///     Gets or sets the text associated with this object.
        /// </summary>
        /// <remarks>
        ///     This will be the title of the dialog window
        /// </remarks>
        public string Title
        {
            get { return Adaptee.Text; }
            set { Adaptee.Text = value; }
        }

        /// <summary>
        ///     Displays the instrument selector 	dialog as a modeless dialog with a specified owner.
        /// </summary>
        /// <param name="window">
        ///     The window that will own the dialog.
        /// </param>
        public void Show(IWin32Window window)
        {
            UserInterfaceExtensions.PerformAction(() => Adaptee.Show(window));
        }

        /// <summary>
        ///     Displays the instrument selector dialog as a modeless dialog without specifying an owner.
        /// </summary>
        public void Show()
        {
            UserInterfaceExtensions.PerformAction(() => Adaptee.Show());
        }

        /// <summary>
        ///     Displays the instrument selector dialog as a modal dialog with a specified owner.
        /// </summary>
        /// <param name="window">
        ///     The window that will own the modal dialog box.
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
        ///     Displays the instrument selector dialog as a modal dialog without specifying an owner.
        /// </summary>
        /// <returns>
        ///     A <see cref="DialogResult"/> indicating how the user closed the modal dialog.
        /// </returns>
        public DialogResult ShowDialog()
        {
            DialogResult result = DialogResult.Cancel;

            UserInterfaceExtensions.PerformAction(() => result = Adaptee.ShowDialog());

            return result;
        }

        /// <summary>
        ///     Gets the selected instrument.
        /// </summary>
        /// <value>
        ///     An <see cref="IInstrument"/> or <see langword="null"/> if no instrument is selected.
        /// </value>
        /// <remarks>
        ///     The returned object is the same as if this object's <see cref="SelectedInstruments"/> property had been used to obtain
        ///     the currently selected instrument.
        /// </remarks>
        public IInstrument SelectedInstrument
        {
            get
            {
                // With no selection the getter returns null without touching instrument access.
                if (Adaptee.SelectedInstrument != null)
                {
                    // It also returns null when the access object is not an InstrumentAccess.
                    InstrumentAccess access = CmSdk.GetInstrumentAccess() as InstrumentAccess;
                    if (access != null)
                        return access.GetInstrumentFromCache(Adaptee.SelectedInstrument);
                }

                return null;
            }
        }

        /// <summary>
        ///     Gets the instruments selected by the user.
        /// </summary>
        public IEnumerable<IInstrument> SelectedInstruments
        {
            get
            {
                // Because this is an iterator, this body runs only when the result is enumerated,
                // and it runs again on every enumeration. The selection is therefore read at that
                // moment, not when the property is read.
                InstrumentAccess access = CmSdk.GetInstrumentAccess() as InstrumentAccess;

                // Gives an empty sequence, never null, when the access object is not an
                // InstrumentAccess.
                if (access == null)
                    yield break;

                // Each selected item is mapped, in order, to the instance held in the access
                // cache.
                foreach (var item in Adaptee.SelectedInstruments)
                    yield return access.GetInstrumentFromCache(item);
            }
        }

        /// <summary>
        ///     Gets or sets a value indicating whether the dialog allows selecting multiple instruments.
        /// </summary>
        public bool MultiSelect
        {
            get { return Adaptee.MultiSelect; }
            set { Adaptee.MultiSelect = value; }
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
