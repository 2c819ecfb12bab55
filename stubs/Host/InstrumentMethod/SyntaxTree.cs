// Stand-in for the host's instrument-method model (Dionex.Chromeleon.InstrumentMethod.Implementation):
// the method's syntax tree over an instrument's symbol table, with the rules of where each node may
// stand, and MethodFactory, which creates methods and reads and writes their text form.
namespace Dionex.Chromeleon.InstrumentMethod.Implementation
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using Dionex.Chromeleon.Common.DataTypes;
    using Dionex.Chromeleon.Common.Symbols.Expressions;
    using Dionex.Chromeleon.Common.Symbols.Interfaces;
    using Dionex.Chromeleon.InstrumentMethod.Interfaces;

    public static class MethodFactory
    {
        public static IMethod CreateMethod(ISymbolTable symbolTable, MethodType type)
        {
            return new MethodNode(symbolTable, type);
        }

        /// <summary>Reads a method from its text form (see <see cref="MethodText"/>).</summary>
        public static IMethod ReadMethod(string text, ISymbolTable symbolTable)
        {
            return MethodText.Read(text, symbolTable);
        }

        public static string WriteMethod(IMethod method)
        {
            return MethodText.Write((MethodNode)method);
        }
    }

    internal sealed class StageDefinition : IStageDefinition
    {
        public StageDefinition(string name, bool isTimeTableSection) { Name = name; IsTimeTableSection = isTimeTableSection; }
        public string Name { get; private set; }
        public bool IsTimeTableSection { get; private set; }

        /// <summary>The stages of each method type, in the order in which they run.</summary>
        public static StageDefinition[] Of(MethodType type)
        {
            if (type == MethodType.SeparationMethod)
            {
                return new[] { "InstrumentSetup", "Equilibration", "InjectPreparation", "Inject", "StartRun", "Run", "StopRun", "PostRun" }
                    .Select(name => new StageDefinition(name, name == "Run")).ToArray();
            }
            return Enum.GetNames(typeof(OnlineControlStage))
                .Select(name => new StageDefinition(name, name == OnlineControlStage.TimeTableCommands.ToString())).ToArray();
        }
    }

    public abstract class SyntaxNode : ISyntaxNode
    {
        private string m_Comment = string.Empty;

        internal SyntaxNode(MethodNode method)
        {
            Method = method ?? (MethodNode)this;
            Children = new NodeCollection(this);
        }

        internal MethodNode Method { get; private set; }
        public abstract NodeType NodeType { get; }
        public ISyntaxNode Parent { get; internal set; }
        public ISyntaxNodeCollection Children { get; private set; }
        internal NodeCollection ChildNodes { get { return (NodeCollection)Children; } }

        public string Comment
        {
            get { return m_Comment; }
            set { m_Comment = value ?? string.Empty; }
        }

        /// <summary>The node's line in the method text, without its comment.</summary>
        public abstract string DisplayName { get; }

        public bool HasError
        {
            get
            {
                var errors = new List<SyntaxNodeError>();
                GetErrors(errors);
                return errors.Count > 0;
            }
        }

        /// <summary>Adds the node's own errors (not those of its children).</summary>
        public virtual void GetErrors(List<SyntaxNodeError> errors)
        {
        }

        public void Remove()
        {
            if (Parent == null) throw new SemanticException("'" + DisplayName + "' is not part of a method.");
            var siblings = ((SyntaxNode)Parent).ChildNodes;
            siblings.RemoveAt(siblings.IndexOf(this));
        }

        /// <summary>Throws when <paramref name="child"/> may not stand at <paramref name="index"/> among the children.</summary>
        internal virtual void CheckChild(SyntaxNode child, int index)
        {
            throw new SemanticException("'" + DisplayName + "' cannot hold '" + child.DisplayName + "'.");
        }

        internal IEnumerable<SyntaxNode> DescendantsAndSelf()
        {
            yield return this;
            foreach (var node in ChildNodes.Cast<SyntaxNode>().SelectMany(child => child.DescendantsAndSelf()))
            {
                yield return node;
            }
        }

        public override string ToString()
        {
            return DisplayName;
        }

        internal static void AddError(List<SyntaxNodeError> errors, SyntaxNodeProperty property, IValueExpression expression)
        {
            if (expression != null && expression.ValueError != null)
            {
                errors.Add(new SyntaxNodeError(property, expression.ValueError.Message));
            }
        }
    }

    internal sealed class NodeCollection : ISyntaxNodeCollection
    {
        private readonly SyntaxNode m_Owner;
        private readonly List<SyntaxNode> m_Nodes = new List<SyntaxNode>();

        public NodeCollection(SyntaxNode owner) { m_Owner = owner; }

        public int Count { get { return m_Nodes.Count; } }
        public ISyntaxNode this[int index] { get { return m_Nodes[index]; } }
        public int IndexOf(SyntaxNode node) { return m_Nodes.IndexOf(node); }

        public void Add(ISyntaxNode node) { Insert(m_Nodes.Count, node); }

        public void Insert(int index, ISyntaxNode node)
        {
            var child = node as SyntaxNode;
            if (child == null) throw new ArgumentNullException("node");
            if (index < 0 || index > m_Nodes.Count) throw new ArgumentOutOfRangeException("index");
            if (child.Method != m_Owner.Method) throw new SemanticException("'" + child.DisplayName + "' belongs to another method.");
            if (child.Parent != null) throw new SemanticException("'" + child.DisplayName + "' is already part of the method.");
            m_Owner.CheckChild(child, index);
            m_Nodes.Insert(index, child);
            child.Parent = m_Owner;
        }

        public void RemoveAt(int index)
        {
            var child = m_Nodes[index];
            m_Nodes.RemoveAt(index);
            child.Parent = null;
        }

        public IEnumerator<ISyntaxNode> GetEnumerator() { return m_Nodes.Cast<ISyntaxNode>().ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public sealed class MethodNode : SyntaxNode, IMethod
    {
        private ISymbolTable m_SymbolTable;

        internal MethodNode(ISymbolTable symbolTable, MethodType type)
            : base(null)
        {
            if (symbolTable == null) throw new ArgumentNullException("symbolTable");
            m_SymbolTable = symbolTable;
            Type = type;
            MethodData = new MethodDataCollection();
        }

        public override NodeType NodeType { get { return NodeType.Method; } }
        public MethodType Type { get; private set; }
        public IMethodDataCollection MethodData { get; private set; }
        public event EventHandler SymbolTableChanged;
        public override string DisplayName { get { return "Method " + Type; } }

        /// <summary>A new table resolves every symbol step and expression again by its path.</summary>
        public ISymbolTable SymbolTable
        {
            get { return m_SymbolTable; }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                if (value == m_SymbolTable) return;
                m_SymbolTable = value;
                foreach (var node in DescendantsAndSelf().OfType<ISymbolResolving>().ToList())
                {
                    node.Resolve();
                }
                var handler = SymbolTableChanged;
                if (handler != null) handler(this, EventArgs.Empty);
            }
        }

        internal override void CheckChild(SyntaxNode child, int index)
        {
            var stage = child as StageNode;
            if (stage == null) base.CheckChild(child, index);
            if (ChildNodes.Cast<StageNode>().Any(other => other.Definition.Name == stage.Definition.Name))
            {
                throw new SemanticException("The method already has the stage '" + stage.Definition.Name + "'.");
            }
            var order = Array.FindIndex(StageDefinition.Of(Type), definition => definition.Name == stage.Definition.Name);
            if ((index > 0 && StageOrder((StageNode)ChildNodes[index - 1]) > order) || (index < ChildNodes.Count && StageOrder((StageNode)ChildNodes[index]) < order))
            {
                throw new SemanticException("The stage '" + stage.Definition.Name + "' cannot stand there: stages keep the order in which they run.");
            }
        }

        private int StageOrder(StageNode stage)
        {
            return Array.FindIndex(StageDefinition.Of(Type), definition => definition.Name == stage.Definition.Name);
        }

        public IStageNode GetStage(string name, bool create, SyntaxNodeEditContext editContext)
        {
            var stage = ChildNodes.Cast<StageNode>().FirstOrDefault(node => node.Definition.Name == name);
            if (stage != null || !create) return stage;
            var definition = StageDefinition.Of(Type).FirstOrDefault(d => d.Name == name);
            if (definition == null) throw new SemanticException("A " + Type + " has no stage '" + name + "'.");
            stage = new StageNode(this, definition);
            var index = ChildNodes.Cast<StageNode>().Count(other => StageOrder(other) < StageOrder(stage));
            ChildNodes.Insert(index, stage);
            stage.GetOrCreateTimeStepNode(definition.IsTimeTableSection ? MethodTime.FromMinutes(0) : MethodTime.Initial, true, editContext);
            return stage;
        }

        public ITimeStepNode CreateTimeStep(MethodTime time)
        {
            if (!time.IsValid) throw new SemanticException("A time step needs a valid time.");
            return new TimeStepNode(this, time);
        }

        public ISymbolStepNode CreateSymbolStep(string symbolPath)
        {
            return CreateSymbolStep(symbolPath == null ? null : m_SymbolTable.Child(symbolPath));
        }

        /// <summary>Null for a symbol that is not there; a step of another symbol than a property or command stays unresolved.</summary>
        public ISymbolStepNode CreateSymbolStep(ISymbol symbol)
        {
            if (symbol is IProperty) return new PropertyStepNode(this, symbol);
            if (symbol is ICommand) return new CommandStepNode(this, symbol);
            return symbol == null ? null : new UnresolvedStepNode(this, symbol.Path);
        }

        public ICommentNode CreateComment()
        {
            return new CommentNode(this);
        }

        public IIfBlockNode CreateIfBlock()
        {
            var block = new IfBlockNode(this);
            block.Children.Add(CreateConditional(NodeType.If));
            return block;
        }

        public ISyntaxNode CreateConditional(NodeType nodeType)
        {
            switch (nodeType)
            {
                case NodeType.IfBlock: return CreateIfBlock();
                case NodeType.If: return new IfNode(this);
                case NodeType.ElseIf: return new ElseIfNode(this);
                case NodeType.While: return new WhileNode(this);
                case NodeType.Trigger: return new TriggerNode(this);
                case NodeType.Else: return new ElseNode(this);
                default: throw new ArgumentException("Not a conditional node type", "nodeType");
            }
        }
    }

    /// <summary>A node that looks its symbols up by path, again when the method's symbol table changes.</summary>
    internal interface ISymbolResolving
    {
        void Resolve();
    }

    public sealed class StageNode : SyntaxNode, IStageNode
    {
        internal StageNode(MethodNode method, StageDefinition definition) : base(method) { Definition = definition; }

        public override NodeType NodeType { get { return NodeType.Stage; } }
        public IStageDefinition Definition { get; private set; }
        public override string DisplayName { get { return "Stage " + Definition.Name; } }

        /// <summary>The time of the first time step: a time table starts there.</summary>
        public MethodTime Time
        {
            get { return ChildNodes.Count == 0 ? MethodTime.Initial : ((TimeStepNode)ChildNodes[0]).Time; }
            set
            {
                if (!Definition.IsTimeTableSection) throw new SemanticException("The stage '" + Definition.Name + "' is no time table; its time is fixed.");
                if (!value.IsValid || value.IsInitial) throw new SemanticException("A time table starts at a time in minutes.");
                var shift = value.Minutes - Time.Minutes;
                foreach (var step in ChildNodes.Cast<TimeStepNode>().Where(step => !step.Time.IsInitial))
                {
                    step.SetTime(MethodTime.FromMinutes(step.Time.Minutes + shift));
                }
            }
        }

        public MethodTime Duration
        {
            get
            {
                var times = ChildNodes.Cast<TimeStepNode>().Where(step => !step.Time.IsInitial).Select(step => step.Time.Minutes).ToList();
                return MethodTime.FromMinutes(times.Count == 0 ? 0 : times.Max() - times.Min());
            }
        }

        public ITimeStepNode GetOrCreateTimeStepNode(MethodTime time, bool create, SyntaxNodeEditContext editContext)
        {
            var step = ChildNodes.Cast<TimeStepNode>().FirstOrDefault(node => node.Time.Equals(time));
            if (step != null || !create) return step;
            step = new TimeStepNode(Method, time);
            ChildNodes.Insert(ChildNodes.Cast<TimeStepNode>().Count(node => node.Time.CompareTo(time) < 0), step);
            return step;
        }

        internal override void CheckChild(SyntaxNode child, int index)
        {
            var step = child as TimeStepNode;
            if (step == null) base.CheckChild(child, index);
            CheckTime(step.Time, index, index);
        }

        /// <summary>Times in a stage are unique and ascending; only a time table has times other than Initial.</summary>
        internal void CheckTime(MethodTime time, int before, int after)
        {
            if (!Definition.IsTimeTableSection && !time.IsInitial)
            {
                throw new SemanticException("The stage '" + Definition.Name + "' is no time table: its steps run at Initial.");
            }
            if ((before > 0 && ((TimeStepNode)ChildNodes[before - 1]).Time.CompareTo(time) >= 0)
                || (after < ChildNodes.Count && ((TimeStepNode)ChildNodes[after]).Time.CompareTo(time) <= 0))
            {
                throw new SemanticException("Time " + time + " breaks the ascending order of the times in '" + Definition.Name + "'.");
            }
        }
    }

    /// <summary>A node that holds steps: a time step and the bodies of if, else-if, else, while and trigger.</summary>
    public abstract class StepContainerNode : SyntaxNode
    {
        internal StepContainerNode(MethodNode method) : base(method) { }

        internal override void CheckChild(SyntaxNode child, int index)
        {
            if (!(child is IStepNode) || child is IIfNode || child is IElseIfNode || child is IElseNode)
            {
                base.CheckChild(child, index);
            }
        }
    }

    public sealed class TimeStepNode : StepContainerNode, ITimeStepNode
    {
        private MethodTime m_Time;

        internal TimeStepNode(MethodNode method, MethodTime time) : base(method) { m_Time = time; }

        public override NodeType NodeType { get { return NodeType.TimeStep; } }
        public override string DisplayName { get { return m_Time.ToString(); } }

        public MethodTime Time
        {
            get { return m_Time; }
            set
            {
                if (!value.IsValid) throw new SemanticException("A time step needs a valid time.");
                var stage = Parent as StageNode;
                if (stage != null)
                {
                    var index = stage.ChildNodes.IndexOf(this);
                    stage.CheckTime(value, index, index + 1);
                }
                m_Time = value;
            }
        }

        internal void SetTime(MethodTime time) { m_Time = time; }
    }

    public sealed class PropertyStepNode : StepLeafNode, IPropertyStepNode
    {
        internal PropertyStepNode(MethodNode method, ISymbol symbol)
            : base(method, symbol)
        {
            ValueExpression = new ValueExpression(method, ExpressionKindOf(symbol), () => TypeOf(Symbol));
        }

        public override NodeType NodeType { get { return NodeType.PropertyStep; } }
        public IValueExpression ValueExpression { get; private set; }
        public override string DisplayName { get { return Symbol.Path + " = " + ValueExpression.Format(ExpressionFormatOptions.None); } }

        public override void GetErrors(List<SyntaxNodeError> errors)
        {
            base.GetErrors(errors);
            AddError(errors, SyntaxNodeProperty.Expression, ValueExpression);
        }

        public override void Resolve()
        {
            base.Resolve();
            ((ValueExpression)ValueExpression).Resolve();
        }
    }

    public sealed class CommandStepNode : StepLeafNode, ICommandStepNode
    {
        internal CommandStepNode(MethodNode method, ISymbol symbol)
            : base(method, symbol)
        {
            StepParameters = new CommandParameterCollection(method, () => Symbol.Children.Cast<ISymbol>());
        }

        public override NodeType NodeType { get { return NodeType.CommandStep; } }
        public ICommandStepParameterCollection StepParameters { get; private set; }
        public IValueExpression ParameterListExpression { get { return StepParameters.Expression; } }

        public override string DisplayName
        {
            get
            {
                var parameters = ParameterListExpression.Format(ExpressionFormatOptions.None);
                return parameters.Length == 0 ? Symbol.Path : Symbol.Path + " " + parameters;
            }
        }

        public void Parse(string parameters, bool localized)
        {
            ParameterListExpression.Parse(parameters, localized ? ExpressionParseOptions.Localized : ExpressionParseOptions.None);
        }

        public override void GetErrors(List<SyntaxNodeError> errors)
        {
            base.GetErrors(errors);
            AddError(errors, SyntaxNodeProperty.StepParameter, ParameterListExpression);
        }

        public override void Resolve()
        {
            base.Resolve();
            ((CommandParameterCollection)StepParameters).Resolve();
        }
    }

    /// <summary>A step of one symbol; it holds no other steps.</summary>
    public abstract class StepLeafNode : SyntaxNode, ISymbolStepNode, ISymbolResolving
    {
        private readonly string m_Path;
        private bool m_Missing;

        internal StepLeafNode(MethodNode method, ISymbol symbol)
            : base(method)
        {
            Symbol = symbol;
            m_Path = symbol.Path;
        }

        public ISymbol Symbol { get; private set; }

        public override void GetErrors(List<SyntaxNodeError> errors)
        {
            if (m_Missing) errors.Add(new SyntaxNodeError(SyntaxNodeProperty.ScriptElement, "The instrument has no symbol '" + m_Path + "'."));
        }

        public virtual void Resolve()
        {
            var symbol = Method.SymbolTable.Child(m_Path);
            m_Missing = symbol == null || symbol.GetType() != Symbol.GetType() && (symbol is IProperty) != (Symbol is IProperty);
            if (!m_Missing) Symbol = symbol;
        }

        internal static ExpressionKind ExpressionKindOf(ISymbol symbol)
        {
            return symbol is INumericProperty || symbol is INumericParameter ? ExpressionKind.Number : ExpressionKind.Text;
        }

        internal static IType TypeOf(ISymbol symbol)
        {
            if (symbol is INumericProperty) return ((INumericProperty)symbol).TypeNumeric;
            if (symbol is INumericParameter) return ((INumericParameter)symbol).TypeNumeric;
            if (symbol is IProperty) return ((IProperty)symbol).ValueType;
            return symbol is IParameter ? ((IParameter)symbol).ValueType : null;
        }
    }

    public sealed class UnresolvedStepNode : SyntaxNode, IUnresolvedStepNode
    {
        internal UnresolvedStepNode(MethodNode method, string text) : base(method) { Text = text; }

        public override NodeType NodeType { get { return NodeType.UnresolvedStep; } }
        public string Text { get; private set; }
        public ISymbol Symbol { get { return null; } }
        public override string DisplayName { get { return Text; } }

        public override void GetErrors(List<SyntaxNodeError> errors)
        {
            errors.Add(new SyntaxNodeError(SyntaxNodeProperty.ScriptElement, "'" + Text + "' is no property or command of the instrument."));
        }
    }

    public sealed class CommentNode : SyntaxNode, ICommentNode
    {
        internal CommentNode(MethodNode method) : base(method) { }
        public override NodeType NodeType { get { return NodeType.Comment; } }
        public override string DisplayName { get { return "# " + Comment; } }
    }

    public sealed class IfBlockNode : SyntaxNode, IIfBlockNode
    {
        internal IfBlockNode(MethodNode method) : base(method) { }
        public override NodeType NodeType { get { return NodeType.IfBlock; } }
        public override string DisplayName { get { return "If block"; } }

        /// <summary>One If first, then any ElseIf, and at most one Else, last.</summary>
        internal override void CheckChild(SyntaxNode child, int index)
        {
            var kinds = ChildNodes.Cast<SyntaxNode>().Select(node => node.NodeType).ToList();
            kinds.Insert(index, child.NodeType);
            var valid = kinds[0] == NodeType.If && kinds.Skip(1).All(kind => kind == NodeType.ElseIf || kind == NodeType.Else)
                && kinds.IndexOf(NodeType.Else) is int elseIndex && (elseIndex < 0 || elseIndex == kinds.Count - 1)
                && kinds.Count(kind => kind == NodeType.If) == 1;
            if (!valid) throw new SemanticException("An if block holds one If, then ElseIf branches, and an Else last.");
        }
    }

    /// <summary>A branch or loop with a condition: If, ElseIf, While, Trigger.</summary>
    public abstract class ConditionNode : StepContainerNode, IConditionNode
    {
        private readonly NodeType m_NodeType;

        internal ConditionNode(MethodNode method, NodeType nodeType)
            : base(method)
        {
            m_NodeType = nodeType;
            ConditionExpression = new ValueExpression(method, ExpressionKind.Condition, () => null);
        }

        public override NodeType NodeType { get { return m_NodeType; } }
        public IValueExpression ConditionExpression { get; private set; }
        public override string DisplayName { get { return m_NodeType + " " + ConditionExpression.Format(ExpressionFormatOptions.None); } }

        public override void GetErrors(List<SyntaxNodeError> errors)
        {
            AddError(errors, SyntaxNodeProperty.Expression, ConditionExpression);
        }
    }

    public sealed class IfNode : ConditionNode, IIfNode
    {
        internal IfNode(MethodNode method) : base(method, NodeType.If) { }
    }

    public sealed class ElseIfNode : ConditionNode, IElseIfNode
    {
        internal ElseIfNode(MethodNode method) : base(method, NodeType.ElseIf) { }
    }

    public sealed class WhileNode : ConditionNode, IWhileNode
    {
        internal WhileNode(MethodNode method) : base(method, NodeType.While) { }
    }

    public sealed class TriggerNode : ConditionNode, ITriggerNode
    {
        internal TriggerNode(MethodNode method)
            : base(method, NodeType.Trigger)
        {
            StepParameters = new CommandParameterCollection(method, ConditionExpression);
        }

        public ICommandStepParameterCollection StepParameters { get; private set; }
    }

    public sealed class ElseNode : StepContainerNode, IElseNode
    {
        internal ElseNode(MethodNode method) : base(method) { }
        public override NodeType NodeType { get { return NodeType.Else; } }
        public override string DisplayName { get { return "Else"; } }
    }

    public sealed class CommandStepParameter : ICommandStepParameter
    {
        internal CommandStepParameter(ISymbol symbol, ValueExpression expression) { Symbol = symbol; Expression = expression; }
        public ISymbol Symbol { get; internal set; }
        public IValueExpression Expression { get; private set; }
    }

    /// <summary>The parameters of a command (one per parameter symbol) and the expression of the whole list.</summary>
    public sealed class CommandParameterCollection : ICommandStepParameterCollection
    {
        private readonly List<CommandStepParameter> m_Parameters = new List<CommandStepParameter>();
        private readonly MethodNode m_Method;
        private readonly Func<IEnumerable<ISymbol>> m_Symbols;

        internal CommandParameterCollection(MethodNode method, Func<IEnumerable<ISymbol>> symbols)
        {
            m_Method = method;
            m_Symbols = symbols;
            Expression = new ParameterListExpression(this);
            Resolve();
        }

        /// <summary>A trigger: no parameters; its list expression is its condition.</summary>
        internal CommandParameterCollection(MethodNode method, IValueExpression condition)
        {
            m_Method = method;
            Expression = condition;
        }

        public IValueExpression Expression { get; private set; }
        internal IList<CommandStepParameter> Parameters { get { return m_Parameters; } }

        internal void Resolve()
        {
            if (m_Symbols == null) return;
            var symbols = m_Symbols().Where(symbol => symbol is IParameter).ToList();
            var old = m_Parameters.ToList();
            m_Parameters.Clear();
            foreach (var symbol in symbols)
            {
                var parameter = old.FirstOrDefault(p => string.Equals(p.Symbol.Name, symbol.Name, StringComparison.OrdinalIgnoreCase));
                if (parameter == null)
                {
                    CommandStepParameter created = null;
                    parameter = created = new CommandStepParameter(symbol, new ValueExpression(m_Method, StepLeafNode.ExpressionKindOf(symbol), () => StepLeafNode.TypeOf(created.Symbol)));
                }
                parameter.Symbol = symbol;
                ((ValueExpression)parameter.Expression).Resolve();
                m_Parameters.Add(parameter);
            }
        }

        public IEnumerator<ICommandStepParameter> GetEnumerator() { return m_Parameters.Cast<ICommandStepParameter>().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>"Name = value" pairs of a command's parameters, separated by the list separator.</summary>
    internal sealed class ParameterListExpression : IValueExpression
    {
        private readonly CommandParameterCollection m_Owner;

        public ParameterListExpression(CommandParameterCollection owner) { m_Owner = owner; }

        public IType ResultType { get { return null; } }
        public double? ValueAsConstantDouble { get { return null; } set { throw new ArgumentException("A parameter list has no single value."); } }
        public string ValueAsConstantString { get { return null; } set { throw new ArgumentException("A parameter list has no single value."); } }

        public ExpressionException ValueError
        {
            get
            {
                foreach (var parameter in m_Owner.Parameters)
                {
                    var expression = (ValueExpression)parameter.Expression;
                    if (expression.IsEmpty && ((IParameter)parameter.Symbol).Required)
                    {
                        return new ExpressionException("The parameter '" + parameter.Symbol.Name + "' needs a value.");
                    }
                    if (expression.ValueError != null)
                    {
                        return new ExpressionException(parameter.Symbol.Name + ": " + expression.ValueError.Message);
                    }
                }
                return null;
            }
        }

        public void Parse(string text, ExpressionParseOptions options)
        {
            var values = Match(text, (options & ExpressionParseOptions.Localized) != 0 ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture);
            // Checked as a whole first, so that a bad value changes none of the parameters.
            var parsed = values.ToDictionary(pair => pair.Key, pair => ((ValueExpression)pair.Key.Expression).Check(pair.Value, options));
            foreach (var parameter in m_Owner.Parameters)
            {
                ((ValueExpression)parameter.Expression).Set(parsed.ContainsKey(parameter) ? parsed[parameter] : null);
            }
        }

        /// <summary>Takes the list as it stands in a method file; false when it names parameters the command lacks.</summary>
        internal bool Load(string text)
        {
            Dictionary<CommandStepParameter, string> values;
            try
            {
                values = Match(text, CultureInfo.InvariantCulture);
            }
            catch (ExpressionException)
            {
                return false;
            }
            foreach (var pair in values)
            {
                ((ValueExpression)pair.Key.Expression).Load(pair.Value);
            }
            return true;
        }

        private Dictionary<CommandStepParameter, string> Match(string text, CultureInfo culture)
        {
            var values = new Dictionary<CommandStepParameter, string>();
            var position = 0;
            foreach (var part in MethodText.SplitOutsideQuotes(text ?? string.Empty, culture.TextInfo.ListSeparator).Where(p => p.Trim().Length > 0))
            {
                var equals = MethodText.IndexOutsideQuotes(part, "=");
                CommandStepParameter parameter;
                if (equals < 0)
                {
                    if (position >= m_Owner.Parameters.Count) throw new ExpressionException("Too many parameters: '" + part.Trim() + "'.");
                    parameter = m_Owner.Parameters[position++];
                }
                else
                {
                    var name = part.Substring(0, equals).Trim();
                    parameter = m_Owner.Parameters.FirstOrDefault(p => string.Equals(p.Symbol.Name, name, StringComparison.OrdinalIgnoreCase));
                    if (parameter == null) throw new ExpressionException("The command has no parameter '" + name + "'.");
                }
                values[parameter] = (equals < 0 ? part : part.Substring(equals + 1)).Trim();
            }
            return values;
        }

        public string Format(ExpressionFormatOptions options)
        {
            return string.Join(", ", m_Owner.Parameters.Where(p => !((ValueExpression)p.Expression).IsEmpty)
                .Select(p => p.Symbol.Name + "=" + p.Expression.Format(options)));
        }
    }

    /// <summary>
    /// A value expression: text, its parse, and the check of its value against the type where it stands
    /// (a property's or parameter's type, or a condition).
    /// </summary>
    public sealed class ValueExpression : IValueExpression
    {
        private readonly MethodNode m_Method;
        private readonly ExpressionKind m_Kind;
        private readonly Func<IType> m_Type;
        private string m_Text;
        private ExpressionNode m_Node;
        private ExpressionException m_ParseError;

        internal ValueExpression(MethodNode method, ExpressionKind kind, Func<IType> type)
        {
            m_Method = method;
            m_Kind = kind;
            m_Type = type;
        }

        public IType ResultType { get { return m_Type(); } }
        internal bool IsEmpty { get { return m_Text == null; } }

        public ExpressionException ValueError
        {
            get { return m_Text == null ? null : m_ParseError ?? Validate(m_Node); }
        }

        public void Parse(string text, ExpressionParseOptions options)
        {
            Set(Check(text, options));
        }

        /// <summary>Parses and checks the text; throws ExpressionException with the validation error.</summary>
        internal ExpressionNode Check(string text, ExpressionParseOptions options)
        {
            var node = ExpressionNode.Parse(text, m_Method.SymbolTable, (options & ExpressionParseOptions.Localized) != 0, m_Kind == ExpressionKind.Text);
            var error = Validate(node);
            if (error != null) throw error;
            return node;
        }

        internal void Set(ExpressionNode node)
        {
            m_Node = node;
            m_Text = node == null ? null : node.Format(CultureInfo.InvariantCulture);
            m_ParseError = null;
        }

        /// <summary>Takes text as it stands in a method file, keeping what is wrong with it as its error.</summary>
        internal void Load(string text)
        {
            m_Text = text;
            Resolve();
        }

        internal void Resolve()
        {
            if (m_Text == null) return;
            try
            {
                m_Node = ExpressionNode.Parse(m_Text, m_Method.SymbolTable, false, m_Kind == ExpressionKind.Text);
                m_ParseError = null;
            }
            catch (ExpressionException ex)
            {
                m_Node = null;
                m_ParseError = ex;
            }
        }

        public string Format(ExpressionFormatOptions options)
        {
            if (m_Node == null) return m_Text ?? string.Empty;
            return m_Node.Format((options & ExpressionFormatOptions.Localized) != 0 ? CultureInfo.CurrentCulture : CultureInfo.InvariantCulture);
        }

        public double? ValueAsConstantDouble
        {
            get
            {
                var constant = m_Node as ConstantNode;
                return constant != null && constant.Value is double ? (double?)constant.Value : null;
            }
            set
            {
                if (m_Kind != ExpressionKind.Number) throw new ArgumentException("The value here is no number.");
                SetConstant(value.HasValue ? new ConstantNode(value.Value) : null);
            }
        }

        public string ValueAsConstantString
        {
            get
            {
                var constant = m_Node as ConstantNode;
                return constant != null ? constant.Value as string : null;
            }
            set
            {
                if (m_Kind != ExpressionKind.Text) throw new ArgumentException("The value here is no text.");
                SetConstant(value != null ? new ConstantNode(value) : null);
            }
        }

        private void SetConstant(ConstantNode node)
        {
            var error = node == null ? null : Validate(node);
            if (error != null) throw new ArgumentException(error.Message);
            Set(node);
        }

        private ExpressionException Validate(ExpressionNode node)
        {
            if (node.Kind != m_Kind)
            {
                return new ExpressionException(m_Kind == ExpressionKind.Condition ? "A condition is expected." : "A " + (m_Kind == ExpressionKind.Number ? "number" : "text") + " is expected.");
            }
            var constant = node as ConstantNode;
            var type = m_Type();
            if (constant == null || type == null) return null;
            var result = type.Validate(constant.Value, null);
            return result.Success ? null : new ExpressionException(string.Format(CultureInfo.InvariantCulture, "The value {0} is not valid: {1}", node.Format(CultureInfo.InvariantCulture), result.ErrorMessage));
        }
    }
}
