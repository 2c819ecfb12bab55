/*
 * Builds new script steps: instrument steps from a symbol or a symbol path, each with an optional
 * parameter expression, and conditional, time and comment steps.
 */
namespace Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript
{
    using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;

    /// <summary>
    /// Creates the steps of a script.
    /// </summary>
    public interface IScriptElementFactory
    {
        IStep CreateStep(ISymbol symbol);
        IStep CreateStep(string symbolPath);
        IStep CreateStep(string symbolPath, string parameterExpression);
        IStep CreateStep(ISymbol symbol, string parameterExpression);
        IStep CreateConditionalStep(StepType stepType);
        ITimeStep CreateTimeStep(MethodTime time);
        IStep CreateCommentStep(string comment);
    }
}
