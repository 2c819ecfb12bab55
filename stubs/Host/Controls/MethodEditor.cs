// Stand-in for the host's instrument method editor (Dionex.Chromeleon.InstrumentMethodEditor.Editor, the
// connection result of Dionex.Chromeleon.InstrumentMethodEditor) and its page validation error
// (Dionex.Chromeleon.InstrumentMethod.Interfaces.PageValidationException): a plain Windows Forms editor of a
// data item's instrument method. Its views show the method, its script in the text form of the
// instrument-method stand-in (edited there), the instrument's symbols with their values, the instrument's
// ready check and the stored script; an update checks the edited script against the symbols and writes it
// into the method, or gives the validation error.
namespace Dionex.Chromeleon.InstrumentMethodEditor
{
    using System;

    public enum ConnectionFinishReason
    {
        Cancelled, Failed, Success,
    }

    public class ConnectionFinishedEventArgs : EventArgs
    {
        public ConnectionFinishedEventArgs(ConnectionFinishReason reason, string errorMessage)
        {
            Reason = reason;
            ErrorMessage = errorMessage;
        }

        public ConnectionFinishReason Reason { get; private set; }
        public string ErrorMessage { get; private set; }
    }
}

namespace Dionex.Chromeleon.InstrumentMethod.Interfaces
{
    using System;
    using System.Windows.Forms;

    /// <summary>What is wrong with the method on an editor's or wizard's page.</summary>
    public class PageValidationException : Exception
    {
        public PageValidationException(string message) : base(message) { }

        public void ShowErrorMessage(IWin32Window owner)
        {
            MessageBox.Show(owner, Message, "Instrument Method", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }
    }
}

namespace Dionex.Common.Controls
{
    /// <summary>The designer's editor of a flags property; the controls name it in their attributes only.</summary>
    public class FlaggedEnumTypeEditor : System.Drawing.Design.UITypeEditor
    {
    }
}

namespace Dionex.Chromeleon.InstrumentMethodEditor.Editor
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using Dionex.Chromeleon.Common.Symbols.Expressions;
    using Dionex.Chromeleon.Common.Symbols.Interfaces;
    using Dionex.Chromeleon.Data;
    using Dionex.Chromeleon.InstrumentMethod.Implementation;
    using Dionex.Chromeleon.InstrumentMethod.Interfaces;
    using Dionex.Chromeleon.Instruments.Client;

    public enum EditorViewGroupId
    {
        OverviewViews, ScriptEditorViews, DeviceViews, SmartXViews, MethodTransferViews,
    }

    [Flags]
    public enum EditorToolStripContent
    {
        None = 0x0, InstrumentSelector = 0x1, ReadyCheck = 0x2, ScriptEditorCommands = 0x4, ViewCommands = 0x8,
    }

    public class InteractiveInstrumentConnectionOptions : ICloneable
    {
        public Uri InstrumentToConnect { get; set; }
        public bool AllowUserInstrumentSelection { get; set; }
        public bool AllowWorkOffline { get; set; }
        public bool AllowRetry { get; set; }

        public void SetInstrumentToConnect(string serverName, string instrumentName)
        {
            InstrumentToConnect = new Uri("ci://" + serverName + "/" + Uri.EscapeDataString(instrumentName));
        }

        public object Clone()
        {
            return MemberwiseClone();
        }
    }

    public class InstrumentMethodEditorControl : UserControl
    {
        private static readonly string[] s_ViewTitles = { "Overview", "Script", "Devices", "Ready Check", "Stored Script" };

