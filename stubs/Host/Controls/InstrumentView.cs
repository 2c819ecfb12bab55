// Stand-in for the host's instrument view (Dionex.Chromeleon.InstrumentViews.InstrumentView) and its tab
// and toolbar visibility options (Dionex.Chromeleon.UserInterface.InstrumentControls): a plain Windows Forms
// view of an instrument of the instrument client stand-in. It connects to the instrument and shows, each on
// its tab, the instrument's state, its symbols with their online values, its smart operations, the audit
// trail, the queue and the ready checks; its toolbar takes and releases control and runs smart standby and
// shutdown. Tabs and toolbar buttons are shown as the visibility options say.
namespace Dionex.Chromeleon.UserInterface.InstrumentControls
{
    using System;

    [Flags]
    public enum InstrumentViewTabVisibilityOptions
    {
        None = 0x0, Home = 0x1, Device = 0x2, SmartX = 0x4, AuditRealTime = 0x8, AuditHistorical = 0x10, Queue = 0x20,
        MsFilter = 0x40, ePanelEdit = 0x80, Status = 0x100, DiagnosticsHistorical = 0x200, All = 0x3ff,
    }

    [Flags]
    public enum InstrumentViewToolbarVisibilityOptions
    {
        None = 0x0, LaunchWorkflow = 0x1, StartupUseQueue = 0x2, StartupUseMethod = 0x4, SmartShutdown = 0x8, SmartStandby = 0x10,
        TakeControl = 0x20, ReleaseControl = 0x40, MonitorBaseline = 0x80, MonitorBaselinePreferences = 0x100, Command = 0x200,
        Detach = 0x400, PanelSet = 0x800, Consumables = 0x1000, Troubleshooting = 0x2000, FluidicDescription = 0x4000, All = 0x7fff,
    }
}

