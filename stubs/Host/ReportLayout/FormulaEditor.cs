// Stand-in for the host's report formula editor (Dionex.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor):
// the formula edit line and its model, the tool strip edit field, the formula editor dialog, the parameter
// editor dialog and the custom formula wizard, all working on the report formula stand-in.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Brimerel.Luna.ReportProcessing.Interfaces.Chromeleon.DataAccess;
using Dionex.Chromeleon.Data;
using Dionex.Common.ReportFormula;
using Dionex.Common.ReportFormula.Categories;

namespace Dionex.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor
{
	using Dionex.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine;

	public static class FormulaHelper
	{
		/// <summary>The invariant formula calling the variable of the category, with the given arguments or its defaults.</summary>
		public static string ComposeDefaultFormulaString(IReportObject context, string categoryId, IReportVariableDescription description, IList<string> arguments)
		{
			ReportCategory category = ReportCategory.Find(categoryId) ?? throw new ArgumentException($"Unknown report category '{categoryId}'.");
			if (description == null)
			{
				throw new ArgumentException($"Choose a variable of the category {category.Name}.");
			}

			string formula = category.Prefix + "." + description.Id;
			return arguments == null || arguments.Count == 0 ? formula : formula + "(" + string.Join(", ", arguments) + ")";
		}
	}

	/// <summary>Lists the report variables and edits a formula from them, showing its value in the context.</summary>
	public class FormulaEditorControl : UserControl
	{
		private readonly ListBox m_Variables = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
		private readonly FormulaTextBox m_Formula = new FormulaTextBox { Dock = DockStyle.Top, OpenDialogButtonVisible = false };
		private readonly Label m_Value = new Label { Dock = DockStyle.Bottom, Height = 34 };

		public FormulaEditorControl()
		{
			foreach (ReportCategory category in ReportCategory.All)
			{
				m_Variables.Items.AddRange(category.Variables.Select(v => (object)(category.Prefix + "." + v.Id + "  (" + category.Name + ": " + v.Name + ")")).ToArray());
			}

			m_Variables.DoubleClick += (s, e) =>
			{
				if (m_Variables.SelectedItem is string item)
				{
					InvariantFormula = item.Substring(0, item.IndexOf(' '));
				}
			};
			m_Formula.Model.TextChanged += (s, e) => ShowValue();
			Controls.AddRange(new Control[] { m_Variables, m_Formula, m_Value });
		}

		public IReportObject Context { get; set; }

		public ICustomFormulaSource CustomFormulaSource { get; set; }

		public string InvariantFormula
		{
			get => m_Formula.Model.CultureInvariantText;
			set => m_Formula.Model.CultureInvariantText = value;
		}

		public string ErrorText => m_Formula.Model.ErrorText;

		private void ShowValue()
		{
			try
			{
				m_Value.Text = m_Formula.Model.ErrorText ?? "= " + new ReportFormula(InvariantFormula).Evaluate(Context, CustomFormulaSource);
			}
			catch (FormulaEvaluationException error)
			{
				m_Value.Text = error.Message;
			}
		}
	}

	/// <summary>The formula editor as a dialog; OK is taken only for a valid formula.</summary>
	public class ReducedFormulaEditorDialog : Form
	{
		public ReducedFormulaEditorDialog(ICustomFormulaSource customFormulaSource, CustomFormulaSourceManager customFormulaSourceManager)
		{
			Text = "Report Formula";
			Size = new Size(480, 360);
			Editor = new FormulaEditorControl { Dock = DockStyle.Fill, CustomFormulaSource = customFormulaSource ?? customFormulaSourceManager?.Sources.FirstOrDefault() };
			Controls.Add(Editor);
			Controls.Add(DialogButtons.Create(this, () => Editor.ErrorText));
		}

		public FormulaEditorControl Editor { get; }
	}

	/// <summary>The arguments a parameter editor returns.</summary>
	public class EditedParameters
	{
		private readonly IList<string> m_Texts;
		private readonly IParserLocalization m_Localization;

