// Stand-in for the host's instrument-method model (Dionex.Chromeleon.InstrumentMethod.Interfaces,
// .Interfaces.DataBlocks, .Interfaces.FormattedData): the syntax tree of a method over an
// instrument's symbol table, its value expressions, validation errors and plug-in data blocks.
namespace Dionex.Chromeleon.InstrumentMethod.Interfaces
{
    using System;
    using System.Collections.Generic;
    using Dionex.Chromeleon.Common.DataTypes;
    using Dionex.Chromeleon.Common.Symbols.Expressions;
    using Dionex.Chromeleon.Common.Symbols.Interfaces;

    public enum MethodType
    {
        SeparationMethod,
        OnlineControl,
        OnlineControlMethod = OnlineControl,
    }

    /// <summary>The stages of an online-control method, in the order in which they run.</summary>
    public enum OnlineControlStage
    {
        ImmediateCommands, Execute, TimeTableCommands,
    }

    public enum NodeType
    {
        Method, Stage, TimeStep, PropertyStep, CommandStep, UnresolvedStep, Comment, IfBlock, If, ElseIf, Else, While, Trigger,
    }

    public enum SyntaxNodeProperty
    {
        BlockID, CommentText, StepParameter, Expression, Comment, ScriptElement, StepBegin, StepEnd,
    }

    public enum SyntaxNodeEditContext
    {
        None,
    }

    /// <summary>A rule of the method's structure that an edit would break.</summary>
    public class SemanticException : Exception
    {
        public SemanticException(string message) : base(message) { }
    }

    public struct SyntaxNodeError
    {
        public SyntaxNodeError(SyntaxNodeProperty property, string message) : this()
        {
            Property = property;
            Message = message;
        }

        public SyntaxNodeProperty Property { get; private set; }
        public string Message { get; private set; }
    }

    public interface ISyntaxNode
    {
        NodeType NodeType { get; }
        ISyntaxNode Parent { get; }
        ISyntaxNodeCollection Children { get; }
        string DisplayName { get; }
        string Comment { get; set; }
        bool HasError { get; }
        void GetErrors(List<SyntaxNodeError> errors);
        void Remove();
    }

    public interface ISyntaxNodeCollection : IEnumerable<ISyntaxNode>
    {
        int Count { get; }
        ISyntaxNode this[int index] { get; }
        void Add(ISyntaxNode node);
        void Insert(int index, ISyntaxNode node);
        void RemoveAt(int index);
    }

    public interface IMethodNode : ISyntaxNode { }

    public interface IStepNode : ISyntaxNode { }

    public interface IMethod : IMethodNode
    {
        MethodType Type { get; }
        ISymbolTable SymbolTable { get; set; }
        event EventHandler SymbolTableChanged;
        IMethodDataCollection MethodData { get; }
        IStageNode GetStage(string name, bool create, SyntaxNodeEditContext editContext);
        ITimeStepNode CreateTimeStep(MethodTime time);
        ISymbolStepNode CreateSymbolStep(string symbolPath);
        ISymbolStepNode CreateSymbolStep(ISymbol symbol);
        ICommentNode CreateComment();
        IIfBlockNode CreateIfBlock();
        ISyntaxNode CreateConditional(NodeType nodeType);
    }

    public interface IStageDefinition
    {
        string Name { get; }
        bool IsTimeTableSection { get; }
    }

    public interface IStageNode : ISyntaxNode
    {
        IStageDefinition Definition { get; }
        MethodTime Time { get; set; }
        MethodTime Duration { get; }
        ITimeStepNode GetOrCreateTimeStepNode(MethodTime time, bool create, SyntaxNodeEditContext editContext);
    }

    public interface ITimeStepNode : ISyntaxNode
    {
        MethodTime Time { get; set; }
    }

    public interface ISymbolStepNode : IStepNode
    {
        ISymbol Symbol { get; }
    }

    public interface ISingleExpressionStepNode : ISymbolStepNode
    {
        IValueExpression ValueExpression { get; }
    }

    public interface IPropertyStepNode : ISingleExpressionStepNode { }

