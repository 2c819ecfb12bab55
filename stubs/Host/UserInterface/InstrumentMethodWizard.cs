// Stand-in for the host's instrument method wizard form (Dionex.Chromeleon.InstrumentMethodEditor): a plain
// form around the wizard control of stubs/Host/Controls that starts it with the given instrument (or with the
// instrument selector) and closes with OK when the wizard has made the method, with Cancel when it was cancelled.
namespace Dionex.Chromeleon.InstrumentMethodEditor
{
    using System.Windows.Forms;
    using Dionex.Chromeleon.Instruments.Client;

    public class InstrumentMethodWizardForm : Form
    {
        public InstrumentMethodWizardForm()
        {
            Text = "Instrument Method Wizard";
            ClientSize = new System.Drawing.Size(520, 420);
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            WizardControl = new InstrumentMethodWizardControl { Dock = DockStyle.Fill };
            WizardControl.WizardStateChanged += (s, e) =>
            {
                if (WizardControl.WizardState == WizardState.Completed) DialogResult = DialogResult.OK;
                else if (WizardControl.WizardState == WizardState.Cancelled) DialogResult = DialogResult.Cancel;
            };
            Controls.Add(WizardControl);
        }

        public InstrumentMethodWizardControl WizardControl { get; private set; }

        /// <summary>Shows the wizard for the instrument until the user finishes or cancels.</summary>
        public DialogResult ShowWizard(IWin32Window owner, IInstrument instrument)
        {
            if (instrument == null) WizardControl.StartSelectInstrument();
            else WizardControl.StartWithInstrument(owner, instrument.ApplicationUri);
            return ShowDialog(owner);
        }
    }
}
