// Stand-in for the host's instrument method wizard (Dionex.Chromeleon.InstrumentMethodEditor:
// InstrumentMethodWizardControl, WizardState, InstrumentMethodWizardFinishOptions): a plain Windows Forms
// wizard that selects an instrument of the instrument client stand-in, connects to it (or goes on offline
// with the instrument's symbols), takes the initial values of its properties and the run time, checks them
// against the symbols' types and creates a separation method (a data item of the data stand-in) with
// an instrument setup and a run that switches the channels' acquisition on and off.
namespace Dionex.Chromeleon.InstrumentMethodEditor
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;
    using Dionex.Chromeleon.Common.DataTypes;
    using Dionex.Chromeleon.Common.Symbols.Expressions;
    using Dionex.Chromeleon.Common.Symbols.Interfaces;
    using Dionex.Chromeleon.Data;
    using Dionex.Chromeleon.InstrumentMethod.Implementation;
    using Dionex.Chromeleon.InstrumentMethod.Interfaces;
    using IChannel = Dionex.Chromeleon.Common.Symbols.Interfaces.IChannel;
    using Dionex.Chromeleon.Instruments.Client;

    public enum WizardState
    {
        NotStarted, Working, Cancelled, Completed,
    }

    public enum InstrumentMethodWizardFinishOptions
    {
        /// <summary>A finish page only.</summary>
        RelaxedSimple,
        /// <summary>A finish page that shows the method's script.</summary>
        ExtendedFinish,
        /// <summary>The script and the method's name.</summary>
        ExtendedFinishWithName,
        /// <summary>No finish options: the caller takes the method from DataItem (the script is shown).</summary>
        None,
    }

    public class InstrumentMethodWizardOptions
    {
        public InstrumentMethodWizardFinishOptions FinishOptions { get; set; }
    }

    public class InstrumentMethodWizardControl : UserControl
    {
        private enum Page { Instrument, Connection, Settings, Finish }

        private readonly Label m_Title = new Label { Name = "Title", Dock = DockStyle.Top, Height = 32, Font = new Font(FontFamily.GenericSansSerif, 11f, FontStyle.Bold), TextAlign = ContentAlignment.MiddleLeft };
        private readonly Label m_Error = new Label { Name = "Error", Dock = DockStyle.Bottom, Height = 36, ForeColor = Color.DarkRed };
        private readonly Panel m_Pages = new Panel { Name = "Pages", Dock = DockStyle.Fill };
        private readonly ListBox m_InstrumentList = new ListBox { Name = "InstrumentList", Dock = DockStyle.Fill };
        private readonly Label m_Connection = new Label { Name = "Connection", Dock = DockStyle.Top, Height = 60 };
        private readonly Button m_Retry = new Button { Name = "Retry", Text = "Retry", Visible = false, Top = 70, Left = 4 };
        private readonly DataGridView m_Values = new DataGridView { Name = "InitialValues", Dock = DockStyle.Fill, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false };
        private readonly NumericUpDown m_RunTime = new NumericUpDown { Name = "RunTime", Minimum = 0.1m, Maximum = 1000m, DecimalPlaces = 1, Value = 10m, Left = 140, Width = 80 };
        private readonly TextBox m_Name = new TextBox { Name = "MethodName", Left = 140, Top = 4, Width = 240 };
        private readonly TextBox m_Script = new TextBox { Name = "Script", Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, WordWrap = false };
        private readonly Button m_Back = new Button { Name = "Back", Text = "< Back" };
        private readonly Button m_Next = new Button { Name = "Next", Text = "Next >" };
        private readonly Button m_Finish = new Button { Name = "Finish", Text = "Finish" };
        private readonly Button m_Cancel = new Button { Name = "Cancel", Text = "Cancel" };
        private readonly Dictionary<Page, Panel> m_PagePanels = new Dictionary<Page, Panel>();
        private Page m_Page;
        private bool m_Selected;
        private IInstrument m_Instrument;
        private ISymbolTable m_Symbols;
        private IMethod m_Method;

        public InstrumentMethodWizardControl()
        {
            Options = new InstrumentMethodWizardOptions();
            m_Values.Columns.Add("Symbol", "Property");
            m_Values.Columns.Add("Value", "Initial value");
            m_Values.Columns.Add("Range", "Range");
            m_Values.Columns[0].ReadOnly = m_Values.Columns[2].ReadOnly = true;
            m_Values.Columns[0].Width = 200;
            var runTime = new Panel { Dock = DockStyle.Bottom, Height = 30 };
            runTime.Controls.Add(new Label { Text = "Run time (min)", Top = 4, Width = 130 });
            runTime.Controls.Add(m_RunTime);
            var name = new Panel { Dock = DockStyle.Top, Height = 30 };
            name.Controls.Add(new Label { Text = "Method name", Top = 6, Width = 130 });
            name.Controls.Add(m_Name);
            m_Script.Dock = DockStyle.Fill;
            AddPage(Page.Instrument, m_InstrumentList);
            AddPage(Page.Connection, m_Retry, m_Connection);
            AddPage(Page.Settings, m_Values, runTime);
            AddPage(Page.Finish, m_Script, name);
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 36, FlowDirection = FlowDirection.RightToLeft };
            buttons.Controls.AddRange(new Control[] { m_Cancel, m_Finish, m_Next, m_Back });
            Controls.Add(m_Pages);
            Controls.Add(m_Error);
            Controls.Add(m_Title);
            Controls.Add(buttons);
            m_Back.Click += (sender, e) => ShowPage(m_Page == Page.Finish ? Page.Settings : Page.Instrument);
            m_Next.Click += (sender, e) => Next();
            m_Finish.Click += (sender, e) => FinishWizard();
            m_Cancel.Click += (sender, e) => SetState(WizardState.Cancelled);
            m_Retry.Click += (sender, e) => Connect(m_Instrument);
            m_InstrumentList.DoubleClick += (sender, e) => Next();
            ShowPage(Page.Instrument);
        }

        public event EventHandler WizardStateChanged;

        public InstrumentMethodWizardOptions Options { get; private set; }

        /// <summary>Whether a failed connection offers to retry.</summary>
        public bool AllowRetryConnection { get; set; }

        public WizardState WizardState { get; private set; }

        /// <summary>The method the wizard created, once it has completed.</summary>
        public IInstrumentMethod DataItem { get; private set; }

        /// <summary>Starts with the instrument selector page.</summary>
        public void StartSelectInstrument()
        {
            Start(true);
            m_InstrumentList.Items.Clear();
            m_InstrumentList.Items.AddRange(InstrumentConnection.Instruments.Select(instrument => (object)instrument.UniqueName).ToArray());
            ShowPage(Page.Instrument);
        }

        /// <summary>Starts by connecting to the instrument at <paramref name="instrumentUri"/>.</summary>
        public void StartWithInstrument(IWin32Window parent, Uri instrumentUri)
        {
            Start(false);
            var instrument = InstrumentConnection.Find(instrumentUri);
            if (instrument == null)
            {
                ShowPage(Page.Connection);
                m_Connection.Text = "No instrument " + instrumentUri + " is known.";
                return;
            }
            Connect(instrument);
        }

        private void Start(bool selected)
        {
            m_Selected = selected;
            m_Instrument = null;
            m_Symbols = null;
            m_Method = null;
            DataItem = null;
            SetState(WizardState.Working);
        }

        private void AddPage(Page page, params Control[] controls)
        {
            var panel = new Panel { Name = page + "Page", Dock = DockStyle.Fill, Visible = false };
            panel.Controls.AddRange(controls);
            m_Pages.Controls.Add(panel);
            m_PagePanels[page] = panel;
        }

        private void ShowPage(Page page)
        {
            m_Page = page;
            foreach (var pair in m_PagePanels) pair.Value.Visible = pair.Key == page;
            m_Title.Text = page == Page.Instrument ? "Select the instrument" : page == Page.Connection ? "Connection"
                : page == Page.Settings ? "Initial values of " + (m_Instrument == null ? string.Empty : m_Instrument.UniqueName) : "Finish";
            m_Error.Text = string.Empty;
            var working = WizardState == WizardState.Working;
            m_Back.Enabled = working && (page == Page.Finish || (page != Page.Instrument && m_Selected));
            m_Next.Enabled = working && page != Page.Finish && (page != Page.Connection || m_Symbols != null);
            m_Finish.Enabled = working && page == Page.Finish;
            m_Cancel.Enabled = working;
            m_Name.Parent.Visible = Options.FinishOptions == InstrumentMethodWizardFinishOptions.ExtendedFinishWithName;
            m_Script.Visible = Options.FinishOptions != InstrumentMethodWizardFinishOptions.RelaxedSimple;
        }

        private void Next()
        {
            switch (m_Page)
            {
                case Page.Instrument:
                    if (m_InstrumentList.SelectedItem == null)
                    {
                        m_Error.Text = "Select an instrument.";
                        return;
                    }
                    Connect(InstrumentConnection.Find(new Uri("ci://" + m_InstrumentList.SelectedItem)));
                    break;
                case Page.Connection:
                    ShowSettings();
                    break;
                case Page.Settings:
                    try
                    {
                        m_Method = CreateMethod();
                    }
                    catch (PageValidationException ex)
                    {
                        m_Error.Text = ex.Message;
                        return;
                    }
                    ShowPage(Page.Finish);
                    m_Script.Text = MethodFactory.WriteMethod(m_Method).Replace("\n", Environment.NewLine);
                    if (m_Name.Text.Length == 0) m_Name.Text = m_Instrument.Name + " method";
                    break;
            }
        }

        private void Connect(IInstrument instrument)
        {
            m_Instrument = instrument;
            m_Symbols = null;
            ShowPage(Page.Connection);
            m_Retry.Visible = false;
            m_Connection.Text = "Connecting to " + instrument.UniqueName + " ...";
            InstrumentConnection.Connect(this, instrument, OnConnected);
        }

        private void OnConnected(IInstrument instrument)
        {
            if (instrument != m_Instrument || m_Page != Page.Connection || WizardState != WizardState.Working) return;
            if (instrument.Connection == Progress.Completed)
            {
                m_Symbols = instrument.SymbolTable;
                ShowSettings();
                return;
            }
            // Offline, the method is written against the symbols the instrument is configured with.
            var configured = instrument as Instrument;
            m_Symbols = configured == null ? null : configured.Settings.Symbols;
            m_Connection.Text = "The connection failed: " + instrument.Error + (m_Symbols == null ? string.Empty : Environment.NewLine + "Next goes on without a connection.");
            m_Retry.Visible = AllowRetryConnection;
            ShowPage(Page.Connection);
        }

        /// <summary>The instrument's settable properties of the normal level with their current values.</summary>
        private void ShowSettings()
        {
            m_Values.Rows.Clear();
            foreach (var property in Properties(m_Symbols))
            {
                var numeric = property.OnlineSymbolValue as INumericValue;
                var text = property.OnlineSymbolValue as IStringValue;
                var value = numeric != null ? (numeric.Value.HasValue ? numeric.Value.Value.ToString(CultureInfo.InvariantCulture) : string.Empty)
                    : text != null && text.Value != null ? "\"" + text.Value + "\"" : string.Empty;
                var type = property.ValueType as ITypeNumeric;
                var range = type == null || type.Range == null ? string.Empty
                    : string.Format(CultureInfo.InvariantCulture, "{0} .. {1} {2}", type.Range.Minimum, type.Range.Maximum, type.DefaultUnit);
                m_Values.Rows.Add(property.Path, value, range);
            }
            ShowPage(Page.Settings);
        }

        private static IEnumerable<Property> Properties(ISymbol symbol)
        {
            foreach (var child in symbol.Children)
            {
                var property = child as Property;
                if (property != null && !property.ReadOnly && property.AuditLevel == AuditLevel.Normal) yield return property;
                foreach (var descendant in Properties(child)) yield return descendant;
            }
        }

        /// <summary>The method of the page's values; a value that its property's type refuses is the page's error.</summary>
        private IMethod CreateMethod()
        {
            var method = MethodFactory.CreateMethod(m_Symbols, MethodType.SeparationMethod);
            var setup = method.GetStage("InstrumentSetup", true, SyntaxNodeEditContext.None).Children[0];
            foreach (DataGridViewRow row in m_Values.Rows)
            {
                var value = Convert.ToString(row.Cells[1].Value, CultureInfo.InvariantCulture).Trim();
                if (value.Length == 0) continue;
                var step = (IPropertyStepNode)method.CreateSymbolStep((string)row.Cells[0].Value);
                try
                {
                    step.ValueExpression.Parse(value, ExpressionParseOptions.None);
                }
                catch (ExpressionException ex)
                {
                    throw new PageValidationException(step.Symbol.Path + ": " + ex.Message);
                }
                setup.Children.Add(step);
            }
            var run = method.GetStage("Run", true, SyntaxNodeEditContext.None);
            var end = run.GetOrCreateTimeStepNode(MethodTime.FromMinutes((double)m_RunTime.Value), true, SyntaxNodeEditContext.None);
            foreach (var channel in Channels(m_Symbols))
            {
                if (channel.AcquisitionOnCommand != null) run.Children[0].Children.Add(method.CreateSymbolStep(channel.AcquisitionOnCommand));
                if (channel.AcquisitionOffCommand != null) end.Children.Add(method.CreateSymbolStep(channel.AcquisitionOffCommand));
            }
            return method;
        }

        private static IEnumerable<IChannel> Channels(ISymbol symbol)
        {
            return symbol.Children.SelectMany(child => (child is IChannel ? new[] { (IChannel)child } : new IChannel[0]).Concat(Channels(child)));
        }

        private void FinishWizard()
        {
            var name = m_Name.Text.Trim();
            if (Options.FinishOptions != InstrumentMethodWizardFinishOptions.ExtendedFinishWithName || name.Length == 0)
            {
                name = m_Instrument.Name + " method";
            }
            DataItem = new Dionex.Chromeleon.Data.InstrumentMethod(name, "Created by the wizard", m_Instrument.ApplicationUri, m_Method);
            SetState(WizardState.Completed);
        }

        private void SetState(WizardState state)
        {
            WizardState = state;
            ShowPage(m_Page);
            var handler = WizardStateChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }
    }
}
