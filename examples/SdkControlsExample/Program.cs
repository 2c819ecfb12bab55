// Example of the SDK controls (002), under a display (Xvfb here): a form with the instrument method editor,
// the method wizard and the instrument view. It plays the user: loads a method into the editor, edits its
// script and updates the method (an invalid edit gives the validation result), runs the wizard to a new
// method and shows the instrument view with some tabs and toolbar buttons. With --stay the form stays open.
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.SdkControls;
using Brimerel.Chromeleon.SdkControls.InstrumentMethodEditor;
using Brimerel.Chromeleon.SdkControls.Instruments;

namespace Brimerel.Chromeleon.SdkControlsExample
{
    /// <summary>
    /// Main opens SDK access, logs on and builds one method. Play then drives the three controls in
    /// order on the UI thread from the form's Shown handler, and Main logs off once the message
    /// loop has ended.
    /// </summary>
    internal static class Program
    {
        /// <summary>
        /// One instrument address for the wizard and the view. The editor's connection options name
        /// the same host and instrument separately.
        /// </summary>
        private static readonly Uri s_Hplc = new Uri("ci://localhost/HPLC1");

        [STAThread]
        private static int Main(string[] args)
        {
            // A client of the controls registers the host's folders with the assembly resolver first.
            ModuleInitializer.Run();
            // The scope encloses everything that uses CmSdk, including the message loop and the
            // logoff.
            using (new CmSdkScope())
            {
                var logon = CmSdk.Logon;
                // Single throws unless exactly one available role is named Administrator.
                logon.DoSilentLogon("admin", "admin", logon.AvailableRoles.Single(r => r.Name == "Administrator"));
                IInstrument instrument;
                // The instrument must be found here, because the boolean result is not checked
                // before ConnectAsync.
                CmSdk.GetInstrumentAccess().TryFindInstrument(s_Hplc, out instrument);
                // Wait blocks the STA thread until the connection completes, before any form
                // exists; a failed connection surfaces as an AggregateException.
                instrument.ConnectAsync().Wait();
                var method = CmSdk.GetItemFactory().CreateInstrumentMethod("Gradient", instrument, ScriptType.SeparationMethod);
                // The Run stage gets Pump.Flow 1.5 in its first time step, which must already
                // exist, and Pump.Purge 3 in a 5-minute time step, created if missing. Play later
                // edits that flow line.
                var run = method.Script.Stages.GetOrInsertStage(SeparationMethodStage.Run);
                run.TimeSteps[0].Steps.Add(method.Script.ElementFactory.CreateStep("Pump.Flow", "1.5"));
                run.TimeSteps.GetOrInsertTimeStep(MethodTime.FromMinutes(5)).Steps.Add(method.Script.ElementFactory.CreateStep("Pump.Purge", "3"));

                var form = new Form { Text = "SDK controls", Width = 900, Height = 640 };
                var tabs = new TabControl { Dock = DockStyle.Fill };
                var editor = new InstrumentMethodEditorControl { Dock = DockStyle.Fill };
                var wizard = new InstrumentMethodWizardControl { Dock = DockStyle.Fill };
                var view = new InstrumentViewControl { Dock = DockStyle.Fill };
                // Each control sits on its own tab named after its type, in the order editor,
                // wizard, view; Play selects them by index 0 to 2.
                foreach (var control in new Control[] { editor, wizard, view })
                {
                    var page = new TabPage(control.GetType().Name);
                    page.Controls.Add(control);
                    tabs.TabPages.Add(page);
                }
                form.Controls.Add(tabs);
                // Play runs on the UI thread, and its awaits return there. Unless --stay is given,
                // the form closes when Play ends, which ends Application.Run.
                form.Shown += async (sender, e) =>
                {
                    await Play(tabs, editor, wizard, view, method);
                    if (!args.Contains("--stay")) form.Close();
                };
                Application.Run(form);
                // Runs only after the form has closed and the message loop has ended.
                logon.DoLogoff("controls example done");
            }
            return 0;
        }

