// Stand-in for the host's instrument controls (Dionex.Chromeleon.UserInterface.InstrumentControls): a plain
// form listing the instruments of the instrument client stand-in for the user to select, and a plain
// control that shows an instrument's symbols with their online values and runs the command the user
// chose, as an online-control method, on the instrument.
namespace Dionex.Chromeleon.UserInterface.InstrumentControls
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Forms;
    using Dionex.Chromeleon.Common.Symbols.Interfaces;
    using Dionex.Chromeleon.Instruments.Client;
    using Dionex.Chromeleon.InstrumentMethod.Implementation;
    using Dionex.Chromeleon.InstrumentMethod.Interfaces;
    using Dionex.Common.Utilities;

    public class InstrumentSelectorForm : Form
    {
        private readonly ListView m_Instruments = new ListView { Name = "Instruments", Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false };

        public InstrumentSelectorForm()
        {
            Text = "Select Instrument";
            ClientSize = new System.Drawing.Size(420, 260);
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            m_Instruments.Columns.Add("Instrument", 140);
            m_Instruments.Columns.Add("Server", 120);
            m_Instruments.Columns.Add("Run state", 120);
            var bottom = new Panel { Dock = DockStyle.Bottom, Height = 40 };
            var ok = new Button { Name = "OK", Text = "OK", Left = 250, Top = 8, DialogResult = DialogResult.OK };
            var cancel = new Button { Name = "Cancel", Text = "Cancel", Left = 335, Top = 8, DialogResult = DialogResult.Cancel };
            bottom.Controls.AddRange(new Control[] { ok, cancel });
            Controls.AddRange(new Control[] { m_Instruments, bottom });
            AcceptButton = ok;
            CancelButton = cancel;
            m_Instruments.ItemActivate += (s, e) => ok.PerformClick();
        }

        public bool MultiSelect { get { return m_Instruments.MultiSelect; } set { m_Instruments.MultiSelect = value; } }

        /// <summary>The first selected instrument; null when none is selected.</summary>
        public IInstrument SelectedInstrument { get { return SelectedInstruments.FirstOrDefault(); } }

        public IEnumerable<IInstrument> SelectedInstruments
        {
            get { return m_Instruments.SelectedItems.Cast<ListViewItem>().Select(item => (IInstrument)item.Tag).ToList(); }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            m_Instruments.Items.Clear();
            foreach (var instrument in InstrumentClient.Servers.SafeToList(true).SelectMany(server => server.Instruments.SafeToList(true)))
            {
                m_Instruments.Items.Add(new ListViewItem(new[] { instrument.Name, instrument.ServerName, instrument.RunState.ToString() }) { Tag = instrument });
            }
        }
    }

    public class InstrumentController : UserControl, IConnectionDemandsProvider
    {
        private readonly TreeView m_Symbols = new TreeView { Name = "Symbols", Dock = DockStyle.Fill, HideSelection = false };
        private readonly TextBox m_Parameters = new TextBox { Name = "Parameters", Left = 80, Top = 8, Width = 190, Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right };
        private readonly Button m_Execute = new Button { Name = "Execute", Text = "Execute", Left = 8, Top = 34 };
        private readonly CheckBox m_IgnoreWarnings = new CheckBox { Name = "IgnoreWarnings", Text = "Ignore warnings", Left = 95, Top = 36, Width = 160 };
        private readonly Label m_Result = new Label { Name = "Result", Left = 8, Top = 64, Width = 270, Height = 36, Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right };
        private IInstrument m_Instrument;
        private Uri m_InstrumentUri;

        public InstrumentController()
        {
            Size = new System.Drawing.Size(284, 260);
            var bottom = new Panel { Dock = DockStyle.Bottom, Height = 104, Width = 284 };
            bottom.Controls.AddRange(new Control[] { new Label { Text = "Parameters", Left = 8, Top = 11, Width = 70 }, m_Parameters, m_Execute, m_IgnoreWarnings, m_Result });
            Controls.AddRange(new Control[] { m_Symbols, bottom });
            m_Execute.Click += (s, e) => Execute();
        }

        public ConnectionDemands ConnectionDemands { get { return ConnectionDemands.OnlineControl; } }

        /// <summary>The instrument shown; setting it connects to the instrument.</summary>
        public Uri InstrumentUri
        {
            get { return m_InstrumentUri; }
            set
            {
                if (m_Instrument != null) m_Instrument.PropertyChanged -= OnInstrumentChanged;
                m_InstrumentUri = value;
                m_Instrument = value == null ? null : InstrumentClient.Servers.SafeToList(true).SelectMany(server => server.Instruments.SafeToList(true))
                    .FirstOrDefault(instrument => UriHelper.IsUriMatch(instrument.ApplicationUri, value));
                if (m_Instrument == null) return;
                m_Instrument.PropertyChanged += OnInstrumentChanged;
                if (m_Instrument.Connection == Progress.Completed) FillSymbols();
                else ((IConnectable)m_Instrument).ConnectAsync(this);
            }
        }

        private void OnInstrumentChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName != InstrumentPropertyNames.Connection && e.PropertyName != InstrumentPropertyNames.SymbolTable) return;
            if (!IsHandleCreated) return;
            BeginInvoke((Action)FillSymbols);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            FillSymbols();
        }

        private void FillSymbols()
        {
            var selected = m_Symbols.SelectedNode == null ? null : ((ISymbol)m_Symbols.SelectedNode.Tag).Path;
            m_Symbols.BeginUpdate();
            m_Symbols.Nodes.Clear();
            var table = m_Instrument == null ? null : m_Instrument.SymbolTable;
            if (table == null)
            {
                m_Result.Text = m_Instrument == null ? "No instrument." : m_Instrument.Connection + " " + m_Instrument.Error;
            }
            else
            {
                AddSymbols(m_Symbols.Nodes, table);
                m_Symbols.ExpandAll();
                m_Symbols.SelectedNode = Find(m_Symbols.Nodes, selected);
            }
            m_Symbols.EndUpdate();
        }

        private static void AddSymbols(TreeNodeCollection nodes, ISymbol parent)
        {
            foreach (var symbol in parent.Children.Where(s => s.AuditLevel >= AuditLevel.Normal && !(s is IParameter)))
            {
                var property = symbol as IProperty;
                var text = property != null && property.OnlineSymbolValue != null
                    ? symbol.Name + " = " + property.OnlineSymbolValue.ToString(property.OnlineSymbolValue.DefaultFormatInfo)
                    : symbol is ICommand ? symbol.Name + "(" + string.Join(", ", symbol.Children.OfType<IParameter>().Select(p => p.Name)) + ")" : symbol.Name;
                var node = nodes.Add(text);
                node.Tag = symbol;
                AddSymbols(node.Nodes, symbol);
            }
        }

        private static TreeNode Find(TreeNodeCollection nodes, string path)
        {
            foreach (TreeNode node in nodes)
            {
                if (((ISymbol)node.Tag).Path == path) return node;
                var found = Find(node.Nodes, path);
                if (found != null) return found;
            }
            return null;
        }

        /// <summary>Runs the selected command with the parameters given as "Name = value" pairs.</summary>
        private void Execute()
        {
            var command = m_Symbols.SelectedNode == null ? null : m_Symbols.SelectedNode.Tag as ICommand;
            if (command == null || m_Instrument.SymbolTable == null)
            {
                m_Result.Text = "Select a command.";
                return;
            }
            try
            {
                var method = MethodFactory.CreateMethod(m_Instrument.SymbolTable, MethodType.OnlineControl);
                var stage = method.GetStage(OnlineControlStage.Execute.ToString(), true, SyntaxNodeEditContext.None);
                var step = (ICommandStepNode)method.CreateSymbolStep(command.Path);
                if (m_Parameters.Text.Trim().Length > 0) step.Parse(m_Parameters.Text, true);
                stage.Children[0].Children.Add(step);
                var results = ((IOnlineControl)m_Instrument).ExecuteMethod(method, m_IgnoreWarnings.Checked);
                m_Result.Text = results.Items.Count == 0 ? command.Path + " done."
                    : string.Join(Environment.NewLine, results.Items.Select(item => string.Format(CultureInfo.CurrentCulture, "{0}: {1}", item.Level, item.Message)));
            }
            catch (Exception ex) when (ex is Dionex.Chromeleon.Common.Symbols.Expressions.ExpressionException || ex is InstrumentException)
            {
                m_Result.Text = ex.Message;
            }
            FillSymbols();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_Instrument != null) m_Instrument.PropertyChanged -= OnInstrumentChanged;
            base.Dispose(disposing);
        }
    }
}