        private readonly ToolStrip m_ToolStrip = new ToolStrip { Name = "ToolStrip" };
        private readonly ToolStripComboBox m_Instruments = new ToolStripComboBox { Name = "Instruments", DropDownStyle = ComboBoxStyle.DropDownList };
        private readonly TabControl m_Views = new TabControl { Name = "Views", Dock = DockStyle.Fill };
        private readonly TextBox m_Overview = NewTextBox("Overview", true);
        private readonly TextBox m_Script = NewTextBox("Script", false);
        private readonly TextBox m_Stored = NewTextBox("StoredScript", true);
        private readonly ListView m_Symbols = List("Symbols", "Symbol", "Kind", "Value");
        private readonly ListView m_Checks = List("Checks", "Level", "Message");
        private readonly ToolStripStatusLabel m_Status = new ToolStripStatusLabel { Name = "Status", Spring = true, TextAlign = ContentAlignment.MiddleLeft };
        private readonly ToolStripButton m_Retry = new ToolStripButton("Retry") { Name = "Retry", Visible = false };
        private readonly ToolStripButton m_Offline = new ToolStripButton("Work Offline") { Name = "WorkOffline", Visible = false };
        private readonly List<ToolStripItem> m_ViewButtons = new List<ToolStripItem>();
        private Func<EditorViewGroupId, bool> m_ViewGroupFilter = group => true;
        private EditorToolStripContent m_ToolStripContent = EditorToolStripContent.InstrumentSelector | EditorToolStripContent.ReadyCheck
            | EditorToolStripContent.ScriptEditorCommands | EditorToolStripContent.ViewCommands;
        private InteractiveInstrumentConnectionOptions m_Options;
        private IInstrument m_Instrument, m_Connecting;
        private bool m_IsModified, m_Loading;

        public InstrumentMethodEditorControl()
        {
            m_Script.Font = new Font(FontFamily.GenericMonospace, 9f);
            m_Script.TextChanged += (sender, e) => { if (!m_Loading) IsModified = true; };
            var check = new ToolStripButton("Check Script") { Name = "CheckScript", Tag = EditorToolStripContent.ScriptEditorCommands };
            check.Click += (sender, e) => { IMethod edited; m_Status.Text = Validate(out edited) ?? "The script is valid."; };
            var readyCheck = new ToolStripButton("Ready Check") { Name = "ReadyCheck", Tag = EditorToolStripContent.ReadyCheck };
            readyCheck.Click += (sender, e) => RunReadyCheck();
            m_Instruments.Tag = EditorToolStripContent.InstrumentSelector;
            m_Instruments.SelectedIndexChanged += (sender, e) =>
            {
                if (!m_Loading && m_Instruments.SelectedItem != null) StartConnect(InstrumentConnection.Find(new Uri("ci://" + m_Instruments.SelectedItem)), null);
            };
            m_ToolStrip.Items.AddRange(new ToolStripItem[]
            {
                new ToolStripLabel("Instrument") { Tag = EditorToolStripContent.InstrumentSelector }, m_Instruments, readyCheck, check, new ToolStripSeparator(),
            });
            m_Retry.Click += (sender, e) => StartConnect(m_Connecting ?? InstrumentConnection.Find(InstrumentToConnect), InstrumentToConnect);
            m_Offline.Click += (sender, e) => Finish(ConnectionFinishReason.Cancelled, string.Empty);
            var status = new StatusStrip { Name = "StatusStrip" };
            status.Items.AddRange(new ToolStripItem[] { m_Status, m_Retry, m_Offline });
            Controls.Add(m_Views);
            Controls.Add(m_ToolStrip);
            Controls.Add(status);
            BuildViews();
        }

        public event EventHandler IsModifiedChanged;
        public event EventHandler<ConnectionFinishedEventArgs> ConnectionFinished;

        public IInstrumentMethod DataItem { get; private set; }

        public EditorToolStripContent ToolStripContent
        {
            get { return m_ToolStripContent; }
            set
            {
                m_ToolStripContent = value;
                ShowToolStripContent();
            }
        }

