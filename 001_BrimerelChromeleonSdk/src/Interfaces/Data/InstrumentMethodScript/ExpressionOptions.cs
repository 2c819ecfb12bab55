namespace Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript
{
    /// <summary>
    /// How the text of an expression is read.
    /// </summary>
    public enum ExpressionParseOptions
    {
        /// <summary>
        /// Invariant notation.
        /// </summary>
        None,

        /// <summary>
        /// Numbers and names in the notation of the current culture.
        /// </summary>
        Localized
    }

    /// <summary>
    /// How an expression is written as text.
    /// </summary>
    public enum ExpressionFormatOptions
    {
        /// <summary>
        /// Invariant notation.
        /// </summary>
        None,

        /// <summary>
        /// Numbers and names in the notation of the current culture.
        /// </summary>
        Localized
    }
}
