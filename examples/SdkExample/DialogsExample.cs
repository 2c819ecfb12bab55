// Example of the SDK's dialogs (--dialogs, under Xvfb): opens each dialog of the user interface factory in
// turn, plays the user at it after a pause that leaves time to look at the screen, and prints what the
// dialog returned.
using System;
using System.Linq;
using System.Windows.Forms;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.UserInterface;
using Brimerel.Chromeleon.Sdk.Interfaces.UserManagement;

namespace Brimerel.Chromeleon.SdkExample
{
    internal static class DialogsExample
    {
        /// <summary>How long each dialog stays on the screen before the example plays the user.</summary>
        private const int PauseMilliseconds = 2000;

        public static void Run()
        {
            var logon = CmSdk.Logon;
            logon.DoSilentLogon("analyst", "analyst", logon.AvailableRoles.Single(r => r.Name == "Analyst"));
            var dialogs = CmSdk.GetUserInterfaceFactory();

            using (var picker = dialogs.CreateObjectPickerDialog())
            {
                picker.Title = "Pick an injection";
                picker.AddFilter(typeof(IInjection));
                picker.DefaultView = ObjectPickerView.Details;
                picker.InitialUrl = new Uri("chrom://localhost/ChromeleonLocal/Data");
                Play(form => Select(form, "Items", "Calibration/Standard 1") && Click(form, "Pick"));
                var result = picker.ShowDialog();
                Console.WriteLine("Object picker: {0}, {1}", result, string.Join(", ", picker.SelectedUrls));
            }

            IInstrument instrument;
            using (var selector = dialogs.CreateInstrumentSelectorDialog())
            {
                selector.Title = "Select an instrument";
                Play(form => Select(form, "Instruments", "HPLC1") && Click(form, "OK"));
                var result = selector.ShowDialog();
                instrument = selector.SelectedInstrument;
                Console.WriteLine("Instrument selector: {0}, {1}", result, instrument == null ? "none" : instrument.ApplicationUri.ToString());
            }

            instrument.ConnectAsync().Wait();
            instrument.TakeControl();
            using (var command = dialogs.CreateInstrumentCommandDialog(instrument))
            {
                // The user selects the pump's purge command, gives its flow, runs it and closes the dialog.
                Play(form =>
                {
                    if (!Select(form, "Symbols", "Purge(Flow)")) return false;
                    form.Controls.Find("Parameters", true)[0].Text = "Flow = 3";
                    Click(form, "Execute");
                    Console.WriteLine("  command dialog says: " + form.Controls.Find("Result", true)[0].Text);
                    form.Close();
                    return true;
                });
                var result = command.ShowDialog();
                string flow;
                instrument.TryGetPropertyValue("Pump.Flow", PropertyValueFormatOption.None, out flow);
                Console.WriteLine("Instrument command dialog ({0}): {1}, Pump.Flow = {2}", command.Title, result, flow);
            }
            instrument.ReleaseControl();

            try
            {
                dialogs.CreateInstrumentMethodWizardDialog(instrument);
            }
            catch (MissingPrivilegeException ex)
            {
                Console.WriteLine("Instrument method wizard refused: " + ex.Message);
            }
            logon.DoSilentLogon("admin", "admin", logon.AvailableRoles.Single(r => r.Name == "Administrator"));
            {
                var wizard = dialogs.CreateInstrumentMethodWizardDialog(instrument);
                // The user names the method, sets the pump's flow and finishes.
                Play(form =>
                {
                    var grid = (DataGridView)form.Controls.Find("Properties", true)[0];
                    var flowRow = grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => (string)r.Cells[0].Value == "Pump.Flow");
                    if (flowRow == null) return false;
                    form.Controls.Find("MethodName", true)[0].Text = "Wizard method";
                    flowRow.Cells[1].Value = "1.25";
                    return Click(form, "Finish");
                });
                var result = wizard.ShowDialog();
                var method = wizard.InstrumentMethod;
                Console.WriteLine("Instrument method wizard: {0}, {1} for {2}", result, method.Name, method.InstrumentUri);
                foreach (var step in method.Script.Stages.SelectMany(stage => stage.TimeSteps).SelectMany(time => time.Steps))
                {
                    Console.WriteLine("  " + step.DisplayName);
                }
            }
            logon.DoLogoff("dialogs done");
        }

        /// <summary>
        /// Plays the user at the next dialog: after the pause, tries the action on the open form until it is done.
        /// </summary>
        private static void Play(Func<Form, bool> user)
        {
            var timer = new Timer { Interval = PauseMilliseconds };
            timer.Tick += (s, e) =>
            {
                timer.Interval = 200;
                var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                if (form != null && user(form))
                {
                    timer.Dispose();
                }
            };
            timer.Start();
        }

        /// <summary>Selects the entry with the text in the named list or tree; false while there is none.</summary>
        private static bool Select(Form form, string name, string text)
        {
            var control = form.Controls.Find(name, true)[0];
            var list = control as ListView;
            if (list != null)
            {
                var item = list.Items.Cast<ListViewItem>().FirstOrDefault(i => i.Text == text);
                if (item == null) return false;
                item.Selected = true;
                return true;
            }
            var tree = (TreeView)control;
            var node = Flatten(tree.Nodes).FirstOrDefault(n => n.Text == text);
            tree.SelectedNode = node;
            return node != null;
        }

        private static System.Collections.Generic.IEnumerable<TreeNode> Flatten(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Flatten(n.Nodes)));
        }

        private static bool Click(Form form, string name)
        {
            ((Button)form.Controls.Find(name, true)[0]).PerformClick();
            return true;
        }
    }
}