        public bool IsModified
        {
            get { return m_IsModified; }
            set
            {
                if (value == m_IsModified) return;
                m_IsModified = value;
                var handler = IsModifiedChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }

        /// <summary>The views of a group are shown while the filter answers true for it.</summary>
        public void SetViewGroupFilter(Func<EditorViewGroupId, bool> filter)
        {
            m_ViewGroupFilter = filter;
            BuildViews();
        }

        /// <summary>Shows the method; with options, connects to the instrument they name (else the method's).</summary>
        public void SetDataItem(IInstrumentMethod dataItem, InteractiveInstrumentConnectionOptions connectionOptions)
        {
            DataItem = dataItem;
            m_Options = connectionOptions == null ? null : (InteractiveInstrumentConnectionOptions)connectionOptions.Clone();
            m_Instrument = m_Connecting = null;
            m_Loading = true;
            m_Instruments.Items.Clear();
            m_Instruments.Items.AddRange(InstrumentConnection.Instruments.Select(instrument => (object)instrument.UniqueName).ToArray());
            m_Instruments.Enabled = m_Options == null || m_Options.AllowUserInstrumentSelection;
            m_Loading = false;
            BuildViews();
            LoadViews();
            IsModified = false;
            m_Status.Text = dataItem == null ? string.Empty : "Method " + dataItem.Name + " for " + dataItem.InstrumentUri;
            if (dataItem != null && m_Options != null)
            {
                StartConnect(InstrumentConnection.Find(InstrumentToConnect), InstrumentToConnect);
            }
        }

        /// <summary>Writes the edited script into the method; null when it is valid, else what is wrong.</summary>
        public PageValidationException UpdateInstrumentMethod()
        {
            if (DataItem == null) return null;
            IMethod edited;
            var error = Validate(out edited);
            if (error != null)
            {
                m_Status.Text = error;
                return new PageValidationException(error);
            }
            MethodCopy.Into(DataItem.Method, edited);
            LoadViews();
            IsModified = false;
            m_Status.Text = "Method " + DataItem.Name + " updated.";
            return null;
        }

        private Uri InstrumentToConnect
        {
            get { return m_Options == null || m_Options.InstrumentToConnect == null ? (DataItem == null ? null : DataItem.InstrumentUri) : m_Options.InstrumentToConnect; }
        }

        private string Validate(out IMethod edited)
        {
            edited = null;
            if (DataItem == null) return "No method is shown.";
            var method = DataItem.Method;
            try
            {
                edited = MethodFactory.ReadMethod(m_Script.Text, method.SymbolTable);
            }
            catch (FormatException ex)
            {
                return ex.Message;
            }
            if (edited.Type != method.Type) return "The script is a " + edited.Type + ", the method a " + method.Type + ".";
            var errors = new List<SyntaxNodeError>();
            foreach (var node in Nodes(edited))
            {
                node.GetErrors(errors);
                if (errors.Count > 0) return node.DisplayName + ": " + errors[0].Message;
            }
            return null;
        }

        private static IEnumerable<ISyntaxNode> Nodes(ISyntaxNode node)
        {
            return new[] { node }.Concat(node.Children.SelectMany(Nodes));
        }

        private void BuildViews()
        {
            var views = new Control[] { m_Overview, m_Script, m_Symbols, m_Checks, m_Stored };
            m_Views.TabPages.Clear();
            foreach (var button in m_ViewButtons) m_ToolStrip.Items.Remove(button);
            m_ViewButtons.Clear();
            foreach (EditorViewGroupId group in Enum.GetValues(typeof(EditorViewGroupId)))
            {
                if (!m_ViewGroupFilter(group)) continue;
                var page = new TabPage(s_ViewTitles[(int)group]) { Name = group.ToString() };
                page.Controls.Add(views[(int)group]);
                m_Views.TabPages.Add(page);
                var button = new ToolStripButton(page.Text) { Name = "Show" + group, Tag = EditorToolStripContent.ViewCommands };
                button.Click += (sender, e) => m_Views.SelectedTab = page;
                m_ViewButtons.Add(button);
                m_ToolStrip.Items.Add(button);
            }
            ShowToolStripContent();
        }

        private void ShowToolStripContent()
        {
            foreach (ToolStripItem item in m_ToolStrip.Items)
            {
                if (item.Tag is EditorToolStripContent) item.Visible = (m_ToolStripContent & (EditorToolStripContent)item.Tag) != 0;
            }
        }

        private void LoadViews()
        {
            m_Loading = true;
            var script = DataItem == null ? string.Empty : MethodFactory.WriteMethod(DataItem.Method).Replace("\n", Environment.NewLine);
            m_Script.Text = m_Stored.Text = script;
            m_Overview.Text = DataItem == null ? string.Empty : Overview(DataItem);
            if (DataItem != null && DataItem.InstrumentUri != null) m_Instruments.SelectedItem = DataItem.Server + "/" + DataItem.Instrument;
            m_Loading = false;
            LoadSymbols();
        }

        private static string Overview(IInstrumentMethod item)
        {
            var lines = new List<string>
            {
                "Method: " + item.Name, "Title: " + item.Title, "Instrument: " + item.InstrumentUri, "Type: " + item.Method.Type,
            };
            foreach (IStageNode stage in item.Method.Children)
            {
                lines.Add(string.Format("Stage {0}: {1} time step(s), {2} step(s){3}", stage.Definition.Name, stage.Children.Count,
                    stage.Children.Sum(step => Nodes(step).Count() - 1), stage.Definition.IsTimeTableSection ? ", duration " + stage.Duration : string.Empty));
            }
            lines.AddRange(item.Method.MethodData.Select(block => "Data block " + block.ID));
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>The connected instrument's symbols with their online values, else those of the method.</summary>
        private void LoadSymbols()
        {
            m_Symbols.Items.Clear();
            var table = m_Instrument != null && m_Instrument.SymbolTable != null ? m_Instrument.SymbolTable : DataItem == null ? null : DataItem.Method.SymbolTable;
            if (table == null) return;
            foreach (var symbol in Symbols(table))
            {
                var property = symbol as IProperty;
                var value = property == null || property.OnlineSymbolValue == null ? string.Empty : property.OnlineSymbolValue.ToString(property.OnlineSymbolValue.DefaultFormatInfo);
                var kind = symbol is ICommand ? "Command" : property != null ? "Property" : "Device";
                m_Symbols.Items.Add(new ListViewItem(new[] { symbol.Path, kind, value }));
            }
        }

        private static IEnumerable<ISymbol> Symbols(ISymbol symbol)
        {
            return symbol.Children.Where(child => !(child is IParameter)).SelectMany(child => new[] { child }.Concat(Symbols(child)));
        }

        private void RunReadyCheck()
        {
            m_Checks.Items.Clear();
            if (m_Instrument == null || DataItem == null)
            {
                m_Status.Text = "No instrument is connected.";
                return;
            }
            var results = ((IOnlineControl)m_Instrument).CheckMethod(DataItem.Method, MethodCheckOption.ReadyCheck);
            foreach (var item in results.Items) m_Checks.Items.Add(new ListViewItem(new[] { item.Level.ToString(), item.Message }));
            m_Status.Text = string.Format("Ready check: {0} message(s){1}", results.Items.Count, results.HasErrors ? ", errors" : string.Empty);
        }

        private void StartConnect(IInstrument instrument, Uri instrumentUri)
        {
            m_Retry.Visible = false;
            if (instrument == null)
            {
                Finish(ConnectionFinishReason.Failed, "No instrument " + instrumentUri + " is known.");
                return;
            }
            m_Connecting = instrument;
            m_Status.Text = "Connecting to " + instrument.UniqueName + " ...";
            m_Offline.Visible = m_Options != null && m_Options.AllowWorkOffline;
            InstrumentConnection.Connect(this, instrument, OnConnected);
        }

        private void OnConnected(IInstrument instrument)
        {
            if (instrument != m_Connecting) return;
            if (instrument.Connection != Progress.Completed)
            {
                Finish(ConnectionFinishReason.Failed, instrument.Error);
                return;
            }
            m_Instrument = instrument;
            LoadSymbols();
            Finish(ConnectionFinishReason.Success, string.Empty);
        }

        private void Finish(ConnectionFinishReason reason, string errorMessage)
        {
            m_Offline.Visible = false;
            m_Retry.Visible = reason == ConnectionFinishReason.Failed && m_Options != null && m_Options.AllowRetry;
            m_Status.Text = reason == ConnectionFinishReason.Success ? "Connected to " + m_Instrument.UniqueName + "."
                : reason == ConnectionFinishReason.Failed ? "Connection failed: " + errorMessage : "Working offline.";
            if (reason != ConnectionFinishReason.Failed) m_Connecting = null;
            var handler = ConnectionFinished;
            if (handler != null) handler(this, new ConnectionFinishedEventArgs(reason, errorMessage));
        }

        private static TextBox NewTextBox(string name, bool readOnly)
        {
            return new TextBox { Name = name, Multiline = true, ReadOnly = readOnly, ScrollBars = ScrollBars.Both, WordWrap = false, Dock = DockStyle.Fill, AcceptsTab = true };
        }

        private static ListView List(string name, params string[] columns)
        {
            var list = new ListView { Name = name, View = View.Details, FullRowSelect = true, Dock = DockStyle.Fill };
            foreach (var column in columns) list.Columns.Add(column, column == "Message" || column == "Symbol" ? 240 : 110);
            return list;
        }
    }

    /// <summary>Rebuilds a checked method's stages, steps and data blocks in the method that the item holds.</summary>
    internal static class MethodCopy
    {
        public static void Into(IMethod target, IMethod source)
        {
            while (target.Children.Count > 0) target.Children.RemoveAt(0);
            foreach (IStageNode stage in source.Children)
            {
                var copy = target.GetStage(stage.Definition.Name, true, SyntaxNodeEditContext.None);
                while (copy.Children.Count > 0) copy.Children.RemoveAt(0);
                foreach (ITimeStepNode timeStep in stage.Children)
                {
                    Steps(target, timeStep, copy.GetOrCreateTimeStepNode(timeStep.Time, true, SyntaxNodeEditContext.None));
                }
            }
            foreach (var block in target.MethodData.ToList()) target.MethodData.RemoveData(block);
            foreach (var block in source.MethodData) target.MethodData.SetData(block);
        }

        private static void Steps(IMethod target, ISyntaxNode from, ISyntaxNode to)
        {
            foreach (var node in from.Children)
            {
                var copy = Copy(target, node);
                copy.Comment = node.Comment;
                to.Children.Add(copy);
                Steps(target, node, copy);
            }
        }

        private static ISyntaxNode Copy(IMethod target, ISyntaxNode node)
        {
            switch (node.NodeType)
            {
                case NodeType.PropertyStep:
                    var property = (IPropertyStepNode)target.CreateSymbolStep(((IPropertyStepNode)node).Symbol.Path);
                    property.ValueExpression.Parse(((IPropertyStepNode)node).ValueExpression.Format(ExpressionFormatOptions.None), ExpressionParseOptions.None);
                    return property;
                case NodeType.CommandStep:
                    var command = (ICommandStepNode)target.CreateSymbolStep(((ICommandStepNode)node).Symbol.Path);
                    command.Parse(((ICommandStepNode)node).ParameterListExpression.Format(ExpressionFormatOptions.None), false);
                    return command;
                case NodeType.Comment:
                    return target.CreateComment();
                case NodeType.IfBlock:
                    var block = target.CreateIfBlock();
                    block.Children.RemoveAt(0);
                    return block;
                default:
                    var conditional = target.CreateConditional(node.NodeType);
                    if (node is IConditionNode)
                    {
                        ((IConditionNode)conditional).ConditionExpression.Parse(((IConditionNode)node).ConditionExpression.Format(ExpressionFormatOptions.None), ExpressionParseOptions.None);
                    }
                    return conditional;
            }
        }
    }
}
