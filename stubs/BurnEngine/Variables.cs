// Stand-in for the Burn engine's variables: typed values (string, numeric, version), the
// [Name] formatting, escaping and the condition syntax evaluated over them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace BurnEngine
{
    internal sealed class Variables
    {
        private readonly Dictionary<string, object> m_Values = new Dictionary<string, object>(StringComparer.Ordinal);
        private readonly object m_Lock = new object();

        internal IEnumerable<KeyValuePair<string, object>> All
        {
            get { lock (m_Lock) return new List<KeyValuePair<string, object>>(m_Values); }
        }

        internal object Get(string name)
        {
            // Get finds only names that were stored through Set. Any other name gives null here
            // until something sets it, and that includes the built-in variables the real Burn
            // engine works out by itself, such as VersionNT or ProgramFilesFolder.
            lock (m_Lock) return name != null && m_Values.TryGetValue(name, out var value) ? value : null;
        }

        internal void Set(string name, object value)
        {
            lock (m_Lock)
            {
                if (value == null) m_Values.Remove(name);
                else m_Values[name] = value;
            }
        }

        internal static string ToText(object value)
        {
            return value == null ? string.Empty : value is Version v ? v.ToString() : Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>Typed from its text: a number, a version written v1.2.3, else a string.</summary>
        internal static object Parse(string text, string type)
        {
            switch ((type ?? string.Empty).ToLowerInvariant())
            {
                case "numeric": return long.Parse(text, CultureInfo.InvariantCulture);
                case "version": return ParseVersion(text);
                default: return text;
            }
        }

        internal static Version ParseVersion(string text)
        {
            if (string.IsNullOrEmpty(text)) return null;
            if (text[0] == 'v' || text[0] == 'V') text = text.Substring(1);
            var parts = text.Split('.');
            if (parts.Length < 1 || parts.Length > 4) return null;
            var numbers = new int[4];
            for (int i = 0; i < parts.Length; i++)
                if (!int.TryParse(parts[i], NumberStyles.None, CultureInfo.InvariantCulture, out numbers[i])) return null;
            return new Version(numbers[0], numbers[1], numbers[2], numbers[3]);
        }

        internal static long VersionToLong(Version v)
        {
            return ((long)(ushort)v.Major << 48) | ((long)(ushort)v.Minor << 32) | ((long)(ushort)Math.Max(v.Build, 0) << 16) | (ushort)Math.Max(v.Revision, 0);
        }

        internal static Version LongToVersion(long value)
        {
            return new Version((int)((value >> 48) & 0xffff), (int)((value >> 32) & 0xffff), (int)((value >> 16) & 0xffff), (int)(value & 0xffff));
        }

        private static readonly Regex s_Reference = new Regex(@"\[([^\[\]]+)\]");

        /// <summary>[Name] is replaced by the variable's text (empty when unset); [\[] and [\]] give the brackets.</summary>
        internal string Format(string text)
        {
            return text == null ? null : Format(text, 0);
        }

        private string Format(string text, int depth)
        {
            return s_Reference.Replace(text, match =>
            {
                string name = match.Groups[1].Value;
                if (name.Length == 2 && name[0] == '\\') return name.Substring(1);
                object value = Get(name);
                string valueText = ToText(value);
                // A string value that itself refers to variables is formatted too (a folder built from another).
                return value is string && depth < 8 ? Format(valueText, depth + 1) : valueText;
            });
        }

        internal static string Escape(string text)
        {
            var builder = new StringBuilder();
            foreach (char c in text ?? string.Empty)
                builder.Append(c == '[' ? @"[\[]" : c == ']' ? @"[\]]" : c.ToString());
            return builder.ToString();
        }

        #region Conditions

        /// <summary>
        /// Burn's condition syntax: NOT, AND, OR, parentheses, comparisons = &lt;&gt; &lt; &gt; &lt;= &gt;=
        /// and the string ones &gt;&lt; (contains), &lt;&lt; (starts with), &gt;&gt; (ends with), each with a
        /// leading ~ to ignore case; operands are variables, "strings", numbers and v1.2 versions. A variable
        /// alone is true when it is set and neither 0 nor empty.
        /// </summary>
        internal bool Evaluate(string condition)
        {
            if (string.IsNullOrWhiteSpace(condition)) return true;
            var parser = new ConditionParser(this, condition);
            bool result = parser.ParseOr();
            parser.ExpectEnd();
            return result;
        }

        private sealed class ConditionParser
        {
            private readonly Variables m_Variables;
            private readonly string m_Text;
            private int m_Position;

            internal ConditionParser(Variables variables, string text)
            {
                m_Variables = variables;
                m_Text = text;
            }

            private void SkipSpace()
            {
                while (m_Position < m_Text.Length && char.IsWhiteSpace(m_Text[m_Position])) m_Position++;
            }

            private bool TryKeyword(string keyword)
            {
                SkipSpace();
                if (string.Compare(m_Text, m_Position, keyword, 0, keyword.Length, StringComparison.Ordinal) != 0) return false;
                int end = m_Position + keyword.Length;
                if (end < m_Text.Length && (char.IsLetterOrDigit(m_Text[end]) || m_Text[end] == '_')) return false;
                m_Position = end;
                return true;
            }

            internal void ExpectEnd()
            {
                SkipSpace();
                if (m_Position < m_Text.Length) throw new FormatException($"Unexpected text in condition at {m_Position}: {m_Text}");
            }

            internal bool ParseOr()
            {
                bool value = ParseAnd();
                while (TryKeyword("OR")) value = ParseAnd() | value;
                return value;
            }

            private bool ParseAnd()
            {
                bool value = ParseNot();
                while (TryKeyword("AND")) value = ParseNot() & value;
                return value;
            }

            private bool ParseNot()
            {
                if (TryKeyword("NOT")) return !ParseNot();
                SkipSpace();
                if (m_Position < m_Text.Length && m_Text[m_Position] == '(')
                {
                    m_Position++;
                    bool inner = ParseOr();
                    SkipSpace();
                    if (m_Position >= m_Text.Length || m_Text[m_Position] != ')') throw new FormatException("Missing ) in condition: " + m_Text);
                    m_Position++;
                    return inner;
                }
                return ParseComparison();
            }

            private static readonly string[] s_Operators = { "<>", "<=", ">=", "><", "<<", ">>", "=", "<", ">" };

            private bool ParseComparison()
            {
                object left = ParseOperand();
                SkipSpace();
                bool ignoreCase = false;
                int start = m_Position;
                if (m_Position < m_Text.Length && m_Text[m_Position] == '~') { ignoreCase = true; m_Position++; }
                foreach (string op in s_Operators)
                {
                    if (string.Compare(m_Text, m_Position, op, 0, op.Length, StringComparison.Ordinal) == 0)
                    {
                        m_Position += op.Length;
                        object right = ParseOperand();
                        return Compare(left, op, right, ignoreCase);
                    }
                }
                m_Position = start;
                return IsTrue(left);
            }

            private static bool IsTrue(object value)
            {
                if (value == null) return false;
                if (value is long number) return number != 0;
                if (value is Version version) return !version.Equals(new Version(0, 0, 0, 0));
                return ((string)value).Length != 0;
            }

            private static bool Compare(object left, string op, object right, bool ignoreCase)
            {
                int order;
                if (left is Version || right is Version)
                {
                    Version l = left as Version ?? ParseVersion(ToText(left)), r = right as Version ?? ParseVersion(ToText(right));
                    if (l == null || r == null) return op == "<>";
                    order = l.CompareTo(r);
                }
                else if (TryNumber(left, out long l) && TryNumber(right, out long r))
                {
                    if (op == "><") return (l & r) != 0;
                    order = l.CompareTo(r);
                }
                else
                {
                    string ls = ToText(left), rs = ToText(right);
                    var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
                    switch (op)
                    {
                        case "><": return ls.IndexOf(rs, comparison) >= 0;
                        case "<<": return ls.StartsWith(rs, comparison);
                        case ">>": return ls.EndsWith(rs, comparison);
                    }
                    order = string.Compare(ls, rs, comparison);
                }
                switch (op)
                {
                    case "=": return order == 0;
                    case "<>": return order != 0;
                    case "<": return order < 0;
                    case ">": return order > 0;
                    case "<=": return order <= 0;
                    case ">=": return order >= 0;
                    default: return false;
                }
            }

            private static bool TryNumber(object value, out long number)
            {
                if (value is long n) { number = n; return true; }
                return long.TryParse(value as string, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out number);
            }

            private object ParseOperand()
            {
                SkipSpace();
                if (m_Position >= m_Text.Length) throw new FormatException("Missing operand in condition: " + m_Text);
                char c = m_Text[m_Position];
                if (c == '"')
                {
                    int end = m_Text.IndexOf('"', m_Position + 1);
                    if (end < 0) throw new FormatException("Unterminated string in condition: " + m_Text);
                    string literal = m_Text.Substring(m_Position + 1, end - m_Position - 1);
                    m_Position = end + 1;
                    return literal;
                }
                int start = m_Position;
                while (m_Position < m_Text.Length && (char.IsLetterOrDigit(m_Text[m_Position]) || m_Text[m_Position] == '_' || m_Text[m_Position] == '.' || m_Text[m_Position] == '-' && m_Position == start)) m_Position++;
                string token = m_Text.Substring(start, m_Position - start);
                if (token.Length == 0) throw new FormatException($"Unexpected character '{c}' in condition: {m_Text}");
                if (long.TryParse(token, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out long number)) return number;
                if ((token[0] == 'v' || token[0] == 'V') && token.Length > 1 && char.IsDigit(token[1]) && ParseVersion(token) != null) return ParseVersion(token);
                return m_Variables.Get(token);
            }
        }

        #endregion
    }
}
