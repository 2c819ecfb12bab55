/*
 * Hosts each SDK control on a shown form under an admin logon and works it as a user would,
 * checking what the control writes back. Run opens a CmSdkScope, logs on silently, creates the
 * control only after logon, shows it and guarantees logoff in a finally. Controls fill some lists
 * asynchronously, so Until pumps the form's messages and polls a condition before the test touches
 * them. Tests reach inner controls by name through Find and assert on both the control's
 * properties and the instrument method it edits or creates.
 */
using System;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.SdkControls.InstrumentMethodEditor;
using Brimerel.Chromeleon.SdkControls.Instruments;
using Brimerel.Tests.Sdk;
using Xunit;

namespace Brimerel.Tests.SdkControls
{
    /// <summary>The controls' jobs as the example form does them, on HPLC1 of the instrument stand-in; the test plays the user.</summary>
    [Collection(SdkScopeCollection.Name)]
    public class SdkControlsJobsTests
    {
        /// <summary>
        /// HPLC1 is the instrument every test in this class works on.
        /// </summary>
        private static readonly Uri s_Hplc = new Uri("ci://localhost/HPLC1");

        /// <summary>Runs the job with the control on a shown form, as admin.</summary>
        private static void Run<T>(Func<T> create, Action<T> job) where T : Control
        {
            using (new CmSdkScope())
            {
                var logon = CmSdk.Logon;
                // The role is picked by name; Single throws unless exactly one available role is
                // named Administrator.
                logon.DoSilentLogon("admin", "admin", logon.AvailableRoles.Single(r => r.Name == "Administrator"));
                try
                {
                    using (var form = new Form())
                    {
                        // The control is created after logon and added to a shown form, so it has
                        // a window handle and can load data.
                        var control = create();
                        form.Controls.Add(control);
                        form.Show();
                        job(control);
                    }
                }
                finally
                {
                    logon.DoLogoff();
                }
            }
        }

        /// <summary>Lets the form's messages run until the condition holds.</summary>
        private static bool Until(Func<bool> condition)
        {
            for (var waited = 0; waited < 10000; waited += 20)
            {
                Application.DoEvents();
                if (condition()) return true;
                Thread.Sleep(20);
            }
            return false;
        }

        private static T Find<T>(Control root, string name) where T : Control
        {
            // Unlike Single, First tolerates several matching controls and takes the first one of
            // type T; it throws if there is none.
            return root.Controls.Find(name, true).OfType<T>().First();
        }

        [Fact]
        public void EditsAndUpdatesAnInstrumentMethod()
        {
            Run(() => new InstrumentMethodEditorControl(), editor =>
            {
                IInstrument instrument;
                CmSdk.GetInstrumentAccess().TryFindInstrument(s_Hplc, out instrument);
                instrument.ConnectAsync().Wait();
                // The method is built in code with Pump.Flow = 1.5 in the first time step of the
                // Run stage, and is given to the editor only after the event handler is attached.
                var method = CmSdk.GetItemFactory().CreateInstrumentMethod("Gradient", instrument, ScriptType.SeparationMethod);
                method.Script.Stages.GetOrInsertStage(SeparationMethodStage.Run).TimeSteps[0].Steps.Add(method.Script.ElementFactory.CreateStep("Pump.Flow", "1.5"));
                var changes = 0;
                editor.IsModifiedChanged += (sender, e) => changes++;
                editor.InstrumentMethod = method;
                var script = Find<TextBox>(editor, "Script");

                // Editing the script text marks the editor as modified; UpdateInstrumentMethod
                // writes the text back into the method and clears the flag.
                script.Text = script.Text.Replace("Pump.Flow = 1.5", "Pump.Flow = 2.5");
                Assert.True(editor.IsModified);
                Assert.True(editor.UpdateInstrumentMethod().Success);
                Assert.Equal("Pump.Flow = 2.5", method.Script.Stages[SeparationMethodStage.Run].TimeSteps[0].Steps[0].DisplayName);
                Assert.False(editor.IsModified);

                // 25 is expected to be refused, with the value named in the error, while the
                // method keeps its previous step, 2.5.
                script.Text = script.Text.Replace("Pump.Flow = 2.5", "Pump.Flow = 25");
                var refused = editor.UpdateInstrumentMethod();
                Assert.False(refused.Success);
                Assert.Contains("25", refused.ErrorMessage);
                Assert.Equal("Pump.Flow = 2.5", method.Script.Stages[SeparationMethodStage.Run].TimeSteps[0].Steps[0].DisplayName);
                // The count of 3 covers the two edits and the one successful update, the points
                // where IsModified is expected to change.
                Assert.Equal(3, changes);
            });
        }

