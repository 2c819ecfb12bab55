// Stand-in, for as long as their own stand-ins have not landed, for the host types that the instrument
// code needs from other parts of the host: the online-control part of the instrument-method model
// (Dionex.Chromeleon.InstrumentMethod.*, Dionex.Chromeleon.Common.Symbols.Expressions; issue 9). When
// those land, theirs replace these.
namespace Dionex.Chromeleon.Common.Symbols.Expressions
{
    using System;

    [Flags]
    public enum ExpressionParseOptions { None = 0, Localized = 1 }

    public class ExpressionException : Exception
    {
        public ExpressionException(string message) : base(message) { }
    }
}

namespace Dionex.Chromeleon.InstrumentMethod.Interfaces
{
    using System.Collections.Generic;
    using Dionex.Chromeleon.Common.Symbols.Expressions;
    using Dionex.Chromeleon.Common.Symbols.Interfaces;

    public enum MethodType { SeparationMethod, OnlineControl }

    public enum SyntaxNodeEditContext { None }

    public enum OnlineControlStage { Execute }

    public interface ISyntaxNode
    {
        IList<ISyntaxNode> Children { get; }
    }

    public interface IStageNode : ISyntaxNode
    {
        string Name { get; }
    }

    public interface ITimeStepNode : ISyntaxNode { }

    /// <summary>A step on one symbol: a property to set or a command to run.</summary>
    public interface ISymbolStepNode : ISyntaxNode
    {
        ISymbol Symbol { get; }
    }

    public interface ICommandStepNode : ISymbolStepNode
    {
        /// <summary>Parameter values by name, as parsed from "Name = value" pairs.</summary>
        IDictionary<string, string> ParameterValues { get; }
        bool Localized { get; }
        void Parse(string parameters, bool localized);
    }

    public interface IValueExpression
    {
        string Text { get; }
        ExpressionParseOptions Options { get; }
        void Parse(string text, ExpressionParseOptions options);
    }

    public interface IPropertyStepNode : ISymbolStepNode
    {
        IValueExpression ValueExpression { get; }
    }

    public interface IMethod
    {
        ISymbolTable SymbolTable { get; }
        MethodType Type { get; }
        IEnumerable<IStageNode> Stages { get; }
        IStageNode GetStage(string name, bool create, SyntaxNodeEditContext editContext);
        /// <summary>A property or command step for the symbol at the path; null where no such symbol is.</summary>
        ISyntaxNode CreateSymbolStep(string symbolPath);
    }
}

namespace Dionex.Chromeleon.InstrumentMethod.Implementation
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Dionex.Chromeleon.Common.Symbols.Expressions;
    using Dionex.Chromeleon.Common.Symbols.Interfaces;
    using Dionex.Chromeleon.InstrumentMethod.Interfaces;

    public static class MethodFactory
    {
        public static IMethod CreateMethod(ISymbolTable symbolTable, MethodType methodType) => new Method(symbolTable, methodType);

        private class Node : ISyntaxNode
        {
            public IList<ISyntaxNode> Children { get; } = new List<ISyntaxNode>();
        }

        private class Stage : Node, IStageNode
        {
            public string Name { get; set; }
        }

        private class TimeStep : Node, ITimeStepNode { }

        private class CommandStep : Node, ICommandStepNode
        {
            public ISymbol Symbol { get; set; }
            public IDictionary<string, string> ParameterValues { get; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            public bool Localized { get; private set; }

            public void Parse(string parameters, bool localized)
            {
                var separator = (localized ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture).TextInfo.ListSeparator;
                ParameterValues.Clear();
                Localized = localized;
                foreach (var pair in parameters.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var equals = pair.IndexOf('=');
                    var name = equals < 0 ? string.Empty : pair.Substring(0, equals).Trim();
                    if (name.Length == 0 || Symbol.Children[name] == null)
                    {
                        throw new ExpressionException(string.Format(CultureInfo.InvariantCulture, "'{0}' is no parameter of {1}.", pair.Trim(), Symbol.Path));
                    }
                    ParameterValues[name] = pair.Substring(equals + 1).Trim();
                }
            }
        }

        private class ValueExpression : IValueExpression
        {
            public string Text { get; private set; }
            public ExpressionParseOptions Options { get; private set; }

            public void Parse(string text, ExpressionParseOptions options)
            {
                if (string.IsNullOrWhiteSpace(text))
                {
                    throw new ExpressionException("The value expression is empty.");
                }
                Text = text.Trim();
                Options = options;
            }
        }

        private class PropertyStep : Node, IPropertyStepNode
        {
            public ISymbol Symbol { get; set; }
            public IValueExpression ValueExpression { get; } = new ValueExpression();
        }

        private class Method : IMethod
        {
            private readonly List<IStageNode> m_Stages = new List<IStageNode>();

            public Method(ISymbolTable symbolTable, MethodType type)
            {
                SymbolTable = symbolTable;
                Type = type;
            }

            public ISymbolTable SymbolTable { get; }
            public MethodType Type { get; }
            public IEnumerable<IStageNode> Stages => m_Stages;

            public IStageNode GetStage(string name, bool create, SyntaxNodeEditContext editContext)
            {
                var stage = m_Stages.FirstOrDefault(s => s.Name == name);
                if (stage == null && create)
                {
                    stage = new Stage { Name = name };
                    stage.Children.Add(new TimeStep());
                    m_Stages.Add(stage);
                }
                return stage;
            }

            public ISyntaxNode CreateSymbolStep(string symbolPath)
            {
                var symbol = SymbolTable?.Child(symbolPath);
                if (symbol is IProperty) return new PropertyStep { Symbol = symbol };
                if (symbol is ICommand) return new CommandStep { Symbol = symbol };
                return null;
            }
        }
    }
}
