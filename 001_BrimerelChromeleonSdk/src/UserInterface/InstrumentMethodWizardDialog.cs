/*
 * Wraps the instrument method wizard form for an SDK instrument. The instrument is unwrapped to
 * the underlying Chromeleon instrument each time the wizard is shown, and the wizard's data item
 * is wrapped back into an SDK instrument method when read.
 */
using Brimerel.Chromeleon.Sdk.Utilities;
using Dionex.Chromeleon.InstrumentMethodEditor;
using System.Windows.Forms;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.UserInterface;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sdk.Common;

namespace Brimerel.Chromeleon.Sdk.UserInterface
{
	internal class InstrumentMethodWizardDialog : IInstrumentMethodWizardDialog
	{
		public InstrumentMethodWizardDialog(IInstrument instrument)
		{
			m_Instrument = instrument;
			m_WizardForm = new InstrumentMethodWizardForm();
			// Finish options are set to None once, before the form is ever shown.
			m_WizardForm.WizardControl.Options.FinishOptions = InstrumentMethodWizardFinishOptions.None;
		}

		public IInstrumentMethod InstrumentMethod
		{
			get 
			{ 
                var im = m_WizardForm.WizardControl.DataItem;
                // The as cast yields null when the returned wrapper is not an IInstrumentMethod.
                return im.GetSdkWrapper() as IInstrumentMethod;
			}
		}

		public DialogResult ShowDialog()
		{
			return m_WizardForm.ShowWizard(null, InstrumentAdaptee);
		}

        public DialogResult ShowDialog(IWin32Window window)
        {
            return m_WizardForm.ShowWizard(window, InstrumentAdaptee);
        }

        private Dionex.Chromeleon.Instruments.Client.IInstrument InstrumentAdaptee
        {
            // A null instrument reaches the wizard as null.
            get { return m_Instrument == null ? null : (m_Instrument as IAdapterItem<Dionex.Chromeleon.Instruments.Client.IInstrument>).Adaptee; }
        }

		InstrumentMethodWizardForm m_WizardForm;
	    IInstrument m_Instrument;
	}
}