    public interface ICommandStepNode : ISymbolStepNode
    {
        ICommandStepParameterCollection StepParameters { get; }
        IValueExpression ParameterListExpression { get; }
        /// <summary>Sets the parameters from "Name = value" pairs separated by the list separator.</summary>
        void Parse(string parameters, bool localized);
    }

    public interface ICommandStepParameter
    {
        ISymbol Symbol { get; }
        IValueExpression Expression { get; }
    }

    public interface ICommandStepParameterCollection : IEnumerable<ICommandStepParameter>
    {
        IValueExpression Expression { get; }
    }

    public interface IUnresolvedStepNode : ISymbolStepNode
    {
        string Text { get; }
    }

    public interface ICommentNode : IStepNode { }

    public interface IConditionNode : IStepNode
    {
        IValueExpression ConditionExpression { get; }
    }

    public interface IIfBlockNode : IStepNode { }
    public interface IIfNode : IConditionNode { }
    public interface IElseIfNode : IConditionNode { }
    public interface IElseNode : IStepNode { }
    public interface IWhileNode : IConditionNode { }

    public interface ITriggerNode : IConditionNode
    {
        ICommandStepParameterCollection StepParameters { get; }
    }

    public interface IExpression
    {
        void Parse(string text, ExpressionParseOptions options);
        string Format(ExpressionFormatOptions options);
    }

    public interface IValueExpression : IExpression
    {
        /// <summary>The type the value must have (the property's or parameter's), or null.</summary>
        IType ResultType { get; }
        /// <summary>Null while the expression is valid.</summary>
        ExpressionException ValueError { get; }
        double? ValueAsConstantDouble { get; set; }
        string ValueAsConstantString { get; set; }
    }

    public interface IMethodDataBlock
    {
        string ID { get; }
    }

    public interface IMethodDataCollection : IEnumerable<IMethodDataBlock>
    {
        /// <summary>Adds the block, or replaces the block of the same ID.</summary>
        void SetData(IMethodDataBlock block);
        bool RemoveData(IMethodDataBlock block);
    }
}

namespace Dionex.Chromeleon.InstrumentMethod.Interfaces.FormattedData
{
    public interface IFormattableMethodDataBlock : IMethodDataBlock
    {
        string TypeLongDisplayName { get; }
        string TypeShortDisplayName { get; }
        string FormattedXmlData { get; }
    }

    /// <summary>The formatted text of a legacy binary block, kept beside it.</summary>
    public interface IFormattablePlugInDataBlock : IFormattableMethodDataBlock
    {
        string BinaryBlockID { get; }
    }
}

namespace Dionex.Chromeleon.InstrumentMethod.Interfaces.DataBlocks
{
    using System;
    using Dionex.Chromeleon.InstrumentMethod.Interfaces.FormattedData;

    /// <summary>Identifies a plug-in data block: driver, the symbol it belongs to, the data type.</summary>
    public class DataBlockId
    {
        public DataBlockId(string driverId, string symbolName, string dataTypeId)
        {
            if (string.IsNullOrEmpty(driverId)) throw new ArgumentException("A data block needs a driver id.", "driverId");
            if (string.IsNullOrEmpty(dataTypeId)) throw new ArgumentException("A data block needs a data type id.", "dataTypeId");
            DriverId = driverId;
            SymbolName = symbolName;
            DataTypeId = dataTypeId;
        }

        public string DriverId { get; private set; }
        public string SymbolName { get; private set; }
        public string DataTypeId { get; private set; }

        public override string ToString()
        {
            return DriverId + "/" + SymbolName + "/" + DataTypeId;
        }
    }

    /// <summary>A block of a plug-in of the older kind: only bytes, under "driver.item".</summary>
    public interface IPlugInBinaryDataBlock : IMethodDataBlock
    {
        byte[] Data { get; set; }
    }

    public interface IPlugInDataBlock : IFormattableMethodDataBlock
    {
        DataBlockId DataBlockId { get; }
        byte[] BinaryData { get; }
    }
}
