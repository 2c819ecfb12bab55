// Stand-in for the host's print, export and electronic report dialogs (Dionex.Chromeleon.UserInterface.
// VisualComponents.PrinterLayout.Views, .ElectronicReportView.Wizard), its progress dialogs
// (Dionex.Common.Controls.ProgressControls) and the parts of the batch engines and report items that they use:
// plain forms that offer the report templates of a sequence of the data layer stand-in with the channels of its
// injections and the template's print or export settings to change, and return what the user chose; the batch
// engines of stubs/Host/Reporting then print, export or freeze the report.
namespace Dionex.Common.Controls.ProgressControls
{
    using System.Windows.Forms;

    /// <summary>Shows what a batch run is doing.</summary>
    public class WindowsProgressDialog : Form
    {
        private readonly Label m_Status = new Label { Name = "Status", Dock = DockStyle.Fill, TextAlign = System.Drawing.ContentAlignment.MiddleCenter };

        public WindowsProgressDialog()
        {
            Text = "Progress";
            ClientSize = new System.Drawing.Size(360, 80);
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            Controls.Add(m_Status);
        }

        public void SetStatus(string text)
        {
            m_Status.Text = text;
            Refresh();
        }
    }

    public class WindowsExportFileProgressDialog : WindowsProgressDialog
    {
    }
}

namespace Dionex.Chromeleon.Data
{
    public partial interface IElectronicReport
    {
        void Lock();
    }

    public partial class ElectronicReport
    {
        public void Lock()
        {
            Locked = true;
        }
    }
}

namespace Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition
{
    public partial interface IReportDefinition
    {
        void Dispose(bool disposing);
    }

    public partial class ReportDefinitionDocument
    {
        public void Dispose(bool disposing)
        {
            if (disposing) Dispose();
        }
    }
}

namespace Dionex.Chromeleon.UserInterface.VisualComponents.BatchReporting
{
    using Dionex.Chromeleon.Data;
    using Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition;
    using Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
    using Dionex.Common.Controls.ProgressControls;
    using IReportDefinition = Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition;

    public partial class BatchPrintEngine
    {
        private readonly WindowsProgressDialog m_Progress;

        public BatchPrintEngine(WindowsProgressDialog progress) : this()
        {
            m_Progress = progress;
        }

        /// <summary>
        /// Prints the report of the injections; with the settings' CreateElectronicReport it also freezes it into a new
        /// electronic report of their sequence and returns that.
        /// </summary>
        public IElectronicReport Print(IReportDefinition definition, BatchReportInjectionCollection injections, string channel, IPrintSettings printSettings)
        {
            if (m_Progress != null) m_Progress.SetStatus("Printing " + definition.DataItem.Name);
            Print(definition, injections, channel, printSettings, BatchMode.Sequence);
            return printSettings.CreateElectronicReport && injections.Sequence != null
                ? CreateElectronicReport(definition, injections, channel, injections.Sequence, printSettings, BatchMode.Sequence)
                : null;
        }
    }

    public partial class BatchExportEngine
    {
        public BatchExportEngine(WindowsProgressDialog progress) : this()
        {
            progress.SetStatus("Exporting");
        }
    }
}

