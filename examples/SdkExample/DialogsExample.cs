// Example of the SDK's dialogs (--dialogs, under Xvfb): opens each dialog of the user interface factory in
// turn, plays the user at it after a pause that leaves time to look at the screen, and prints what the
// dialog returned.
using System;
using System.IO;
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
                    ((Button)form.Controls.Find("Execute", true)[0]).PerformClick();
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
                // The user sets the pump's flow, goes on to the finish page and finishes.
                Play(form =>
                {
                    var grid = (DataGridView)form.Controls.Find("InitialValues", true)[0];
                    var flowRow = grid.Rows.Cast<DataGridViewRow>().FirstOrDefault(r => (string)r.Cells[0].Value == "Pump.Flow");
                    if (flowRow == null) return false;
                    flowRow.Cells[1].Value = "1.25";
                    return Click(form, "Next");
                }, form => Click(form, "Finish"));
                var result = wizard.ShowDialog();
                var method = wizard.InstrumentMethod;
                Console.WriteLine("Instrument method wizard: {0}, {1} for {2}", result, method.Name, method.InstrumentUri);
                foreach (var step in method.Script.Stages.SelectMany(stage => stage.TimeSteps).SelectMany(time => time.Steps))
                {
                    Console.WriteLine("  " + step.DisplayName);
                }
            }
            Reports(dialogs);
            logon.DoLogoff("dialogs done");
        }

        /// <summary>Prints, exports and freezes the calibration sequence's report through the report dialogs.</summary>
        private static void Reports(IUserInterfaceFactory dialogs)
        {
            ISequence sequence;
            CmSdk.GetItemFactory().TryGetItem(new Uri("chrom://localhost/ChromeleonLocal/Data/Calibration"), out sequence);
            var folder = Path.Combine(Path.GetTempPath(), "SdkExampleDialogs");
            Directory.CreateDirectory(folder);

            var printFile = Path.Combine(folder, "Calibration.ps");
            var print = dialogs.CreatePrintDialog(sequence);
            // The user prints to a file, with an electronic report, and reads the print log.
            Play(form =>
            {
                if (!(form.Controls.Find("PrintToFile", true).FirstOrDefault() is CheckBox)) return false;
                ((CheckBox)form.Controls.Find("PrintToFile", true)[0]).Checked = true;
                form.Controls.Find("PrintFileName", true)[0].Text = printFile;
                ((CheckBox)form.Controls.Find("CreateElectronicReport", true)[0]).Checked = true;
                return Click(form, "OK");
            }, CloseLog);
            Console.WriteLine("Print dialog: {0}, {1} ({2} bytes), electronic report {3}", print.ShowDialog(), printFile,
                File.Exists(printFile) ? new FileInfo(printFile).Length : 0, sequence.ElectronicReport == null ? "none" : sequence.ElectronicReport.Name);

            var export = dialogs.CreateExportDialog(sequence);
            // The user exports to the example's folder, as PDF and as text.
            Play(form =>
            {
                var formats = form.Controls.Find("Formats", true).FirstOrDefault() as CheckedListBox;
                if (formats == null) return false;
                formats.SetItemChecked(formats.Items.IndexOf("text"), true);
                formats.SetItemChecked(formats.Items.IndexOf("pdf"), true);
                form.Controls.Find("Location", true)[0].Text = folder;
                return Click(form, "OK");
            }, CloseLog);
            Console.WriteLine("Export dialog: {0}, {1}", export.ShowDialog(), string.Join(", ", Directory.GetFiles(folder, "Summary.*").Select(f => Path.GetFileName(f) + " (" + new FileInfo(f).Length + " bytes)")));

            var electronicReport = dialogs.CreateElectronicReportDialog(sequence);
            Play(form => form.Text == "Create Electronic Report" && Click(form, "OK"));
            Console.WriteLine("Electronic report dialog: {0}, {1}", electronicReport.ShowDialog(), electronicReport.ElectronicReport == null ? "none" : electronicReport.ElectronicReport.Url.ToString());
        }

        /// <summary>The user reads the log of a batch run and closes it.</summary>
        private static bool CloseLog(Form form)
        {
            var log = form.Controls.Find("Log", true);
            if (log.Length == 0) return false;
            foreach (ListViewItem item in ((ListView)log[0]).Items)
            {
                Console.WriteLine("  log: {0} {1}", item.Text, item.SubItems[1].Text);
            }
            return Click(form, "Close");
        }

        /// <summary>
        /// Plays the user at the next dialogs: after a pause, tries each step on the open form until it is done.
        /// </summary>
        private static void Play(params Func<Form, bool>[] steps)
        {
            var timer = new Timer { Interval = PauseMilliseconds };
            int step = 0;
            timer.Tick += (s, e) =>
            {
                timer.Interval = 200;
                var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                if (form != null && steps[step](form))
                {
                    step++;
                    timer.Interval = PauseMilliseconds;
                    if (step == steps.Length) timer.Dispose();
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

        /// <summary>Clicks the named button once the step is done: a click may open the next dialog.</summary>
        private static bool Click(Form form, string name)
        {
            form.BeginInvoke((Action)((Button)form.Controls.Find(name, true)[0]).PerformClick);
            return true;
        }
    }
}