        [Fact]
        public void RunsTheWizardToANewMethod()
        {
            Run(() => new InstrumentMethodWizardControl(), wizard =>
            {
                Assert.Equal(WizardState.NotStarted, wizard.WizardState);
                // Starting the wizard moves it to Running, but no method exists until it finishes.
                wizard.StartWizard(s_Hplc, InstrumentMethodWizardFinishOption.ExtendedFinishPageWithName);
                Assert.Equal(WizardState.Running, wizard.WizardState);
                Assert.Null(wizard.InstrumentMethod);
                var values = Find<DataGridView>(wizard, "InitialValues");
                // The initial values load asynchronously, so the test waits for their page to be
                // visible and the grid to have rows.
                Assert.True(Until(() => values.Parent.Visible && values.Rows.Count > 0));

                values.Rows.Cast<DataGridViewRow>().Single(row => (string)row.Cells[0].Value == "Pump.Flow").Cells[1].Value = "0.8";
                Find<Button>(wizard, "Next").PerformClick();
                Find<TextBox>(wizard, "MethodName").Text = "Isocratic";
                // Finish completes synchronously; the ExtendedFinishPageWithName option provides
                // the MethodName box whose text becomes the method's name.
                Find<Button>(wizard, "Finish").PerformClick();

                Assert.Equal(WizardState.Finished, wizard.WizardState);
                var method = wizard.InstrumentMethod;
                Assert.Equal("Isocratic", method.Name);
                Assert.Equal(s_Hplc, method.InstrumentUri);
                // Values from the initial values page are expected in the first time step of the
                // InstrumentSetup stage.
                Assert.Contains("Pump.Flow = 0.8", method.Script.Stages[SeparationMethodStage.InstrumentSetup].TimeSteps[0].Steps.Select(step => step.DisplayName));
            });
        }

        [Fact]
        public void ShowsAnInstrumentWithTheVisibleTabsAndToolbarButtons()
        {
            Run(() => new InstrumentViewControl(), view =>
            {
                // The tabs and toolbar are set before InstrumentUri, and the test then expects
                // exactly these three tab pages in this order.
                view.TabVisibility = InstrumentViewControl.TabVisibilityOptions.Home | InstrumentViewControl.TabVisibilityOptions.Device | InstrumentViewControl.TabVisibilityOptions.Queue;
                view.ToolbarVisibility = InstrumentViewControl.ToolbarVisibilityOptions.CommandGroup;
                view.InstrumentUri = s_Hplc;

                Assert.Equal(s_Hplc, view.InstrumentUri);
                Assert.Equal(InstrumentViewControl.TabVisibilityOptions.Home | InstrumentViewControl.TabVisibilityOptions.Device | InstrumentViewControl.TabVisibilityOptions.Queue, view.TabVisibility);
                Assert.Equal(InstrumentViewControl.ToolbarVisibilityOptions.CommandGroup, view.ToolbarVisibility);
                Assert.Equal(new[] { "Home", "Device", "Queue" }, Find<TabControl>(view, "Tabs").TabPages.Cast<TabPage>().Select(page => page.Name));
                Assert.Equal(new[] { "TakeControl", "ReleaseControl", "MonitorBaseline", "MonitorBaselinePreferences", "Command" },
                    Find<ToolStrip>(view, "Toolbar").Items.Cast<ToolStripItem>().Where(item => item.Available).Select(item => item.Name));
                var symbols = Find<ListView>(view, "Symbols");
                // The symbol list fills after the instrument loads, so the test polls until
                // Pump.Flow appears.
                Assert.True(Until(() => symbols.Items.Cast<ListViewItem>().Any(item => item.Text == "Pump.Flow")));
            });
        }
    }
}
