namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// Represents a result cell containing a value or a formula.
    /// </summary>
    public interface ICell
    {
        /// <summary>
        /// Gets the formatted value of the cell.
        /// </summary>
        string Text { get; }

        /// <summary>
        /// Gets or sets the value of the cell.
        /// </summary>
        object Value { get; set; }

        /// <summary>
        /// Gets the type of this cell.
        /// </summary>
        ValueType ValueType { get; }

        /// <summary>
        /// Gets the formula string of this cell, if any.
        /// </summary>
        string Formula { get; }

        /// <summary>
        /// Gets the type of formula language of this cell.
        /// </summary>
        FormulaType FormulaType { get; }

        /// <summary>
        /// Gets the address of the cell in format Rrrr[Ccccc]
        /// </summary>
        string Address { get; }
    }
}
