namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// Specifies the type of formula language used.
    /// </summary>
    public enum FormulaType
    {
        /// <summary>
        /// No formula is used.
        /// </summary>
        None = 0x00,

        /// <summary>
        /// The formula uses the Excel syntax.
        /// </summary>
        ExcelFormula = 0x01,

        /// <summary>
        /// The formula uses Chromeleon syntax.
        /// </summary>
        ChromeleonFormula = 0x02
    }
}
