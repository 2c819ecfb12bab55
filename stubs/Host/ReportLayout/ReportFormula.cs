// Stand-in for the host's report formula engine (Dionex.Common.ReportFormula): parses formulas such as
// `seq.name`, `inj.inj_vol * 2` or `chm.num_peaks(1.5)` in invariant or culture form and evaluates them
// over the sample data of a report context.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Dionex.Chromeleon.Data;
using Dionex.Common.ReportFormula.Categories;

namespace Dionex.Common.ReportFormula
{
	/// <summary>Separators a formula is written with.</summary>
	public interface IParserLocalization
	{
		string DecimalSeparator { get; }

		string ListSeparator { get; }
	}

	public class InvariantParserLocalization : IParserLocalization
	{
		public string DecimalSeparator => ".";

		public string ListSeparator => ",";
	}

	internal class CultureParserLocalization : IParserLocalization
	{
		public CultureParserLocalization(CultureInfo culture)
		{
			DecimalSeparator = culture.NumberFormat.NumberDecimalSeparator;
			string list = culture.TextInfo.ListSeparator;
			ListSeparator = string.IsNullOrEmpty(list) || list == DecimalSeparator ? ";" : list;
		}

		public string DecimalSeparator { get; }

		public string ListSeparator { get; }
	}

	/// <summary>A report object that formulas are evaluated on: it hands each category its data.</summary>
	public interface IReportObject
	{
		object GetCategoryObject(ReportCategory category);
	}

	public class FormulaEvaluationException : Exception
	{
		public FormulaEvaluationException(string message) : base(message)
		{
		}
	}

	/// <summary>A formula in its culture-invariant text.</summary>
	public partial class ReportFormula
	{
		public const string CustomFormulaPrefix = "formula";

		public ReportFormula(string invariantText)
		{
			InvariantText = invariantText ?? string.Empty;
		}

		public string InvariantText { get; }

		public static IParserLocalization CreateCurrentThreadParserLocalization()
		{
			return new CultureParserLocalization(CultureInfo.CurrentCulture);
		}

		/// <summary>Parses text written with the given separators; throws FormulaEvaluationException when it is no valid formula.</summary>
		public static FormulaNode Parse(string text, IParserLocalization localization)
		{
			return new FormulaParser(text ?? string.Empty, localization).ParseFormula();
		}

		public static string ToInvariant(string localizedText, IParserLocalization localization)
		{
			return Parse(localizedText, localization).ToText(new InvariantParserLocalization());
		}

		public string ToLocalized(IParserLocalization localization)
		{
			return Parse(InvariantText, new InvariantParserLocalization()).ToText(localization);
		}

		public bool RequiresChannel(ICustomFormulaSource customFormulaSource)
		{
			return Categories(customFormulaSource).Any(c => c.RequiresChannel);
		}

		public bool RequiresComponent(ICustomFormulaSource customFormulaSource)
		{
			return Categories(customFormulaSource).Any(c => c.RequiresComponent);
		}

		public object Evaluate(IReportObject context, ICustomFormulaSource customFormulaSource)
		{
			return Parse(InvariantText, new InvariantParserLocalization()).Evaluate(context, customFormulaSource, 0);
		}

		/// <summary>The categories the formula reads, custom formulas followed; none for a formula that doesn't parse.</summary>
		private IEnumerable<ReportCategory> Categories(ICustomFormulaSource customFormulaSource)
		{
			FormulaNode node;
			try
			{
				node = Parse(InvariantText, new InvariantParserLocalization());
			}
			catch (FormulaEvaluationException)
			{
				return Enumerable.Empty<ReportCategory>();
			}

			return node.Calls.SelectMany(call => call.Description != null
				? new[] { call.Description.Category }
				: new ReportFormula(FindCustomFormula(customFormulaSource, call.VariableId)?.Formula).Categories(customFormulaSource));
		}

		internal static CustomFormula FindCustomFormula(ICustomFormulaSource source, string name)
		{
			return source?.CustomFormulas.FirstOrDefault(f => string.Equals(f.Name, name, StringComparison.OrdinalIgnoreCase));
		}
	}

	#region Syntax tree

	public abstract class FormulaNode
	{
		public abstract string ToText(IParserLocalization localization);

		public virtual IEnumerable<VariableCall> Calls => Enumerable.Empty<VariableCall>();

		internal abstract object Evaluate(IReportObject context, ICustomFormulaSource source, int depth);

		protected static double ToNumber(object value)
		{
			if (value is string s)
			{
				return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d
					: throw new FormulaEvaluationException($"'{s}' is no number.");
			}

			return Convert.ToDouble(value, CultureInfo.InvariantCulture);
		}
	}

	internal class ConstantNode : FormulaNode
	{
		public ConstantNode(object value)
		{
			Value = value;
		}

		public object Value { get; }

		public override string ToText(IParserLocalization localization)
		{
			return Value is string s
				? "\"" + s.Replace("\"", "\"\"") + "\""
				: ((double)Value).ToString("0.###############", CultureInfo.InvariantCulture).Replace(".", localization.DecimalSeparator);
		}

