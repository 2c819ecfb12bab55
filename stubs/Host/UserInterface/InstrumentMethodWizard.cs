// Stand-in for the host's instrument method wizard (Dionex.Chromeleon.InstrumentMethodEditor): a plain form
// that shows the settable properties of an instrument of the instrument client stand-in with their online
// values, lets the user give the method's name, title and starting values, and on Finish makes the data
// layer's instrument method whose instrument setup sets those values.
namespace Dionex.Chromeleon.InstrumentMethodEditor
{
    using System;
    using System.Linq;
    using System.Windows.Forms;
    using Dionex.Chromeleon.Common.Symbols.Expressions;
    using Dionex.Chromeleon.Common.Symbols.Interfaces;
    using Dionex.Chromeleon.Data;
    using Dionex.Chromeleon.Instruments.Client;
    using Dionex.Chromeleon.InstrumentMethod.Implementation;
    using Dionex.Chromeleon.InstrumentMethod.Interfaces;

    /// <summary>What the wizard does itself when the user finishes; None leaves the method to the caller.</summary>
    [Flags]
    public enum InstrumentMethodWizardFinishOptions { None = 0 }

    public class InstrumentMethodWizardOptions
    {
        public InstrumentMethodWizardFinishOptions FinishOptions { get; set; }
    }

    public class InstrumentMethodWizardControl : UserControl, IConnectionDemandsProvider
    {
        private readonly TextBox m_Name = new TextBox { Name = "MethodName", Left = 80, Top = 8, Width = 200, Text = "New method" };
        private readonly TextBox m_Title = new TextBox { Name = "MethodTitle", Left = 80, Top = 36, Width = 200 };
        private readonly DataGridView m_Properties = new DataGridView
        {
            Name = "Properties", Left = 8, Top = 66, Width = 420, Height = 220, AllowUserToAddRows = false, AllowUserToDeleteRows = false, RowHeadersVisible = false
        };
        private readonly Label m_Error = new Label { Name = "Error", Left = 8, Top = 292, Width = 420, Height = 32 };
        private IInstrument m_Instrument;

        public InstrumentMethodWizardControl()
        {
            Size = new System.Drawing.Size(440, 330);
            m_Properties.Columns.Add("Property", "Property");
            m_Properties.Columns.Add("Value", "Value");
            m_Properties.Columns[0].ReadOnly = true;
            m_Properties.Columns[0].Width = 220;
            m_Properties.Columns[1].Width = 180;
            Controls.AddRange(new Control[]
            {
                new Label { Text = "Name", Left = 8, Top = 11, Width = 70 }, m_Name,
                new Label { Text = "Title", Left = 8, Top = 39, Width = 70 }, m_Title, m_Properties, m_Error
            });
            Options = new InstrumentMethodWizardOptions();
        }

        public InstrumentMethodWizardOptions Options { get; private set; }

        /// <summary>The method made when the user finished; null before that or after a cancel.</summary>
        public IInstrumentMethod DataItem { get; private set; }

        public ConnectionDemands ConnectionDemands { get { return ConnectionDemands.OnlineControl; } }

        internal void Start(IInstrument instrument)
        {
            DataItem = null;
            m_Instrument = instrument;
            m_Error.Text = instrument == null ? "No instrument." : string.Empty;
            if (instrument == null) return;
            instrument.PropertyChanged += OnInstrumentChanged;
            if (instrument.Connection == Progress.Completed) FillProperties();
            else ((IConnectable)instrument).ConnectAsync(this);
        }

        private void OnInstrumentChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == InstrumentPropertyNames.Connection && IsHandleCreated) BeginInvoke((Action)FillProperties);
        }

        private void FillProperties()
        {
            m_Properties.Rows.Clear();
            var table = m_Instrument.SymbolTable;
            if (table == null)
            {
                m_Error.Text = m_Instrument.Connection + " " + m_Instrument.Error;
                return;
            }
            foreach (var property in Settable(table))
            {
                m_Properties.Rows.Add(property.Path, property.OnlineSymbolValue.ToString(property.OnlineSymbolValue.DefaultFormatInfo));
            }
        }

        private static System.Collections.Generic.IEnumerable<Property> Settable(ISymbol parent)
        {
            return parent.Children.SelectMany(symbol => (symbol is Property && !((Property)symbol).ReadOnly && symbol.AuditLevel >= AuditLevel.Normal
                ? new[] { (Property)symbol } : Enumerable.Empty<Property>()).Concat(symbol is ICommand ? Enumerable.Empty<Property>() : Settable(symbol)));
        }

        /// <summary>Makes the method from what the user gave; false, with the reason shown, when something is wrong.</summary>
        internal bool Finish()
        {
            var table = m_Instrument == null ? null : m_Instrument.SymbolTable;
            if (table == null || m_Name.Text.Trim().Length == 0)
            {
                m_Error.Text = table == null ? "The instrument is not connected." : "The method needs a name.";
                return false;
            }
            var method = MethodFactory.CreateMethod(table, MethodType.SeparationMethod);
            var setup = method.GetStage("InstrumentSetup", true, SyntaxNodeEditContext.None).Children[0];
            foreach (DataGridViewRow row in m_Properties.Rows)
            {
                var text = Convert.ToString(row.Cells[1].Value);
                if (text.Trim().Length == 0) continue;
                var step = (IPropertyStepNode)method.CreateSymbolStep((string)row.Cells[0].Value);
                try
                {
                    // A number may be given as an expression; a text is taken as it stands.
                    if (((Property)step.Symbol).IsNumeric) step.ValueExpression.Parse(text, ExpressionParseOptions.Localized);
                    else step.ValueExpression.ValueAsConstantString = text;
                }
                catch (ExpressionException ex)
                {
                    m_Error.Text = ex.Message;
                    return false;
                }
                if (step.ValueExpression.ValueError != null)
                {
                    m_Error.Text = row.Cells[0].Value + ": " + step.ValueExpression.ValueError.Message;
                    return false;
                }
                setup.Children.Add(step);
            }
            DataItem = new Data.InstrumentMethod(m_Name.Text.Trim(), m_Title.Text, m_Instrument.ApplicationUri, method);
            return true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_Instrument != null) m_Instrument.PropertyChanged -= OnInstrumentChanged;
            base.Dispose(disposing);
        }
    }

    public class InstrumentMethodWizardForm : Form
    {
        public InstrumentMethodWizardForm()
        {
            Text = "Instrument Method Wizard";
            ClientSize = new System.Drawing.Size(440, 370);
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            WizardControl = new InstrumentMethodWizardControl { Dock = DockStyle.Top };
            var finish = new Button { Name = "Finish", Text = "Finish", Left = 270, Top = 338 };
            var cancel = new Button { Name = "Cancel", Text = "Cancel", Left = 355, Top = 338, DialogResult = DialogResult.Cancel };
            finish.Click += (s, e) =>
            {
                if (WizardControl.Finish()) DialogResult = DialogResult.OK;
            };
            Controls.AddRange(new Control[] { WizardControl, finish, cancel });
            CancelButton = cancel;
        }

        public InstrumentMethodWizardControl WizardControl { get; private set; }

        /// <summary>Shows the wizard for the instrument until the user finishes or cancels.</summary>
        public DialogResult ShowWizard(IWin32Window owner, IInstrument instrument)
        {
            WizardControl.Start(instrument);
            return ShowDialog(owner);
        }
    }
}
