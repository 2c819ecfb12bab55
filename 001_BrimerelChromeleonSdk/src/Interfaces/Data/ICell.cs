namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  using System;

  /// <summary>
  ///   Defines the contents of a single cell.
  /// </summary>
  public interface ICell
  {
    /// <summary>
    ///   Gets a string representation of the value.
    /// </summary>
    string Text { get; }

    /// <summary>
    ///   Gets or sets the cell value. This could be an instance of <see cref="decimal"/>, <see cref="DateTime"/>, double, or
    ///   string.
    /// </summary>
    /// <remarks>
    ///   The <see cref="FormulaType"/> is automatically set to <see cref="Data.FormulaType.None"/> and <see cref="Formula"/>
    ///   is set to <code>null</code> when the value is set.
    /// </remarks>
    object Value { get; set; }

    /// <summary>
    ///   Gets the value type of the cell.
    /// </summary>
    ValueType ValueType { get; }

    /// <summary>
    ///   Gets the formula. If a value is set, <code>null</code> is returned. In case of a Chromeleon formula, the leading "="
    ///   is removed.
    /// </summary>
    string Formula { get; }

    /// <summary>
    ///   Gets the type of formula. If no formula is set, <see cref="Data.FormulaType.None"/> is returned.
    /// </summary>
    FormulaType FormulaType { get; }

    /// <summary>
    ///   The cell address in A1 notation, e.g. "B3".
    /// </summary>
    string Address { get; }
  }
}