		internal override object Evaluate(IReportObject context, ICustomFormulaSource source, int depth) => Value;
	}

	internal class OperatorNode : FormulaNode
	{
		public OperatorNode(char op, FormulaNode left, FormulaNode right)
		{
			Operator = op;
			Left = left;
			Right = right;
		}

		public char Operator { get; }

		public FormulaNode Left { get; }

		public FormulaNode Right { get; }

		public override IEnumerable<VariableCall> Calls => (Left?.Calls ?? Enumerable.Empty<VariableCall>()).Concat(Right.Calls);

		public override string ToText(IParserLocalization localization)
		{
			string right = Right is OperatorNode r && r.Left != null && (Left == null || Rank(r.Operator) <= Rank(Operator)) ? "(" + Right.ToText(localization) + ")" : Right.ToText(localization);
			string left = Left is OperatorNode l && l.Left != null && Rank(l.Operator) < Rank(Operator) ? "(" + Left.ToText(localization) + ")" : Left?.ToText(localization);
			return Left == null ? "-" + right : left + " " + Operator + " " + right;
		}

		private static int Rank(char op)
		{
			return op == '*' || op == '/' ? 2 : 1;
		}

		internal override object Evaluate(IReportObject context, ICustomFormulaSource source, int depth)
		{
			object right = Right.Evaluate(context, source, depth);
			if (Left == null)
			{
				return -ToNumber(right);
			}

			object left = Left.Evaluate(context, source, depth);
			switch (Operator)
			{
				case '+':
					return left is string || right is string
						? Convert.ToString(left, CultureInfo.CurrentCulture) + Convert.ToString(right, CultureInfo.CurrentCulture)
						: (object)(ToNumber(left) + ToNumber(right));
				case '-':
					return ToNumber(left) - ToNumber(right);
				case '*':
					return ToNumber(left) * ToNumber(right);
				default:
					double divisor = ToNumber(right);
					return divisor == 0 ? throw new FormulaEvaluationException("Division by zero.") : ToNumber(left) / divisor;
			}
		}
	}

	/// <summary>A call of a report variable, `category.variable(arguments)`, with its place in the formula text.</summary>
	public class VariableCall : FormulaNode
	{
		public VariableCall(string categoryPrefix, string variableId, IList<FormulaNode> arguments, IReportVariableDescription description, int start, int length)
		{
			CategoryPrefix = categoryPrefix;
			VariableId = variableId;
			Arguments = arguments;
			Description = description;
			Start = start;
			Length = length;
		}

		public string CategoryPrefix { get; }

		public string VariableId { get; }

		public IList<FormulaNode> Arguments { get; }

		/// <summary>The variable called; null for a custom formula.</summary>
		public IReportVariableDescription Description { get; }

		public int Start { get; }

		public int Length { get; }

		public override IEnumerable<VariableCall> Calls => new[] { this }.Concat(Arguments.SelectMany(a => a.Calls));

		public override string ToText(IParserLocalization localization)
		{
			string text = CategoryPrefix + "." + VariableId;
			return Arguments.Count == 0 ? text : text + "(" + string.Join(localization.ListSeparator + " ", Arguments.Select(a => a.ToText(localization))) + ")";
		}

		internal override object Evaluate(IReportObject context, ICustomFormulaSource source, int depth)
		{
			if (Description == null)
			{
				CustomFormula custom = ReportFormula.FindCustomFormula(source, VariableId);
				if (custom == null || depth > 16)
				{
					throw new FormulaEvaluationException($"Unknown custom formula '{VariableId}'.");
				}

				return ReportFormula.Parse(custom.Formula, new InvariantParserLocalization()).Evaluate(context, source, depth + 1);
			}

			object data = context?.GetCategoryObject(Description.Category)
				?? throw new FormulaEvaluationException($"{Description.Category.Name} '{CategoryPrefix}.{VariableId}' has no data in this context.");
			var arguments = new object[Description.Parameters.Count];
			for (int i = 0; i < arguments.Length; i++)
			{
				arguments[i] = i < Arguments.Count ? Arguments[i].Evaluate(context, source, depth) : Description.Parameters[i].DefaultValue;
			}

			return Description.Evaluate(data, arguments);
		}
	}

	#endregion

	internal class FormulaParser
	{
		private readonly string m_Text;
		private readonly IParserLocalization m_Localization;
		private int m_Position;

		public FormulaParser(string text, IParserLocalization localization)
		{
			m_Text = text;
			m_Localization = localization;
		}

		public FormulaNode ParseFormula()
		{
			SkipBlanks();
			if (m_Position == m_Text.Length)
			{
				throw new FormulaEvaluationException("The formula is empty.");
			}

			FormulaNode node = ParseSum();
			if (m_Position < m_Text.Length)
			{
				throw Error($"Unexpected '{m_Text[m_Position]}'");
			}

			return node;
		}

		private FormulaNode ParseSum()
		{
			FormulaNode node = ParseProduct();
			while (Accept('+', '-') is char op)
			{
				node = new OperatorNode(op, node, ParseProduct());
			}

			return node;
		}