		internal EditedParameters(IList<string> texts, IParserLocalization localization)
		{
			m_Texts = texts;
			m_Localization = localization;
		}

		/// <summary>The argument texts written with the given separators; trailing empty arguments are left out.</summary>
		public IList<string> GetArguments(IParserLocalization localization)
		{
			int count = m_Texts.Count;
			while (count > 0 && string.IsNullOrWhiteSpace(m_Texts[count - 1]))
			{
				count--;
			}

			return m_Texts.Take(count).Select(t => ReportFormula.Parse(t, m_Localization).ToText(localization)).ToList();
		}
	}

	/// <summary>One edit box per parameter of a variable.</summary>
	public class ParameterEditorControl : TableLayoutPanel
	{
		public ParameterEditorControl(IReportVariableDescription description, VariableCall call, IParserLocalization localization)
		{
			ColumnCount = 2;
			AutoSize = true;
			for (int i = 0; i < description.Parameters.Count; i++)
			{
				ReportParameterDescription parameter = description.Parameters[i];
				string text = call != null && i < call.Arguments.Count ? call.Arguments[i].ToText(localization) : string.Empty;
				Controls.Add(new Label { Text = parameter.Name, AutoSize = true, Anchor = AnchorStyles.Left });
				Controls.Add(new TextBox { Name = "m_Parameter" + i, Text = text, Width = 160 });
			}
		}

		public IList<string> Texts => Controls.OfType<TextBox>().Select(t => t.Text).ToList();
	}

	/// <summary>Edits the arguments of a variable call; OK is taken only when each argument parses.</summary>
	public class ParameterEditorWrapperDialog : Form
	{
		private readonly ParameterEditorControl m_Editor;
		private readonly IParserLocalization m_Localization;

		private ParameterEditorWrapperDialog(VariableCall call, string identifier, IParserLocalization localization)
		{
			m_Localization = localization;
			Text = identifier;
			AutoSize = true;
			m_Editor = new ParameterEditorControl(call.Description, call, localization) { Dock = DockStyle.Fill };
			Controls.Add(m_Editor);
			Controls.Add(DialogButtons.Create(this, Check));
		}

		/// <summary>When false, only plain values are taken as arguments, no formulas.</summary>
		public bool AllowFormulaCustomization { get; set; }

		public EditedParameters EditedParameters => new EditedParameters(m_Editor.Texts, m_Localization);

		public static Type GetEditorControlType(IReportVariableDescription description)
		{
			return description != null && description.Parameters.Count > 0 ? typeof(ParameterEditorControl) : null;
		}

		public static ParameterEditorWrapperDialog Create(VariableCall variableCall, string identifier, IParserLocalization parserLocalization)
		{
			return new ParameterEditorWrapperDialog(variableCall, identifier, parserLocalization);
		}

		private string Check()
		{
			foreach (string text in m_Editor.Texts.Where(t => !string.IsNullOrWhiteSpace(t)))
			{
				try
				{
					if (!AllowFormulaCustomization && ReportFormula.Parse(text, m_Localization).Calls.Any())
					{
						return $"'{text}' is no plain value.";
					}
				}
				catch (FormulaEvaluationException error)
				{
					return error.Message;
				}
			}

			return null;
		}
	}

	/// <summary>OK and Cancel for a dialog; OK closes it only when the check finds no error, else shows the error.</summary>
	internal static class DialogButtons
	{
		public static Control Create(Form form, Func<string> check)
		{
			var panel = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 32 };
			var cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
			var ok = new Button { Text = "OK" };
			var error = new Label { AutoSize = true, ForeColor = Color.Firebrick, Anchor = AnchorStyles.Left };
			ok.Click += (s, e) =>
			{
				error.Text = check();
				if (error.Text.Length == 0)
				{
					form.DialogResult = DialogResult.OK;
				}
			};
			panel.Controls.AddRange(new Control[] { cancel, ok, error });
			form.AcceptButton = ok;
			form.CancelButton = cancel;
			return panel;
		}
	}
}

