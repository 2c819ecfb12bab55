// Stand-in for the host's symbol expressions (Dionex.Chromeleon.Common.Symbols.Expressions): parsing,
// formatting and checking of the value expressions that method steps hold.
namespace Dionex.Chromeleon.Common.Symbols.Expressions
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using Dionex.Chromeleon.Common.DataTypes;
    using Dionex.Chromeleon.Common.Symbols.Interfaces;

    [Flags]
    public enum ExpressionParseOptions
    {
        None = 0,
        Standard = None,
        Localized = 1,
    }

    [Flags]
    public enum ExpressionFormatOptions
    {
        None = 0,
        Localized = 1,
    }

    /// <summary>An expression that cannot be parsed, or whose value does not fit where it stands.</summary>
    public class ExpressionException : Exception
    {
        public ExpressionException(string message) : base(message) { }
    }

    /// <summary>What an expression yields.</summary>
    public enum ExpressionKind { Number, Text, Condition }

    /// <summary>A parsed expression: constants, symbol references, operators.</summary>
    public abstract class ExpressionNode
    {
        public abstract ExpressionKind Kind { get; }
        public abstract string Format(CultureInfo culture);

        /// <summary>Parses <paramref name="text"/>; symbol paths are looked up below <paramref name="root"/>.</summary>
        public static ExpressionNode Parse(string text, ISymbol root, bool localized, bool bareWordsAreText)
        {
            if (text == null) throw new ExpressionException("The expression is missing.");
            var parser = new Parser(text, root, localized ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture, bareWordsAreText);
            var node = parser.ParseOr();
            parser.ExpectEnd();
            return node;
        }

        private sealed class Parser
        {
            private readonly string m_Text;
            private readonly ISymbol m_Root;
            private readonly CultureInfo m_Culture;
            private readonly bool m_BareWordsAreText;
            private int m_Pos;

            public Parser(string text, ISymbol root, CultureInfo culture, bool bareWordsAreText)
            {
                m_Text = text;
                m_Root = root;
                m_Culture = culture;
                m_BareWordsAreText = bareWordsAreText;
            }

            public void ExpectEnd()
            {
                SkipBlanks();
                if (m_Pos < m_Text.Length) throw Error("Unexpected '" + m_Text.Substring(m_Pos) + "'");
                if (m_Text.Trim().Length == 0) throw new ExpressionException("The expression is empty.");
            }

            public ExpressionNode ParseOr()
            {
                var left = ParseAnd();
                while (TakeWord("Or")) left = Binary("Or", left, ParseAnd());
                return left;
            }

            private ExpressionNode ParseAnd()
            {
                var left = ParseNot();
                while (TakeWord("And")) left = Binary("And", left, ParseNot());
                return left;
            }

            private ExpressionNode ParseNot()
            {
                if (TakeWord("Not"))
                {
                    var operand = ParseNot();
                    if (operand.Kind != ExpressionKind.Condition) throw Error("'Not' needs a condition");
                    return new UnaryNode("Not ", operand, ExpressionKind.Condition);
                }
                var left = ParseSum();
                foreach (var op in new[] { "<=", ">=", "<>", "=", "<", ">" })
                {
                    if (Take(op))
                    {
                        var right = ParseSum();
                        if (left.Kind != right.Kind) throw Error("'" + op + "' compares values of different kinds");
                        return new BinaryNode(op, left, right, ExpressionKind.Condition);
                    }
                }
                return left;
            }

            private ExpressionNode ParseSum()
            {
                var left = ParseProduct();
                while (true)
                {
                    if (Take("+")) left = Arithmetic("+", left, ParseProduct());
                    else if (Take("-")) left = Arithmetic("-", left, ParseProduct());
                    else return left;
                }
            }

            private ExpressionNode ParseProduct()
            {
                var left = ParseUnary();
                while (true)
                {
                    if (Take("*")) left = Arithmetic("*", left, ParseUnary());
                    else if (Take("/")) left = Arithmetic("/", left, ParseUnary());
                    else return left;
                }
            }

            private ExpressionNode ParseUnary()
            {
                if (Take("-"))
                {
                    var operand = ParseUnary();
                    if (operand.Kind != ExpressionKind.Number) throw Error("'-' needs a number");
                    var constant = operand as ConstantNode;
                    return constant != null ? new ConstantNode(-(double)constant.Value) : (ExpressionNode)new UnaryNode("-", operand, ExpressionKind.Number);
                }
                return ParsePrimary();
            }

            private ExpressionNode ParsePrimary()
            {
                SkipBlanks();
                if (m_Pos >= m_Text.Length) throw Error("A value is missing at the end");
                var c = m_Text[m_Pos];
                if (Take("("))
                {
                    var inner = ParseOr();
                    if (!Take(")")) throw Error("')' is missing");
                    return new UnaryNode("(", inner, inner.Kind);
                }
                if (c == '"')
                {
                    var end = m_Text.IndexOf('"', m_Pos + 1);
                    if (end < 0) throw Error("The text has no closing quote");
                    var value = m_Text.Substring(m_Pos + 1, end - m_Pos - 1);
                    m_Pos = end + 1;
                    return new ConstantNode(value);
                }
                var decimalSeparator = m_Culture.NumberFormat.NumberDecimalSeparator;
                if (char.IsDigit(c) || m_Text.Substring(m_Pos).StartsWith(decimalSeparator, StringComparison.Ordinal))
                {
                    var start = m_Pos;
                    while (m_Pos < m_Text.Length && (char.IsDigit(m_Text[m_Pos]) || m_Text.Substring(m_Pos).StartsWith(decimalSeparator, StringComparison.Ordinal)
                        || ((m_Text[m_Pos] == 'e' || m_Text[m_Pos] == 'E') && m_Pos + 1 < m_Text.Length && (char.IsDigit(m_Text[m_Pos + 1]) || m_Text[m_Pos + 1] == '-'))))
                    {
                        m_Pos += (m_Text[m_Pos] == 'e' || m_Text[m_Pos] == 'E') ? 2 : (char.IsDigit(m_Text[m_Pos]) ? 1 : decimalSeparator.Length);
                    }
                    double number;
                    if (!double.TryParse(m_Text.Substring(start, m_Pos - start), NumberStyles.Float, m_Culture, out number))
                    {
                        throw Error("'" + m_Text.Substring(start, m_Pos - start) + "' is no number");
                    }
                    return new ConstantNode(number);
                }
                if (char.IsLetter(c) || c == '_')
                {
                    var start = m_Pos;
                    while (m_Pos < m_Text.Length && (char.IsLetterOrDigit(m_Text[m_Pos]) || m_Text[m_Pos] == '_' || m_Text[m_Pos] == '.')) m_Pos++;
                    var path = m_Text.Substring(start, m_Pos - start);
                    var symbol = m_Root == null ? null : m_Root.Child(path);
                    if (symbol != null) return new SymbolNode(symbol);
                    if (m_BareWordsAreText) return new ConstantNode(path) { IsBareWord = true };
                    throw new ExpressionException("Unknown symbol '" + path + "'.");
                }
                throw Error("Unexpected '" + c + "'");
            }

            private ExpressionNode Binary(string op, ExpressionNode left, ExpressionNode right)
            {
                if (left.Kind != ExpressionKind.Condition || right.Kind != ExpressionKind.Condition) throw Error("'" + op + "' needs conditions");
                return new BinaryNode(" " + op + " ", left, right, ExpressionKind.Condition);
            }

            private ExpressionNode Arithmetic(string op, ExpressionNode left, ExpressionNode right)
            {
                if (left.Kind != ExpressionKind.Number || right.Kind != ExpressionKind.Number) throw Error("'" + op + "' needs numbers");
                return new BinaryNode(op, left, right, ExpressionKind.Number);
            }

            private bool Take(string token)
            {
                SkipBlanks();
                if (string.CompareOrdinal(m_Text, m_Pos, token, 0, token.Length) != 0) return false;
                m_Pos += token.Length;
                return true;
            }

            private bool TakeWord(string word)
            {
                SkipBlanks();
                var end = m_Pos + word.Length;
                if (end > m_Text.Length || string.Compare(m_Text, m_Pos, word, 0, word.Length, StringComparison.OrdinalIgnoreCase) != 0) return false;
                if (end < m_Text.Length && (char.IsLetterOrDigit(m_Text[end]) || m_Text[end] == '.')) return false;
                m_Pos = end;
                return true;
            }

            private void SkipBlanks()
            {
                while (m_Pos < m_Text.Length && char.IsWhiteSpace(m_Text[m_Pos])) m_Pos++;
            }

            private ExpressionException Error(string what)
            {
                return new ExpressionException(string.Format(CultureInfo.InvariantCulture, "Syntax error at position {0}: {1}.", m_Pos + 1, what));
            }
        }
    }

    public sealed class ConstantNode : ExpressionNode
    {
        public ConstantNode(object value) { Value = value; }
        public object Value { get; private set; }
        /// <summary>A word that named no symbol and stands for itself (an enumerated text value).</summary>
        public bool IsBareWord { get; set; }
        public override ExpressionKind Kind { get { return Value is double ? ExpressionKind.Number : ExpressionKind.Text; } }

        public override string Format(CultureInfo culture)
        {
            if (Value is double) return ((double)Value).ToString("R", culture);
            return IsBareWord ? (string)Value : "\"" + Value + "\"";
        }
    }

    public sealed class SymbolNode : ExpressionNode
    {
        public SymbolNode(ISymbol symbol) { Symbol = symbol; }
        public ISymbol Symbol { get; private set; }
        public override ExpressionKind Kind
        {
            get { return Symbol is INumericProperty || Symbol is INumericParameter ? ExpressionKind.Number : ExpressionKind.Text; }
        }
        public override string Format(CultureInfo culture) { return Symbol.Path; }
    }

    public sealed class UnaryNode : ExpressionNode
    {
        private readonly string m_Op;
        private readonly ExpressionNode m_Operand;
        private readonly ExpressionKind m_Kind;
        public UnaryNode(string op, ExpressionNode operand, ExpressionKind kind) { m_Op = op; m_Operand = operand; m_Kind = kind; }
        public override ExpressionKind Kind { get { return m_Kind; } }
        public override string Format(CultureInfo culture)
        {
            return m_Op == "(" ? "(" + m_Operand.Format(culture) + ")" : m_Op + m_Operand.Format(culture);
        }
    }

    public sealed class BinaryNode : ExpressionNode
    {
        private readonly string m_Op;
        private readonly ExpressionNode m_Left, m_Right;
        private readonly ExpressionKind m_Kind;
        public BinaryNode(string op, ExpressionNode left, ExpressionNode right, ExpressionKind kind) { m_Op = op; m_Left = left; m_Right = right; m_Kind = kind; }
        public override ExpressionKind Kind { get { return m_Kind; } }
        public override string Format(CultureInfo culture)
        {
            var op = m_Op.Trim();
            return m_Left.Format(culture) + " " + op + " " + m_Right.Format(culture);
        }
    }
}