        private static async Task Play(TabControl tabs, InstrumentMethodEditorControl editor, InstrumentMethodWizardControl wizard, InstrumentViewControl view, IInstrumentMethod method)
        {
            // connection stays Cancelled unless ConnectionFinished fires; finished lets Until wait
            // for that event.
            var connection = ConnectionFinishReason.Cancelled;
            var finished = false;
            editor.ConnectionFinished += (sender, e) => { connection = e.Reason; finished = true; };
            editor.IsModifiedChanged += (sender, e) => Console.WriteLine("Editor: modified {0}", editor.IsModified);
            var options = InteractiveInstrumentConnectionOptions.FullInteractive;
            options.SetInstrumentToConnect("localhost", "HPLC1");
            editor.SetInstrumentMethod(method, options);
            // Waits for the editor's ConnectionFinished, within Until's time limit.
            await Until(() => finished);
            Console.WriteLine("Editor: method {0} loaded, connection {1}", editor.InstrumentMethod.Name, connection);

            // The user edits the script: a valid flow first, then one out of the pump's range.
            var script = Find<TextBox>(editor, "Script");
            // Replace needs an exact text match; without one, the script text stays unchanged.
            script.Text = script.Text.Replace("Pump.Flow = 1.5", "Pump.Flow = 2.5");
            // The first step of the Run stage is read from method after the update to show which
            // flow it now holds.
            var result = editor.UpdateInstrumentMethod();
            Console.WriteLine("Editor: update {0}; the run starts with {1}", result.Success ? "valid" : result.ErrorMessage,
                method.Script.Stages[SeparationMethodStage.Run].TimeSteps[0].Steps[0].DisplayName);
            await Task.Delay(1000);
            // This edit starts from the text the first edit produced, so it has to match 2.5, not
            // 1.5.
            script.Text = script.Text.Replace("Pump.Flow = 2.5", "Pump.Flow = 25");
            result = editor.UpdateInstrumentMethod();
            Console.WriteLine("Editor: update {0}: {1}", result.Success ? "valid" : "refused", result.ErrorMessage);
            await Task.Delay(1500);

            // Index 1 is the wizard's tab.
            tabs.SelectedIndex = 1;
            wizard.WizardStateChanged += (sender, e) => Console.WriteLine("Wizard: {0}", wizard.WizardState);
            wizard.StartWizard(s_Hplc, InstrumentMethodWizardFinishOption.ExtendedFinishPageWithName);
            var values = Find<DataGridView>(wizard, "InitialValues");
            // The grid fills after StartWizard returns, so this waits until its page is visible
            // and it has rows.
            await Until(() => values.Parent.Visible && values.Rows.Count > 0);
            // Single throws unless exactly one row's first cell is Pump.Flow; the second cell of
            // that row gets 0.8 as text.
            values.Rows.Cast<DataGridViewRow>().Single(row => (string)row.Cells[0].Value == "Pump.Flow").Cells[1].Value = "0.8";
            await Task.Delay(1000);
            Find<Button>(wizard, "Next").PerformClick();
            Find<TextBox>(wizard, "MethodName").Text = "Isocratic";
            await Task.Delay(1000);
            Find<Button>(wizard, "Finish").PerformClick();
            // Read right after the Finish click, so the wizard must have produced the method by
            // the time PerformClick returns.
            var created = wizard.InstrumentMethod;
            Console.WriteLine("Wizard: new method {0} for {1}:", created.Name, created.InstrumentUri);
            foreach (var stage in created.Script.Stages)
            {
                // Prints one line per stage, joining "time display name" for every step of every
                // time step with "; ".
                Console.WriteLine("  {0}: {1}", stage.Name, string.Join("; ", stage.TimeSteps.SelectMany(t => t.Steps.Select(s => t.Time + " " + s.DisplayName))));
            }

            // Index 2 is the instrument view's tab.
            tabs.SelectedIndex = 2;
            view.TabVisibility = InstrumentViewControl.TabVisibilityOptions.Home | InstrumentViewControl.TabVisibilityOptions.Device
                | InstrumentViewControl.TabVisibilityOptions.AuditRealTime | InstrumentViewControl.TabVisibilityOptions.Status;
            view.ToolbarVisibility = InstrumentViewControl.ToolbarVisibilityOptions.CommandGroup | InstrumentViewControl.ToolbarVisibilityOptions.SmartXGroup;
            view.InstrumentUri = s_Hplc;
            // Selects the second tab of the view's inner tab control named Tabs.
            Find<TabControl>(view, "Tabs").SelectedIndex = 1;
            Console.WriteLine("Instrument view: {0}, tabs {1}, toolbar {2}", view.InstrumentUri, view.TabVisibility, view.ToolbarVisibility);
            await Task.Delay(3000);
        }

        /// <summary>
        /// Searches all descendants by Name. First throws when none of them is a T, so every name
        /// used above must exist.
        /// </summary>
        private static T Find<T>(Control root, string name) where T : Control
        {
            return root.Controls.Find(name, true).OfType<T>().First();
        }

        /// <summary>
        /// Checks the condition before each 100 ms delay, so a condition that is already true
        /// returns at once. The check throws once waited reaches 10100, which is after 101 delays,
        /// about 10.1 seconds.
        /// </summary>
        private static async Task Until(Func<bool> condition)
        {
            for (var waited = 0; !condition(); waited += 100)
            {
                if (waited > 10000) throw new TimeoutException("The control did not get there.");
                await Task.Delay(100);
            }
        }
    }
}