namespace Dionex.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using Dionex.Chromeleon.Data;
    using Dionex.Chromeleon.UserInterface.VisualComponents.BatchReporting;
    using Dionex.Chromeleon.UserInterface.VisualComponents.BatchReporting.ReportLog;
    using Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;
    using Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Utilities;
    using Dionex.Common.Controls.SpreadsheetControl;
    using IReportDefinition = Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition.IReportDefinition;

    /// <summary>The part the report dialogs share: the report template of the sequence and the channel to report.</summary>
    public abstract class ReportSettingsForm : Form
    {
        private readonly ComboBox m_Template = new ComboBox { Name = "Template", Left = 90, Top = 10, Width = 220, DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly ComboBox m_Channel = new ComboBox { Name = "Channel", Left = 90, Top = 40, Width = 220 };
        private readonly Label m_Error = new Label { Name = "Error", Left = 10, Width = 230, Height = 30 };

        protected ReportSettingsForm(ISequence sequence, System.Collections.Generic.IEnumerable<IInjection> injections, Control settings)
        {
            ClientSize = new System.Drawing.Size(420, 110 + settings.Height);
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            settings.Location = new System.Drawing.Point(0, 70);
            m_Error.Top = 72 + settings.Height;
            var ok = new Button { Name = "OK", Text = "OK", Left = 250, Top = ClientSize.Height - 32 };
            var cancel = new Button { Name = "Cancel", Text = "Cancel", Left = 335, Top = ClientSize.Height - 32, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[]
            {
                new Label { Text = "Template", Left = 10, Top = 13, Width = 75 }, m_Template,
                new Label { Text = "Channel", Left = 10, Top = 43, Width = 75 }, m_Channel, settings, m_Error, ok, cancel
            });
            AcceptButton = ok;
            CancelButton = cancel;
            ok.Click += (s, e) =>
            {
                if (Accept()) DialogResult = DialogResult.OK;
            };
            m_Template.SelectedIndexChanged += (s, e) => OnTemplateChanged(SelectedTemplate);
            Sequence = sequence;
            if (sequence == null) return;
            m_Channel.Items.AddRange(injections.SelectMany(i => i.Signals).Select(signal => signal.Name).Distinct().ToArray<object>());
            m_Channel.Text = sequence.PreferredChannel ?? string.Empty;
            m_Template.Items.AddRange(sequence.ReportDefinitions.Select(t => t.Name).ToArray<object>());
            m_Template.SelectedItem = sequence.PreferredReportDefinition == null ? null : sequence.PreferredReportDefinition.Name;
            if (m_Template.SelectedIndex < 0 && m_Template.Items.Count > 0) m_Template.SelectedIndex = 0;
        }

        protected ISequence Sequence { get; private set; }

        public string Title { get { return Text; } set { Text = value; } }

        public string SelectedChannel { get { return m_Channel.Text; } }

        protected ReportDefinitionItem SelectedTemplate
        {
            get { return Sequence == null ? null : (ReportDefinitionItem)Sequence.ReportDefinitions.FirstOrDefault(t => t.Name == (string)m_Template.SelectedItem); }
        }

        /// <summary>The definition of the chosen template, new for each call; null when there is none.</summary>
        public IReportDefinition SelectedReportDefinition
        {
            get
            {
                var template = SelectedTemplate;
                return template == null ? null : ReportDefinitionFactory.CreateReportDefinition(template, BatchReporting.Utilities.CreateEnvironment(), null, new Workbook());
            }
        }

        protected string Error { set { m_Error.Text = value; } }

        protected abstract void OnTemplateChanged(ReportDefinitionItem template);

        protected virtual bool Accept()
        {
            if (SelectedTemplate != null) return true;
            Error = "Choose a report template.";
            return false;
        }
    }

    public class PrintSettingsControl : UserControl
    {
        public enum EditMode { BatchMode }

        private readonly CheckBox m_PrintToFile = new CheckBox { Name = "PrintToFile", Text = "Print to file", Left = 10, Top = 4, Width = 100 };
        private readonly TextBox m_PrintFileName = new TextBox { Name = "PrintFileName", Left = 110, Top = 4, Width = 290 };
        private readonly CheckBox m_CreateElectronicReport = new CheckBox { Name = "CreateElectronicReport", Text = "Create electronic report", Left = 10, Top = 32, Width = 250 };
        private IPrintSettings m_Settings;

        public PrintSettingsControl()
        {
            Size = new System.Drawing.Size(420, 60);
            Controls.AddRange(new Control[] { m_PrintToFile, m_PrintFileName, m_CreateElectronicReport });
        }

        /// <summary>The settings shown; reading them takes what the user changed.</summary>
        public IPrintSettings Settings
        {
            get
            {
                if (m_Settings == null) return null;
                m_Settings.PrintToFile = m_PrintToFile.Checked;
                m_Settings.PrintFileName = m_PrintFileName.Text;
                m_Settings.CreateElectronicReport = m_CreateElectronicReport.Checked;
                return m_Settings;
            }
            set
            {
                m_Settings = value;
                m_PrintToFile.Checked = value != null && value.PrintToFile;
                m_PrintFileName.Text = value == null ? string.Empty : value.PrintFileName;
                m_CreateElectronicReport.Checked = value != null && value.CreateElectronicReport;
            }
        }
    }

    public class PrintSettingsFormExtended : ReportSettingsForm
    {
        private PrintSettingsControl m_Control;

        public PrintSettingsFormExtended(PrintSettingsControl.EditMode editMode, BatchReportInjectionCollection injections)
            : this(new PrintSettingsControl(), injections)
        {
        }

        private PrintSettingsFormExtended(PrintSettingsControl control, BatchReportInjectionCollection injections)
            : base(injections.Sequence, injections, control)
        {
            m_Control = control;
            Text = "Print";
            OnTemplateChanged(SelectedTemplate);
        }

        /// <summary>The print settings of the chosen template as the user changed them.</summary>
        public IPrintSettings EditingObject { get { return m_Control.Settings; } }

        protected override void OnTemplateChanged(ReportDefinitionItem template)
        {
            if (m_Control != null) m_Control.Settings = template == null ? null : (IPrintSettings)template.PrintSettings.Clone();
        }
    }

    public class ExportSettingsControl : UserControl
    {
        public enum EditMode { Settings }

        private readonly CheckedListBox m_Formats = new CheckedListBox { Name = "Formats", Left = 10, Top = 4, Width = 120, Height = 130, CheckOnClick = true };
        private readonly TextBox m_FileName = new TextBox { Name = "FileName", Left = 210, Top = 4, Width = 190 };
        private readonly TextBox m_Location = new TextBox { Name = "Location", Left = 210, Top = 34, Width = 190 };
        private ExportSettings m_Settings;

        public ExportSettingsControl()
        {
            Size = new System.Drawing.Size(420, 140);
            Controls.AddRange(new Control[]
            {
                m_Formats, new Label { Text = "File name", Left = 140, Top = 7, Width = 70 }, m_FileName,
                new Label { Text = "Location", Left = 140, Top = 37, Width = 70 }, m_Location
            });
            m_Formats.ItemCheck += (s, e) => Format((string)m_Formats.Items[e.Index]).Enabled = e.NewValue == CheckState.Checked;
            m_Formats.SelectedIndexChanged += (s, e) =>
            {
                m_FileName.Enabled = m_Formats.SelectedItem != null;
                m_FileName.Text = m_Formats.SelectedItem == null ? string.Empty : Format((string)m_Formats.SelectedItem).Parameters.FileNameFormula;
            };
            m_FileName.TextChanged += (s, e) =>
            {
                if (m_Formats.SelectedItem != null) Format((string)m_Formats.SelectedItem).Parameters.FileNameFormula = m_FileName.Text;
            };
            m_FileName.Enabled = false;
        }

        private ExportFormat Format(string name)
        {
            return m_Settings.Formats[name];
        }

        /// <summary>The settings shown; the formats, their file names and the location as the user changed them.</summary>
        public ExportSettings Settings
        {
            get
            {
                if (m_Settings != null) m_Settings.Location = m_Location.Text;
                return m_Settings;
            }
            set
            {
                m_Settings = value;
                m_Formats.Items.Clear();
                if (value != null)
                {
                    foreach (var format in value.Formats)
                    {
                        m_Formats.Items.Add(format.Key, format.Value.Enabled);
                    }
                }
                m_Location.Text = value == null ? string.Empty : value.Location;
            }
        }
    }

    public class ExportSettingsFormExtended : ReportSettingsForm
    {
        private ExportSettingsControl m_Control;

        public ExportSettingsFormExtended(ExportSettingsControl.EditMode editMode, BatchReportInjectionCollection injections, BatchMode batchMode)
            : this(new ExportSettingsControl(), injections)
        {
        }

        private ExportSettingsFormExtended(ExportSettingsControl control, BatchReportInjectionCollection injections)
            : base(injections.Sequence, injections, control)
        {
            m_Control = control;
            Text = "Export";
            OnTemplateChanged(SelectedTemplate);
        }

        /// <summary>The export settings of the chosen template as the user changed them.</summary>
        public IExportSettings EditingExportSettings { get { return m_Control.Settings; } }

        protected override void OnTemplateChanged(ReportDefinitionItem template)
        {
            if (m_Control != null) m_Control.Settings = template == null ? null : (ExportSettings)template.ExportSettings.Clone();
        }
    }

    /// <summary>The messages of a batch run.</summary>
    public abstract class ReportLogDialog : Form
    {
        protected ReportLogDialog(ReportLog log, string title)
        {
            Text = title;
            ClientSize = new System.Drawing.Size(480, 220);
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            var list = new ListView { Name = "Log", Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
            list.Columns.Add("Type", 80);
            list.Columns.Add("Message", 380);
            list.Items.AddRange(log.LogItems.Select(item => new ListViewItem(new[] { item.LogItemType.ToString(), item.Message })).ToArray());
            var bottom = new Panel { Dock = DockStyle.Bottom, Height = 40 };
            var close = new Button { Name = "Close", Text = "Close", Left = 395, Top = 8, DialogResult = DialogResult.OK };
            bottom.Controls.Add(close);
            Controls.AddRange(new Control[] { list, bottom });
            AcceptButton = close;
            CancelButton = close;
        }
    }

    public class PrintLogDialog : ReportLogDialog
    {
        public PrintLogDialog(PrintLog log) : base(log, "Print log")
        {
        }
    }

    public class ExportLogDialog : ReportLogDialog
    {
        public ExportLogDialog(ReportLog log) : base(log, "Export log")
        {
        }
    }
}

namespace Dionex.Chromeleon.UserInterface.VisualComponents.ElectronicReportView.Wizard
{
    using System.Linq;
    using System.Windows.Forms;
    using Dionex.Chromeleon.Data;
    using Dionex.Chromeleon.UserInterface.VisualComponents.BatchReporting;
    using Dionex.Chromeleon.UserInterface.VisualComponents.PrinterLayout.Views;
    using Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition.BatchReportSettings;

    /// <summary>Freezes the report of the chosen template and channel into a new electronic report of the sequence.</summary>
    public class ElectronicReportCreationWizardForm : ReportSettingsForm
    {
        public ElectronicReportCreationWizardForm(ISequence sequence)
            : base(sequence, sequence.Injections, new Panel { Height = 10 })
        {
            Text = "Create Electronic Report";
        }

        /// <summary>The electronic report made when the user finished; null before that.</summary>
        public IElectronicReport ElectronicReport { get; private set; }

        protected override void OnTemplateChanged(ReportDefinitionItem template)
        {
        }

        protected override bool Accept()
        {
            if (!base.Accept()) return false;
            var printSettings = (IPrintSettings)SelectedTemplate.PrintSettings.Clone();
            printSettings.CreateElectronicReport = true;
            var engine = new BatchPrintEngine();
            using (var definition = SelectedReportDefinition)
            {
                ElectronicReport = engine.CreateElectronicReport(definition, new BatchReportInjectionCollection(Sequence), SelectedChannel, Sequence, printSettings, BatchMode.Sequence);
            }
            if (ElectronicReport == null)
            {
                Error = string.Join(" ", engine.Log.LogItems.Select(item => item.Message));
            }
            return ElectronicReport != null;
        }
    }
}