namespace Dionex.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.EditLine
{
	/// <summary>
	/// The text of a formula edit line in the culture form of ParserLocalization, the variable call at the
	/// caret, and the events of committing a formula or picking a variable.
	/// </summary>
	public class FormulaEditLineModel
	{
		private string m_Text = string.Empty;

		public IParserLocalization ParserLocalization { get; set; } = new InvariantParserLocalization();

		public int CaretPosition { get; set; }

		public event EventHandler TextChanged;

		public event EventHandler ContextUpdateRequested;

		public event EventHandler FormulaCommitted;

		public event EventHandler VariableSelected;

		public string Text
		{
			get => m_Text;
			set
			{
				m_Text = value ?? string.Empty;
				TextChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		/// <summary>The text in invariant form; text that doesn't parse is given as it stands.</summary>
		public string CultureInvariantText
		{
			get
			{
				try
				{
					return ReportFormula.ToInvariant(Text, ParserLocalization);
				}
				catch (FormulaEvaluationException)
				{
					return Text;
				}
			}
			set
			{
				try
				{
					Text = string.IsNullOrEmpty(value) ? string.Empty : new ReportFormula(value).ToLocalized(ParserLocalization);
				}
				catch (FormulaEvaluationException)
				{
					Text = value;
				}
			}
		}

		/// <summary>Why the text is no valid formula, or null.</summary>
		public string ErrorText
		{
			get
			{
				try
				{
					ReportFormula.Parse(Text, ParserLocalization);
					return null;
				}
				catch (FormulaEvaluationException error)
				{
					return error.Message;
				}
			}
		}

		public IReportVariableDescription CurrentVariableDescription => GetVariableCall()?.Description;

		/// <summary>The variable call at the caret, else the first one; null when the text doesn't parse.</summary>
		public VariableCall GetVariableCall()
		{
			if (ErrorText != null)
			{
				return null;
			}

			List<VariableCall> calls = ReportFormula.Parse(Text, ParserLocalization).Calls.ToList();
			return calls.LastOrDefault(c => c.Start <= CaretPosition && CaretPosition <= c.Start + c.Length) ?? calls.FirstOrDefault();
		}

		/// <summary>The name at the caret, `category.variable` included.</summary>
		public string GetIdentifierAtTextPosition()
		{
			Func<char, bool> isName = c => char.IsLetterOrDigit(c) || c == '_' || c == '.';
			int start = Math.Min(CaretPosition, Text.Length);
			int end = start;
			while (start > 0 && isName(Text[start - 1]))
			{
				start--;
			}

			while (end < Text.Length && isName(Text[end]))
			{
				end++;
			}

			return end > start ? Text.Substring(start, end - start) : GetVariableCall()?.CategoryPrefix + "." + GetVariableCall()?.VariableId;
		}

		/// <summary>Writes the arguments into the current variable call and commits the formula.</summary>
		public void ReplaceArgumentsOfCurrentVariable(IList<string> arguments)
		{
			VariableCall call = GetVariableCall();
			if (call == null)
			{
				return;
			}

			string callText = call.CategoryPrefix + "." + call.VariableId;
			if (arguments.Count > 0)
			{
				callText += "(" + string.Join(ParserLocalization.ListSeparator + " ", arguments) + ")";
			}

			Text = Text.Substring(0, call.Start) + callText + Text.Substring(call.Start + call.Length);
			Commit();
		}

		public void RequestHelpForCurrentVariable()
		{
			IReportVariableDescription description = CurrentVariableDescription;
			MessageBox.Show(description == null ? "The formula calls no report variable." : $"{description.Category.Prefix}.{description.Id}: {description.Category.Name} - {description.Name}"
				+ string.Concat(description?.Parameters.Select(p => $"\nParameter '{p.Name}', default '{p.DefaultValue}'") ?? new string[0]), "Help");
		}

		/// <summary>Takes the text as the formula: asks for a fresh context, then tells of the commit.</summary>
		public void Commit()
		{
			ContextUpdateRequested?.Invoke(this, EventArgs.Empty);
			FormulaCommitted?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>Puts the picked formula in and tells that a variable was selected.</summary>
		public void SelectVariable(string invariantFormula)
		{
			CultureInvariantText = invariantFormula;
			ContextUpdateRequested?.Invoke(this, EventArgs.Empty);
			VariableSelected?.Invoke(this, EventArgs.Empty);
		}
	}

	/// <summary>
	/// Formula edit line: commits on Enter or when the focus leaves it and the controls added with
	/// AddFocusControl; marks an invalid formula red with its error as tool tip; "..." opens the formula editor.
	/// </summary>
	public class FormulaTextBox : UserControl
	{
		private readonly TextBox m_Edit = new TextBox { Dock = DockStyle.Fill };
		private readonly Button m_OpenDialog = new Button { Text = "...", Dock = DockStyle.Right, Width = 24 };
		private readonly ToolTip m_ToolTip = new ToolTip();
		private readonly List<Control> m_FocusControls = new List<Control>();
		private bool m_Dirty;

		public FormulaTextBox()
		{
			Height = 22;
			Model.TextChanged += (s, e) =>
			{
				if (m_Edit.Text != Model.Text)
				{
					m_Edit.Text = Model.Text;
					m_Dirty = false;
				}

				ShowError();
			};
			m_Edit.TextChanged += (s, e) =>
			{
				if (m_Edit.Text != Model.Text)
				{
					Model.Text = m_Edit.Text;
					m_Dirty = true;
				}
			};
			m_Edit.KeyDown += (s, e) =>
			{
				if (e.KeyCode == Keys.Return)
				{
					e.SuppressKeyPress = true;
					CommitEdit();
				}
			};
			m_Edit.KeyUp += (s, e) => Model.CaretPosition = m_Edit.SelectionStart;
			m_Edit.MouseUp += (s, e) => Model.CaretPosition = m_Edit.SelectionStart;
			m_Edit.Leave += (s, e) =>
			{
				if (IsHandleCreated)
				{
					BeginInvoke(new Action(() =>
					{
						if (!ForceKeepFocus && !ContainsFocus && !m_FocusControls.Any(c => c.ContainsFocus))
						{
							CommitEdit();
						}
					}));
				}
			};
			m_OpenDialog.Click += (s, e) => OpenEditor();
			Controls.Add(m_Edit);
			Controls.Add(m_OpenDialog);
		}

		public FormulaEditLineModel Model { get; } = new FormulaEditLineModel();

		public IReportObject Context { get; set; }

		public ICustomFormulaSource CustomFormulaSource { get; set; }

		public CustomFormulaSourceManager CustomFormulaSourceManager { get; set; }

		/// <summary>While set, leaving the edit line commits nothing (a dialog of the page is open).</summary>
		public bool ForceKeepFocus { get; set; }

		public bool OpenDialogButtonVisible
		{
			get => m_OpenDialog.Visible;
			set => m_OpenDialog.Visible = value;
		}

		public Color TextColor
		{
			get => m_Edit.ForeColor;
			set => m_Edit.ForeColor = value;
		}

		public override Color BackColor
		{
			get => m_Edit.BackColor;
			set => m_Edit.BackColor = value;
		}

		public void AddFocusControl(Control control)
		{
			m_FocusControls.Add(control);
		}

		private void CommitEdit()
		{
			if (m_Dirty)
			{
				m_Dirty = false;
				Model.Commit();
			}
		}

		private void ShowError()
		{
			string error = Model.Text.Length == 0 ? null : Model.ErrorText;
			m_Edit.ForeColor = error == null ? SystemColors.WindowText : Color.Firebrick;
			m_ToolTip.SetToolTip(m_Edit, error);
		}

		private void OpenEditor()
		{
			Model.Commit();
			using (var dialog = new ReducedFormulaEditorDialog(CustomFormulaSource, CustomFormulaSourceManager))
			{
				dialog.Editor.Context = Context;
				dialog.Editor.InvariantFormula = Model.CultureInvariantText;
				if (dialog.ShowDialog(this) == DialogResult.OK)
				{
					Model.SelectVariable(dialog.Editor.InvariantFormula);
				}
			}
		}
	}

	/// <summary>The formula edit line as a tool strip item; FormulaChanged tells of a committed or picked formula.</summary>
	public class ToolStripFormulaTextBox : ToolStripControlHost
	{
		public ToolStripFormulaTextBox()
			: base(new FormulaTextBox { Width = 220 })
		{
			Model.FormulaCommitted += (s, e) => FormulaChanged?.Invoke(this, e);
			Model.VariableSelected += (s, e) => FormulaChanged?.Invoke(this, e);
		}

		public event EventHandler FormulaChanged;

		/// <summary>The size the designer gave the field.</summary>
		public override Size GetPreferredSize(Size constrainingSize) => Size;

		private FormulaTextBox Box => (FormulaTextBox)Control;

		public FormulaEditLineModel Model => Box.Model;

		public string InvariantFormula
		{
			get => Model.CultureInvariantText;
			set => Model.CultureInvariantText = value;
		}

		public string Formula => Model.Text;

		public IReportObject Context
		{
			get => Box.Context;
			set => Box.Context = value;
		}

		public ICustomFormulaSource CustomFormulaSource
		{
			get => Box.CustomFormulaSource;
			set => Box.CustomFormulaSource = value;
		}

		public CustomFormulaSourceManager CustomFormulaSourceManager
		{
			get => Box.CustomFormulaSourceManager;
			set => Box.CustomFormulaSourceManager = value;
		}

		public bool OpenDialogButtonVisible
		{
			get => Box.OpenDialogButtonVisible;
			set => Box.OpenDialogButtonVisible = value;
		}

		public Color TextColor
		{
			get => Box.TextColor;
			set => Box.TextColor = value;
		}
	}
}

namespace Dionex.Chromeleon.UserInterface.CommonControls.ReportFormulaEditor.CustomFormulaWizard
{
	/// <summary>Names a formula as custom formula of the report; OK is taken for a new name and a valid formula.</summary>
	public class CustomFormulaCreationWizard : Form
	{
		private readonly TextBox m_Name = new TextBox { Dock = DockStyle.Top };
		private readonly TextBox m_Formula = new TextBox { Dock = DockStyle.Top };
		private readonly TextBox m_Format = new TextBox { Dock = DockStyle.Top };
		private readonly IReportObject m_Context;

		public CustomFormulaCreationWizard(IReportObject context, IReportRecordSource source)
			: this(context, new[] { source?.ToReportRecord() })
		{
		}

		public CustomFormulaCreationWizard(IReportObject context, IEnumerable<SequenceRecord> sources)
		{
			m_Context = context;
			Text = "Custom Formula for " + string.Join(", ", sources?.Where(s => s != null).Select(s => s.Name) ?? new string[0]);
			Size = new Size(420, 200);
			Controls.Add(DialogButtons.Create(this, Check));
			foreach (var (label, box) in new[] { ("Format", m_Format), ("Formula", m_Formula), ("Name", m_Name) })
			{
				Controls.Add(box);
				Controls.Add(new Label { Text = label, Dock = DockStyle.Top, Height = 16 });
			}
		}

		public string Formula
		{
			get => m_Formula.Text;
			set => m_Formula.Text = value;
		}

		public string Format
		{
			get => m_Format.Text;
			set => m_Format.Text = value;
		}

		public IList<string> ForbiddenNames { get; set; } = new List<string>();

		public CustomFormula CustomFormula { get; private set; }

		private string Check()
		{
			string name = m_Name.Text.Trim();
			if (name.Length == 0 || !name.All(c => char.IsLetterOrDigit(c) || c == '_'))
			{
				return "Give a name of letters, digits and '_'.";
			}

			if (ForbiddenNames.Contains(name, StringComparer.OrdinalIgnoreCase))
			{
				return $"'{name}' is already added.";
			}

			try
			{
				CustomFormula = new CustomFormula(name, ReportFormula.ToInvariant(Formula, ReportFormula.CreateCurrentThreadParserLocalization()), Format);
				return string.Empty;
			}
			catch (FormulaEvaluationException error)
			{
				return error.Message;
			}
		}
	}
}