		private FormulaNode ParseProduct()
		{
			FormulaNode node = ParseUnary();
			while (Accept('*', '/') is char op)
			{
				node = new OperatorNode(op, node, ParseUnary());
			}

			return node;
		}

		private FormulaNode ParseUnary()
		{
			return Accept('-') != null ? new OperatorNode('-', null, ParseUnary()) : ParsePrimary();
		}

		private FormulaNode ParsePrimary()
		{
			SkipBlanks();
			if (m_Position == m_Text.Length)
			{
				throw Error("Unexpected end of formula");
			}

			char c = m_Text[m_Position];
			if (Accept('(') != null)
			{
				FormulaNode inner = ParseSum();
				Expect(')');
				return inner;
			}

			if (c == '"')
			{
				return ParseString();
			}

			if (char.IsDigit(c) || m_Text.Substring(m_Position).StartsWith(m_Localization.DecimalSeparator, StringComparison.Ordinal))
			{
				return ParseNumber();
			}

			if (char.IsLetter(c) || c == '_')
			{
				return ParseCall();
			}

			throw Error($"Unexpected '{c}'");
		}

		private FormulaNode ParseString()
		{
			var text = new StringBuilder();
			m_Position++;
			while (true)
			{
				if (m_Position >= m_Text.Length)
				{
					throw Error("Missing closing quote");
				}

				if (m_Text[m_Position] == '"')
				{
					if (m_Position + 1 < m_Text.Length && m_Text[m_Position + 1] == '"')
					{
						text.Append('"');
						m_Position += 2;
						continue;
					}

					m_Position++;
					return new ConstantNode(text.ToString());
				}

				text.Append(m_Text[m_Position++]);
			}
		}

		private FormulaNode ParseNumber()
		{
			var text = new StringBuilder();
			while (m_Position < m_Text.Length)
			{
				if (char.IsDigit(m_Text[m_Position]))
				{
					text.Append(m_Text[m_Position++]);
				}
				else if (string.CompareOrdinal(m_Text, m_Position, m_Localization.DecimalSeparator, 0, m_Localization.DecimalSeparator.Length) == 0)
				{
					text.Append('.');
					m_Position += m_Localization.DecimalSeparator.Length;
				}
				else
				{
					break;
				}
			}

			return double.TryParse(text.ToString(), NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out double value)
				? new ConstantNode(value)
				: throw Error($"'{text}' is no number");
		}

		private FormulaNode ParseCall()
		{
			int start = m_Position;
			string prefix = ParseIdentifier();
			if (m_Position >= m_Text.Length || m_Text[m_Position] != '.')
			{
				throw Error($"'{prefix}' must be followed by '.' and a variable name");
			}

			m_Position++;
			string id = ParseIdentifier();
			IReportVariableDescription description = null;
			if (!string.Equals(prefix, ReportFormula.CustomFormulaPrefix, StringComparison.OrdinalIgnoreCase))
			{
				ReportCategory category = ReportCategory.Find(prefix) ?? throw Error($"Unknown category '{prefix}'", start);
				description = category.FindVariable(id) ?? throw Error($"Unknown variable '{prefix}.{id}'", start);
			}

			var arguments = new List<FormulaNode>();
			SkipBlanks();
			if (m_Position < m_Text.Length && m_Text[m_Position] == '(')
			{
				m_Position++;
				SkipBlanks();
				if (m_Position < m_Text.Length && m_Text[m_Position] == ')')
				{
					m_Position++;
				}
				else
				{
					do
					{
						arguments.Add(ParseSum());
						SkipBlanks();
					}
					while (AcceptText(m_Localization.ListSeparator));

					Expect(')');
				}
			}

			if (description != null && arguments.Count > description.Parameters.Count)
			{
				throw Error($"'{prefix}.{id}' takes {description.Parameters.Count} argument(s)", start);
			}

			return new VariableCall(prefix, id, arguments, description, start, m_Position - start);
		}

		private string ParseIdentifier()
		{
			int start = m_Position;
			while (m_Position < m_Text.Length && (char.IsLetterOrDigit(m_Text[m_Position]) || m_Text[m_Position] == '_'))
			{
				m_Position++;
			}

			return m_Position > start ? m_Text.Substring(start, m_Position - start) : throw Error("Name expected");
		}

		private char? Accept(params char[] chars)
		{
			SkipBlanks();
			if (m_Position < m_Text.Length && chars.Contains(m_Text[m_Position]))
			{
				return m_Text[m_Position++];
			}

			return null;
		}

		private bool AcceptText(string text)
		{
			if (string.CompareOrdinal(m_Text, m_Position, text, 0, text.Length) == 0)
			{
				m_Position += text.Length;
				return true;
			}

			return false;
		}

		private void Expect(char c)
		{
			if (Accept(c) == null)
			{
				throw Error($"'{c}' expected");
			}
		}

		private void SkipBlanks()
		{
			while (m_Position < m_Text.Length && char.IsWhiteSpace(m_Text[m_Position]))
			{
				m_Position++;
			}
		}

		private FormulaEvaluationException Error(string message, int? position = null)
		{
			return new FormulaEvaluationException($"{message} at position {(position ?? m_Position) + 1} of '{m_Text}'.");
		}
	}
}
