using System;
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
    ///     Dialog for sending commands to an instrument.
    /// </summary>
    internal class InstrumentCommandDialog : IInstrumentCommandDialog
    {
        #region Fields

        /// <summary>
        ///     The form that is encapsulated by this view.
        /// </summary>
        private readonly Form m_Form = new Form();

        /// <summary>
        ///     The <see cref="InstrumentController"/> of the instrument command dialog.
        /// </summary>
        private readonly InstrumentController m_InstrumentController = new InstrumentController();

        /// <summary>
        ///     The flag of the object is diposed or not.
        /// </summary>
        private bool m_Disposed = false;

        #endregion Fields

        #region Constructors

        /// <summary>
        ///     Creates a new instance of this type.
        /// </summary>
        public InstrumentCommandDialog()
        {
            // Fill makes the controller resize together with the form, which has no other
            // controls.
            m_InstrumentController.Dock = DockStyle.Fill;
            m_Form.Controls.Add(m_InstrumentController);

            // Keeps the form out of the taskbar and the window icon, as suits a dialog.
            m_Form.ShowIcon = false;
            m_Form.ShowInTaskbar = false;
        }

        #endregion Constructors

        #region IInstrumentCommandDialog Members

        /// <summary>
        ///     Gets or sets the text associated with this object.
        /// </summary>
        /// <remarks>
        ///     This will be the title of the dialog window
        /// </remarks>
        public string Title
        {
            get { return m_Form.Text; }
            set { m_Form.Text = value; }
        }

        /// <summary>
        ///     Displays the instrument command dialog as a modeless dialog with a specified owner.
        /// </summary>
        /// <param name="window">
        ///     The window that will own the dialog.
        /// </param>
        public void Show(IWin32Window window)
        {
            UserInterfaceExtensions.PerformAction(() => m_Form.Show(window));
        }

        /// <summary>
        ///     Displays the instrument command dialog as a modeless dialog without specifying an owner.
        /// </summary>
        public void Show()
        {
            UserInterfaceExtensions.PerformAction(() => m_Form.Show());
        }

        /// <summary>
        ///     Displays the instrument command dialog as a modal dialog with a specified owner.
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

            UserInterfaceExtensions.PerformAction(() => result = m_Form.ShowDialog(window));

            return result;
        }

        /// <summary>
        ///     Displays the instrument command dialog as a modal dialog without specifying an owner.
        /// </summary>
        /// <returns>
        ///     A <see cref="DialogResult"/> indicating how the user closed the modal dialog.
        /// </returns>
        public DialogResult ShowDialog()
        {
            DialogResult result = DialogResult.Cancel;

            UserInterfaceExtensions.PerformAction(() => result = m_Form.ShowDialog());

            return result;
        }

        /// <summary>
        ///     Gets or sets the instrument that is controlled by this view.
        /// </summary>
        public IInstrument Instrument
        {
            get
            {
                // The instrument is looked up again on every get from the stored URI. The getter
                // gives null when the access object is not an IInstrumentAccessHelper or when no
                // instrument URI has been set.
                var sdk = CmSdk.GetInstrumentAccess() as IInstrumentAccessHelper;
                if ((sdk != null) && (m_InstrumentController.InstrumentUri != null))
                    return sdk.GetOrCreateInstrument(m_InstrumentController.InstrumentUri);

                return null;
            }
            set
            {
                // A null value is ignored, so the previous instrument and title remain.
                if (value != null)
                {
                    // Assigning an instrument overwrites any Title set earlier with the
                    // instrument's unique name.
                    Title = value.UniqueName;
                    m_InstrumentController.InstrumentUri = value.ApplicationUri;
                }
            }
        }
        #endregion

        #region IDispose

        /// <summary>
        ///     Performs resource defined by this type, such as closing and releasing instances that were created using the type.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            // The flag ensures the form and controller are disposed at most once through this
            // object.
            if (!m_Disposed)
            {
                if (disposing)
                {
                    // The controller is also in the form's Controls collection, and it is disposed
                    // after the form.
                    if (m_Form != null)
                        m_Form.Dispose();
                    if (m_InstrumentController != null)
                        m_InstrumentController.Dispose();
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
