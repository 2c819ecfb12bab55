namespace Brimerel.Chromeleon.Sdk.Interfaces.Evaluation
{
    public interface ISupportFormulaEvaluation
    {
        /// <summary>
        /// The overloads differ only in whether a peak or channel context and a parser culture are
        /// supplied.
        /// </summary>
        IReportValue Evaluate(string formula);

        IReportValue Evaluate(string formula, ParserLocalization parserLocalization);

        IReportValue Evaluate(string formula, IEvaluationContext context);

        IReportValue Evaluate(string formula, IEvaluationContext context, ParserLocalization parserLocalization);
    }

    /// <summary>
    /// Defines the localization of the parser
    /// </summary>
    public enum ParserLocalization
    {
        /// <summary>
        ///  Use invariant CultureInfo
        /// </summary>
        Invariant,

        /// <summary>
        /// Use the current thread's CultureInfo
        /// </summary>
        CurrentThread,
    }
}