namespace Dionex.Chromeleon.InstrumentViews
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Forms;
    using Dionex.Chromeleon.Common.Symbols.Interfaces;
    using Dionex.Chromeleon.InstrumentMethodEditor;
    using Dionex.Chromeleon.Instruments.Client;
    using Dionex.Chromeleon.Instruments.Server;
    using Dionex.Chromeleon.UserInterface.InstrumentControls;

    public class InstrumentView : UserControl
    {
        private readonly ToolStrip m_Toolbar = new ToolStrip { Name = "Toolbar" };
        private readonly TabControl m_Tabs = new TabControl { Name = "Tabs", Dock = DockStyle.Fill };
        private readonly Dictionary<InstrumentViewTabVisibilityOptions, TabPage> m_Pages = new Dictionary<InstrumentViewTabVisibilityOptions, TabPage>();
        private readonly Label m_Home = new Label { Name = "HomeState", Dock = DockStyle.Fill };
        private readonly ListView m_Symbols = List("Symbols", "Symbol", "Value");
        private readonly ListView m_Smart = List("SmartOperations", "Operation", "Sets");
        private readonly ListView m_Audit = List("Audit", "Time", "Message");
        private readonly ListView m_Diagnostics = List("Diagnostics", "Time", "Message");
        private readonly ListView m_Queue = List("QueueItems", "Sequence", "State");
        private readonly ListView m_Status = List("ReadyChecks", "Level", "Message");
        private readonly ToolStripStatusLabel m_Message = new ToolStripStatusLabel { Name = "Message" };
        private InstrumentViewTabVisibilityOptions m_TabVisibility = InstrumentViewTabVisibilityOptions.All;
        private InstrumentViewToolbarVisibilityOptions m_ToolbarVisibility = InstrumentViewToolbarVisibilityOptions.All;
        private Uri m_InstrumentUri;
        private IInstrument m_Instrument;

        public InstrumentView()
        {
            AddPage(InstrumentViewTabVisibilityOptions.Home, "Home", m_Home);
            AddPage(InstrumentViewTabVisibilityOptions.Device, "Device", m_Symbols);
            AddPage(InstrumentViewTabVisibilityOptions.SmartX, "SmartX", m_Smart);
            AddPage(InstrumentViewTabVisibilityOptions.AuditRealTime, "Audit", m_Audit);
            AddPage(InstrumentViewTabVisibilityOptions.AuditHistorical, "Audit History", List("AuditHistory", "Time", "Message"));
            AddPage(InstrumentViewTabVisibilityOptions.Queue, "Queue", m_Queue);
            AddPage(InstrumentViewTabVisibilityOptions.MsFilter, "MS Filter", List("MsFilters", "Filter"));
            AddPage(InstrumentViewTabVisibilityOptions.ePanelEdit, "ePanel Edit", List("Panels", "Panel"));
            AddPage(InstrumentViewTabVisibilityOptions.Status, "Status", m_Status);
            AddPage(InstrumentViewTabVisibilityOptions.DiagnosticsHistorical, "Diagnostics", m_Diagnostics);
            foreach (InstrumentViewToolbarVisibilityOptions option in Enum.GetValues(typeof(InstrumentViewToolbarVisibilityOptions)))
            {
                if (option == InstrumentViewToolbarVisibilityOptions.None || option == InstrumentViewToolbarVisibilityOptions.All) continue;
                var button = new ToolStripButton(option.ToString()) { Name = option.ToString(), Tag = option, Enabled = false };
                button.Click += (sender, e) => Act((InstrumentViewToolbarVisibilityOptions)((ToolStripItem)sender).Tag);
                m_Toolbar.Items.Add(button);
            }
            var status = new StatusStrip { Name = "StatusStrip" };
            status.Items.Add(m_Message);
            Controls.Add(m_Tabs);
            Controls.Add(m_Toolbar);
            Controls.Add(status);
            ShowTabs();
            ShowToolbar();
        }

        public Uri InstrumentUri
        {
            get { return m_InstrumentUri; }
            set
            {
                if (m_Instrument != null) m_Instrument.PropertyChanged -= OnInstrumentPropertyChanged;
                m_InstrumentUri = value;
                m_Instrument = InstrumentConnection.Find(value);
                m_Message.Text = value == null ? string.Empty : m_Instrument == null ? "No instrument " + value + " is known." : string.Empty;
                if (m_Instrument != null)
                {
                    m_Instrument.PropertyChanged += OnInstrumentPropertyChanged;
                    InstrumentConnection.Connect(this, m_Instrument, instrument => RefreshView());
                }
                RefreshView();
            }
        }

        public InstrumentViewTabVisibilityOptions TabVisibility
        {
            get { return m_TabVisibility; }
            set
            {
                m_TabVisibility = value;
                ShowTabs();
            }
        }

        public InstrumentViewToolbarVisibilityOptions ToolbarVisibility
        {
            get { return m_ToolbarVisibility; }
            set
            {
                m_ToolbarVisibility = value;
                ShowToolbar();
            }
        }

        private void AddPage(InstrumentViewTabVisibilityOptions option, string title, Control content)
        {
            var page = new TabPage(title) { Name = option.ToString() };
            page.Controls.Add(content);
            m_Pages[option] = page;
        }

        private void ShowTabs()
        {
            m_Tabs.TabPages.Clear();
            foreach (var pair in m_Pages.Where(pair => (m_TabVisibility & pair.Key) != 0)) m_Tabs.TabPages.Add(pair.Value);
        }

        private void ShowToolbar()
        {
            foreach (ToolStripItem item in m_Toolbar.Items)
            {
                item.Available = (m_ToolbarVisibility & (InstrumentViewToolbarVisibilityOptions)item.Tag) != 0;
            }
            m_Toolbar.PerformLayout();
        }

        private void OnInstrumentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (IsHandleCreated && !IsDisposed) BeginInvoke((Action)RefreshView);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_Instrument != null) m_Instrument.PropertyChanged -= OnInstrumentPropertyChanged;
            base.Dispose(disposing);
        }

        private void Act(InstrumentViewToolbarVisibilityOptions option)
        {
            try
            {
                ReadyCheckResults results = null;
                switch (option)
                {
                    case InstrumentViewToolbarVisibilityOptions.TakeControl: ((IControllable)m_Instrument).TakeControl(); break;
                    case InstrumentViewToolbarVisibilityOptions.ReleaseControl: ((IControllable)m_Instrument).ReleaseControl(); break;
                    case InstrumentViewToolbarVisibilityOptions.SmartStandby:
                        results = ((IOnlineControl)m_Instrument).ExecuteSmartStartup(new StartSmartXParameters(SmartXOperation.StandBy), true);
                        break;
                    case InstrumentViewToolbarVisibilityOptions.SmartShutdown:
                        results = ((IOnlineControl)m_Instrument).ExecuteSmartStartup(new StartSmartXParameters(SmartXOperation.ShutDown), true);
                        break;
                }
                m_Message.Text = option + (results == null || results.Items.Count == 0 ? ": done." : ": " + string.Join("; ", results.Items.Select(item => item.Message)));
            }
            catch (InstrumentException ex)
            {
                m_Message.Text = ex.Message;
            }
            RefreshView();
        }

        private void RefreshView()
        {
            var instrument = m_Instrument;
            if (IsDisposed) return;
            var connected = instrument != null && instrument.Connection == Progress.Completed;
            foreach (ToolStripItem item in m_Toolbar.Items)
            {
                var option = (InstrumentViewToolbarVisibilityOptions)item.Tag;
                item.Enabled = connected && (option == InstrumentViewToolbarVisibilityOptions.TakeControl || option == InstrumentViewToolbarVisibilityOptions.ReleaseControl
                    || option == InstrumentViewToolbarVisibilityOptions.SmartStandby || option == InstrumentViewToolbarVisibilityOptions.SmartShutdown);
            }
            foreach (var list in new[] { m_Symbols, m_Smart, m_Audit, m_Diagnostics, m_Queue, m_Status }) list.Items.Clear();
            if (instrument == null)
            {
                m_Home.Text = string.Empty;
                return;
            }
            m_Home.Text = string.Format("Instrument {0} on {1}\r\nConnection: {2} {3}\r\nRun state: {4}\r\nControlled by: {5}",
                instrument.Name, instrument.ServerName, instrument.Connection, instrument.Error, instrument.RunState, instrument.Controlled ? instrument.UserWithControl : "nobody");
            if (!connected) return;
            foreach (var property in Properties(instrument.SymbolTable))
            {
                m_Symbols.Items.Add(new ListViewItem(new[] { property.Path, property.OnlineSymbolValue.ToString(property.OnlineSymbolValue.DefaultFormatInfo) }));
            }
            var settings = ((Instrument)instrument).Settings;
            foreach (var operation in settings.SmartOperations)
            {
                m_Smart.Items.Add(new ListViewItem(new[] { operation.Key.ToString(), string.Join(", ", operation.Value.Select(effect => effect.PropertyPath + " = " + (effect.Value ?? effect.FromParameter))) }));
            }
            List<IInstrumentLogItem> log;
            lock (instrument.EventLog) log = instrument.EventLog.ToList();
            foreach (var item in log)
            {
                var row = new ListViewItem(new[] { item.Time.ToString("HH:mm:ss"), item.Message });
                (item.Level >= AuditLevel.Warning ? m_Diagnostics : m_Audit).Items.Add(row);
            }
            foreach (var item in instrument.QueueItems.ToList()) m_Queue.Items.Add(new ListViewItem(new[] { item.SequenceUri.ToString(), item.RunState.ToString() }));
            foreach (var item in InstrumentServerSettings.Check(settings, instrument.ApplicationUri)) m_Status.Items.Add(new ListViewItem(new[] { item.Level.ToString(), item.Message }));
        }

        private static IEnumerable<IProperty> Properties(ISymbol symbol)
        {
            return symbol.Children.SelectMany(child => (child is IProperty ? new[] { (IProperty)child } : new IProperty[0]).Concat(Properties(child)));
        }

        private static ListView List(string name, params string[] columns)
        {
            var list = new ListView { Name = name, View = View.Details, FullRowSelect = true, Dock = DockStyle.Fill };
            foreach (var column in columns) list.Columns.Add(column, column == "Message" || column == "Sets" || column == "Sequence" ? 360 : 160);
            return list;
        }
    }
}
