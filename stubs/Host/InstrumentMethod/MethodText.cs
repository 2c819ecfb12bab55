// Stand-in for the host's instrument-method model (Dionex.Chromeleon.InstrumentMethod.Implementation):
// the plainest text form of a method, read and written here. One line per node:
//   Method SeparationMethod
//   Stage Run
//     0.000
//       Pump.Flow = 1.5            # a comment of the step
//       Pump.Purge Duration=2
//       # a comment line
//       If Pump.Pressure > 100 / ElseIf ... / Else / EndIf, While ... / EndWhile, Trigger ... / EndTrigger
//   DataBlock PlugIn <driver>/<symbol>/<data type> <base64>
//   DataBlock Binary <driver>.<item> <base64>
//   DataBlock Formatted <binary block id> <base64 of the formatted XML>
// Indentation is written for reading and ignored when read.
namespace Dionex.Chromeleon.InstrumentMethod.Implementation
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;
    using Dionex.Chromeleon.Common.DataTypes;
    using Dionex.Chromeleon.Common.Symbols.Expressions;
    using Dionex.Chromeleon.Common.Symbols.Interfaces;
    using Dionex.Chromeleon.InstrumentMethod.Interfaces;
    using Dionex.Chromeleon.InstrumentMethod.Interfaces.DataBlocks;
    using Dionex.Chromeleon.InstrumentMethod.Interfaces.FormattedData;

    internal static class MethodText
    {
        public static string Write(MethodNode method)
        {
            var text = new StringBuilder();
            text.AppendLine("Method " + method.Type);
            foreach (StageNode stage in method.Children)
            {
                WriteNode(text, stage, 0);
            }
            foreach (var block in method.MethodData)
            {
                if (block is PlugInDataBlock)
                    text.AppendLine("DataBlock PlugIn " + ((PlugInDataBlock)block).DataBlockId + " " + Convert.ToBase64String(((PlugInDataBlock)block).BinaryData));
                else if (block is IPlugInBinaryDataBlock)
                    text.AppendLine("DataBlock Binary " + block.ID + " " + Convert.ToBase64String(((IPlugInBinaryDataBlock)block).Data));
                else if (block is IFormattablePlugInDataBlock)
                    text.AppendLine("DataBlock Formatted " + ((IFormattablePlugInDataBlock)block).BinaryBlockID + " " + Convert.ToBase64String(Encoding.UTF8.GetBytes(((IFormattablePlugInDataBlock)block).FormattedXmlData)));
            }
            return text.ToString();
        }

        private static void WriteNode(StringBuilder text, SyntaxNode node, int depth)
        {
            var line = node.DisplayName;
            if (node is IfBlockNode)
            {
                foreach (SyntaxNode branch in node.Children) WriteNode(text, branch, depth);
                text.Append(' ', depth * 2).AppendLine("EndIf");
                return;
            }
            if (node.Comment.Length > 0 && !(node is CommentNode)) line += " # " + node.Comment;
            text.Append(' ', depth * 2).AppendLine(line);
            foreach (SyntaxNode child in node.Children) WriteNode(text, child, depth + 1);
            if (node is IWhileNode || node is ITriggerNode)
            {
                text.Append(' ', depth * 2).AppendLine("End" + node.NodeType);
            }
        }

        public static IMethod Read(string text, ISymbolTable symbolTable)
        {
            var lines = (text ?? string.Empty).Replace("\r\n", "\n").Split('\n');
            MethodNode method = null;
            StageNode stage = null;
            var open = new Stack<SyntaxNode>();
            for (var number = 1; number <= lines.Length; number++)
            {
                var line = lines[number - 1].Trim();
                if (line.Length == 0) continue;
                try
                {
                    if (method == null)
                    {
                        MethodType type;
                        if (!line.StartsWith("Method ", StringComparison.Ordinal) || !Enum.TryParse(line.Substring(7).Trim(), out type))
                            throw new FormatException("The text does not start with 'Method <type>'.");
                        method = new MethodNode(symbolTable, type);
                        continue;
                    }
                    var comment = string.Empty;
                    var hash = line.StartsWith("#", StringComparison.Ordinal) ? -1 : IndexOutsideQuotes(line, "#");
                    if (hash >= 0)
                    {
                        comment = line.Substring(hash + 1).Trim();
                        line = line.Substring(0, hash).Trim();
                    }
                    var keyword = line.Split(' ')[0];
                    var rest = line.Substring(keyword.Length).Trim();
                    MethodTime time;
                    if (keyword == "Stage")
                    {
                        var definition = StageDefinition.Of(method.Type).FirstOrDefault(d => d.Name == rest);
                        if (definition == null) throw new FormatException("A " + method.Type + " has no stage '" + rest + "'.");
                        stage = new StageNode(method, definition);
                        method.Children.Add(stage);
                        open.Clear();
                    }
                    else if (keyword == "DataBlock")
                    {
                        ReadDataBlock(method, rest);
                    }
                    else if (stage == null)
                    {
                        throw new FormatException("A step stands outside of a stage.");
                    }
                    else if (rest.Length == 0 && MethodTime.TryParse(keyword, out time))
                    {
                        var step = new TimeStepNode(method, time);
                        stage.Children.Add(step);
                        open.Clear();
                        open.Push(step);
                    }
                    else if (open.Count == 0)
                    {
                        throw new FormatException("A step stands before the first time.");
                    }
                    else
                    {
                        ReadStep(method, open, keyword, rest, line, comment);
                    }
                }
                catch (Exception ex) when (ex is FormatException || ex is SemanticException)
                {
                    throw new FormatException(string.Format(CultureInfo.InvariantCulture, "Line {0}: {1}", number, ex.Message), ex);
                }
            }
            if (method == null) throw new FormatException("The text holds no method.");
            if (open.Any(node => !(node is TimeStepNode))) throw new FormatException("A block is not closed at the end of the method.");
            return method;
        }

        private static void ReadStep(MethodNode method, Stack<SyntaxNode> open, string keyword, string rest, string line, string comment)
        {
            SyntaxNode node;
            switch (keyword)
            {
                case "If":
                    var block = new IfBlockNode(method);
                    open.Peek().Children.Add(block);
                    open.Push(block);
                    node = new IfNode(method);
                    break;
                case "ElseIf":
                case "Else":
                    if (open.Count < 2 || !(open.Skip(1).First() is IfBlockNode)) throw new FormatException("'" + keyword + "' without 'If'.");
                    open.Pop();
                    node = keyword == "Else" ? (SyntaxNode)new ElseNode(method) : new ElseIfNode(method);
                    break;
                case "While": node = new WhileNode(method); break;
                case "Trigger": node = new TriggerNode(method); break;
                case "EndIf":
                case "EndWhile":
                case "EndTrigger":
                    var closed = open.Pop();
                    if (keyword == "EndIf" ? !(open.Count > 0 && open.Peek() is IfBlockNode) : closed.NodeType.ToString() != keyword.Substring(3))
                        throw new FormatException("'" + keyword + "' closes no open block.");
                    if (keyword == "EndIf") open.Pop();
                    return;
                default:
                    node = line.StartsWith("#", StringComparison.Ordinal) ? ReadComment(method, line) : ReadSymbolStep(method, keyword, rest, line);
                    break;
            }
            if (node is ConditionNode) ((ValueExpression)((ConditionNode)node).ConditionExpression).Load(rest);
            if (!(node is CommentNode)) node.Comment = comment;
            open.Peek().Children.Add(node);
            if (node is ConditionNode || node is ElseNode) open.Push(node);
        }

        private static SyntaxNode ReadComment(MethodNode method, string line)
        {
            var node = new CommentNode(method);
            node.Comment = line.Substring(1).Trim();
            return node;
        }

        private static SyntaxNode ReadSymbolStep(MethodNode method, string keyword, string rest, string line)
        {
            var equals = keyword.IndexOf('=');
            var path = equals < 0 ? keyword : keyword.Substring(0, equals);
            var value = equals < 0 ? rest : keyword.Substring(equals) + " " + rest;
            var symbol = method.SymbolTable.Child(path);
            if (symbol is IProperty && value.TrimStart().StartsWith("=", StringComparison.Ordinal))
            {
                var property = new PropertyStepNode(method, symbol);
                ((ValueExpression)property.ValueExpression).Load(value.TrimStart().Substring(1).Trim());
                return property;
            }
            if (symbol is ICommand)
            {
                var command = new CommandStepNode(method, symbol);
                if (((ParameterListExpression)command.ParameterListExpression).Load(value)) return command;
            }
            return new UnresolvedStepNode(method, line);
        }

        private static void ReadDataBlock(MethodNode method, string rest)
        {
            var parts = rest.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length != 3) throw new FormatException("A data block line is 'DataBlock <kind> <id> <base64>'.");
            var data = Convert.FromBase64String(parts[2]);
            switch (parts[0])
            {
                case "PlugIn":
                    var id = parts[1].Split('/');
                    if (id.Length != 3) throw new FormatException("A plug-in block id is '<driver>/<symbol>/<data type>'.");
                    method.MethodData.SetData(new PlugInDataBlock(new DataBlockId(id[0], id[1].Length == 0 ? null : id[1], id[2]), data));
                    break;
                case "Binary":
                    method.MethodData.SetData(new BinaryDataBlock(parts[1], data));
                    break;
                case "Formatted":
                    method.MethodData.SetData(new FormattablePlugInDataBlock(parts[1], Encoding.UTF8.GetString(data)));
                    break;
                default:
                    throw new FormatException("Unknown data block kind '" + parts[0] + "'.");
            }
        }

        /// <summary>Splits at <paramref name="separator"/> where it does not stand in quotes.</summary>
        public static IEnumerable<string> SplitOutsideQuotes(string text, string separator)
        {
            var start = 0;
            int index;
            while ((index = IndexOutsideQuotes(text.Substring(start), separator)) >= 0)
            {
                yield return text.Substring(start, index);
                start += index + separator.Length;
            }
            yield return text.Substring(start);
        }

        public static int IndexOutsideQuotes(string text, string token)
        {
            var quoted = false;
            for (var i = 0; i < text.Length; i++)
            {
                if (text[i] == '"') quoted = !quoted;
                else if (!quoted && string.CompareOrdinal(text, i, token, 0, token.Length) == 0) return i;
            }
            return -1;
        }
    }
}
