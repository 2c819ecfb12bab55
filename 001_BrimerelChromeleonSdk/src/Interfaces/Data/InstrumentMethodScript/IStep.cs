/*
 * Declares a script step whose StepType decides its role: it may nest child steps, carries named
 * parameters with their validation state, can point at an instrument symbol, and holds a value
 * reachable as a double or as a string, plus a comment.
 */
using System.Collections.Generic;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript
{
    public interface IStep : IScriptElement
    {
        StepType StepType { get; }

        /// <summary>
        ///  Step list for IfBlock, If, Else, ElseIf, While
        /// </summary>
        IList<IStep> Steps { get; }

        IStepParameterList Parameters { get; }

        IValidationResult ParameterValidationState { get; }
        
        bool Disabled { get; }

        ISymbol Symbol { get;}

        double? ValueAsDouble { get; set; }

        string ValueAsString { get; set; }
        
        /// <summary>
        /// ValueIsDouble and ValueIsString tell which of the two value accessors above carries the
        /// step's value.
        /// </summary>
        bool ValueIsDouble { get; }
        
        bool ValueIsString { get; }

        string Comment { get; set; }
    }

    public interface IStepParameter
    {
        IParameter Parameter { get; }

        IExpression Expression { get; }
    }

    public interface IStepParameterList : IEnumerable<IStepParameter>
    {
        /// <summary>
        /// Looks up a step parameter by the name of its parameter.
        /// </summary>
        IStepParameter this[string parameterName] { get; }
    }
}
