namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  /// <summary>
  ///   define the possible contents of a cell.
  /// </summary>
  public enum FormulaType
  {
    /// <summary>
    ///   No formula in cell.
    /// </summary>
    None,

    /// <summary>
    ///   The cell contains an Excel formula.
    /// </summary>
    ExcelFormula,

    /// <summary>
    ///   The cell contains a Chromeleon formula.
    /// </summary>
    ChromeleonFormula
  }
}
