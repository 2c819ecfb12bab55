/*
 * Drives each dialog of the user interface factory end to end while a scripted user works the open
 * form. Run executes a job in a LoggedOn session for a given user and hands it CmSdk's user
 * interface factory. Play must start before ShowDialog blocks: its Windows Forms timer ticks
 * inside the modal loop and feeds the current visible form to one step after another. Steps find
 * controls by name, fill them in and click through Click, which defers the click so that a dialog
 * it opens does not stall the timer. Each test then asserts on the dialog's result properties, or
 * on files it wrote.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.UserInterface;
using Brimerel.Chromeleon.Sdk.Interfaces.UserManagement;
using Xunit;

namespace Brimerel.Tests.Sdk.UserInterface
{
    /// <summary>
    /// The dialogs of the user interface factory over the host forms' stand-ins; a timer plays the user at the
    /// open form (the tests run under Xvfb).
    /// </summary>
    [Collection(SdkScopeCollection.Name)]
    public class DialogTests
    {
        /// <summary>
        /// The job runs inside LoggedOn.Run for the named user and receives the user interface
        /// factory from CmSdk.
        /// </summary>
        private static void Run(string user, Action<IUserInterfaceFactory> job)
        {
            LoggedOn.Run(user, factory => job(CmSdk.GetUserInterfaceFactory()));
        }

        /// <summary>Plays the user at the next forms that open: tries each step on the open form until it is done.</summary>
        private static void Play(params Func<Form, bool>[] steps)
        {
            var timer = new Timer { Interval = 100 };
            int step = 0;
            timer.Tick += (s, e) =>
            {
                // The last visible open form is taken as the topmost one, so a dialog opened by an
                // earlier step becomes the target of the next step.
                var form = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Visible);
                if (form != null && steps[step](form) && ++step == steps.Length)
                {
                    timer.Dispose();
                }
            };
            timer.Start();
        }

        /// <summary>Clicks the named button after the step: a click may open the next dialog.</summary>
        private static bool Click(Form form, string name)
        {
            form.BeginInvoke((Action)Find<Button>(form, name).PerformClick);
            return true;
        }

        /// <summary>
        /// Returns false until the open form has a control named Log somewhere in its tree, so Play
        /// keeps waiting for the log window that follows OK and then closes it.
        /// </summary>
        private static bool CloseLog(Form form)
        {
            return form.Controls.Find("Log", true).Length > 0 && Click(form, "Close");
        }

        /// <summary>
        /// Loads the Calibration sequence by its chrom URI and fails the test if it cannot be
        /// found.
        /// </summary>
        private static ISequence Calibration()
        {
            ISequence sequence;
            Assert.True(CmSdk.GetItemFactory().TryGetItem(new Uri("chrom://localhost/ChromeleonLocal/Data/Calibration"), out sequence));
            return sequence;
        }

        /// <summary>
        /// Searches all nested controls and expects exactly one match, because Single throws on
        /// none or several.
        /// </summary>
        private static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// Selects the first item whose text matches exactly; returns false while the item is
        /// absent, so the step is retried.
        /// </summary>
        private static bool Select(ListView list, string text)
        {
            var item = list.Items.Cast<ListViewItem>().FirstOrDefault(i => i.Text == text);
            if (item != null) item.Selected = true;
            return item != null;
        }

        /// <summary>
        /// Flattens the tree depth first: each node is followed by all of its descendants, so
        /// nested symbols such as commands can be found by text.
        /// </summary>
        private static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(Nodes(n.Nodes)));
        }

        [Fact]
        public void ObjectPickerReturnsThePickedItemOfTheFilteredType()
        {
            Run("analyst", dialogs =>
            {
                using (var picker = dialogs.CreateObjectPickerDialog())
                {
                    picker.AddFilter(typeof(ISequence));
                    picker.InitialUrl = new Uri("chrom://localhost/ChromeleonLocal/Data");
                    var shown = new List<string>();
                    // The step appends every listed name each time it runs; the later assertion
                    // compares them with the folder's sequence children to show that the filter
                    // hides other item types.
                    Play(form =>
                    {
                        var items = Find<ListView>(form, "Items");
                        shown.AddRange(items.Items.Cast<ListViewItem>().Select(i => i.Text));
                        return Select(items, "Calibration") && Click(form, "Pick");
                    });
                    Assert.Equal(DialogResult.OK, picker.ShowDialog());
                    IFolder data;
                    // Reads the initial folder after the dialog closes, to get the expected list
                    // of sequence names.
                    CmSdk.GetItemFactory().TryGetItem(picker.InitialUrl, out data);
                    Assert.Equal(data.Children.OfType<ISequence>().Select(c => c.Name), shown);
                    IDataItem picked;
                    Assert.True(CmSdk.GetItemFactory().TryGetItem(picker.SelectedUrls.Single(), out picked));
                    Assert.Equal("Calibration", ((ISequence)picked).Name);
                    Assert.Equal(ObjectPickerMode.Open, picker.PickerMode);
                }
            });
        }

        [Fact]
        public void ObjectPickerRefusesATypeThatIsNoDataItem()
        {
            Run("analyst", dialogs =>
            {
                using (var picker = dialogs.CreateObjectPickerDialog())
                {
                    // A filter type that is no data item is expected to be refused with
                    // ArgumentException.
                    Assert.Throws<ArgumentException>(() => picker.AddFilter(typeof(string)));
                }
            });
        }

        [Fact]
        public void InstrumentSelectorReturnsTheSdkInstrument()
        {
            Run("analyst", dialogs =>
            {
                using (var selector = dialogs.CreateInstrumentSelectorDialog())
                {
                    Play(form => Select(Find<ListView>(form, "Instruments"), "IC2") && Click(form, "OK"));
                    Assert.Equal(DialogResult.OK, selector.ShowDialog());
                    IInstrument expected;
                    CmSdk.GetInstrumentAccess().TryFindInstrument(new Uri("ci://localhost/IC2"), out expected);
                    // Same checks identity: the selector is expected to return the very object
                    // that instrument access gives for IC2.
                    Assert.Same(expected, selector.SelectedInstrument);
                }
            });
        }

        [Fact]
        public void InstrumentCommandDialogRunsTheChosenCommand()
        {
            Run("analyst", dialogs =>
            {
                IInstrument instrument;
                CmSdk.GetInstrumentAccess().TryFindInstrument(new Uri("ci://localhost/HPLC1"), out instrument);
                // The instrument is connected and controlled before the dialog opens; the finally
                // releases control even if an assertion fails.
                instrument.ConnectAsync().Wait();
                instrument.TakeControl();
                try
                {
                    using (var dialog = dialogs.CreateInstrumentCommandDialog(instrument))
                    {
                        // The title is expected to be the instrument URI without its ci scheme.
                        Assert.Equal("localhost/HPLC1", dialog.Title);
                        // Execute is clicked directly because it opens no dialog, and the step
                        // closes the form itself to end ShowDialog. The step retries until the
                        // Purge(Flow) node has loaded.
                        Play(form =>
                        {
                            var tree = Find<TreeView>(form, "Symbols");
                            tree.SelectedNode = Nodes(tree.Nodes).FirstOrDefault(n => n.Text == "Purge(Flow)");
                            if (tree.SelectedNode == null) return false;
                            Find<TextBox>(form, "Parameters").Text = "Flow = 4.5";
                            Find<Button>(form, "Execute").PerformClick();
                            form.Close();
                            return true;
                        });
                        dialog.ShowDialog();
                        string flow;
                        instrument.TryGetPropertyValue("Pump.Flow", PropertyValueFormatOption.None, out flow);
                        // The property value is read as text and parsed with the invariant
                        // culture, so "4.5" compares the same under any locale.
                        Assert.Equal(4.5, double.Parse(flow, System.Globalization.CultureInfo.InvariantCulture));
                        Assert.Same(instrument, dialog.Instrument);
                    }
                }
                finally
                {
                    instrument.ReleaseControl();
                }
            });
        }

        [Fact]
        public void InstrumentMethodWizardMakesAMethodOnlyWithThePrivilege()
        {
            // Declared outside both sessions so each lambda can assign it; each session looks the
            // instrument up again.
            IInstrument instrument = null;
            Run("analyst", dialogs =>
            {
                CmSdk.GetInstrumentAccess().TryFindInstrument(new Uri("ci://localhost/HPLC1"), out instrument);
                // Analyst lacks the privilege, so creating the wizard is expected to throw, with
                // the privilege's name in the message.
                var ex = Assert.Throws<MissingPrivilegeException>(() => dialogs.CreateInstrumentMethodWizardDialog(instrument));
                Assert.Contains("CreateInstrumentMethod", ex.Message);
            });
            Run("admin", dialogs =>
            {
                CmSdk.GetInstrumentAccess().TryFindInstrument(new Uri("ci://localhost/HPLC1"), out instrument);
                var wizard = dialogs.CreateInstrumentMethodWizardDialog(instrument);
                // Two steps: first wait for the Pump.Flow row of the initial values, set it to
                // 1.25 and click Next; then click Finish on the following page.
                Play(form =>
                {
                    var flow = Find<DataGridView>(form, "InitialValues").Rows.Cast<DataGridViewRow>().FirstOrDefault(r => (string)r.Cells[0].Value == "Pump.Flow");
                    if (flow == null) return false;
                    flow.Cells[1].Value = "1.25";
                    return Click(form, "Next");
                }, form => Click(form, "Finish"));
                Assert.Equal(DialogResult.OK, wizard.ShowDialog());
                Assert.Equal(new Uri("ci://localhost/HPLC1"), wizard.InstrumentMethod.InstrumentUri);
                // The value is searched across every stage, time step and step, so the test does
                // not depend on where the wizard places it.
                Assert.Contains("Pump.Flow = 1.25", wizard.InstrumentMethod.Script.Stages.SelectMany(stage => stage.TimeSteps).SelectMany(time => time.Steps).Select(step => step.DisplayName));
            });
        }

        [Fact]
        public void PrintDialogPrintsTheChosenTemplateToTheChosenFile()
        {
            // The temporary file is read and deleted only after Run returns, when the dialog and
            // the session have ended.
            var file = Path.GetTempFileName();
            Run("analyst", dialogs =>
            {
                var print = dialogs.CreatePrintDialog(Calibration());
                // After OK, a second step waits for the log window and closes it before ShowDialog
                // returns.
                Play(form =>
                {
                    Find<CheckBox>(form, "PrintToFile").Checked = true;
                    Find<TextBox>(form, "PrintFileName").Text = file;
                    return Click(form, "OK");
                }, CloseLog);
                Assert.Equal(DialogResult.OK, print.ShowDialog());
            });
            var text = File.ReadAllText(file);
            File.Delete(file);
            // The output is expected to be PostScript: it starts with the %!PS header and draws
            // the report title with a show operator.
            Assert.StartsWith("%!PS", text);
            Assert.Contains("(Standard 1 - Summary) show", text);
        }

        [Fact]
        public void ExportDialogExportsToTheChosenFormatAndLocation()
        {
            // A fresh random folder under the temporary path keeps other files out of the check
            // that exactly one file was written.
            var folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            Run("analyst", dialogs =>
            {
                var export = dialogs.CreateExportDialog(Calibration());
                Play(form =>
                {
                    var formats = Find<CheckedListBox>(form, "Formats");
                    // The pdf format is unchecked and text is checked, so only the text export is
                    // expected.
                    formats.SetItemChecked(formats.Items.IndexOf("pdf"), false);
                    formats.SetItemChecked(formats.Items.IndexOf("text"), true);
                    Find<TextBox>(form, "Location").Text = folder;
                    return Click(form, "OK");
                }, CloseLog);
                Assert.Equal(DialogResult.OK, export.ShowDialog());
            });
            var files = Directory.GetFiles(folder).Select(Path.GetFileName).ToList();
            var text = File.ReadAllText(Path.Combine(folder, "Summary.txt"));
            // The folder is removed before the assertions, so a failing assertion does not leave
            // it behind.
            Directory.Delete(folder, true);
            Assert.Equal(new[] { "Summary.txt" }, files);
            Assert.Contains("[Sample 2 - Summary]", text);
        }

        [Fact]
        public void ElectronicReportDialogFreezesTheReportIntoTheSequence()
        {
            Run("analyst", dialogs =>
            {
                var sequence = Calibration();
                var dialog = dialogs.CreateElectronicReportDialog(sequence);
                Play(form => Click(form, "OK"));
                Assert.Equal(DialogResult.OK, dialog.ShowDialog());
                // The dialog's report is expected to match the sequence's report by Id and to have
                // that same sequence instance as its parent.
                Assert.Equal(sequence.ElectronicReport.Id, dialog.ElectronicReport.Id);
                Assert.Same(sequence, dialog.ElectronicReport.Parent);
            });
        }
    }
}
