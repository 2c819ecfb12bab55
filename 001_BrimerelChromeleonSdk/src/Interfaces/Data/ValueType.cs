namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  /// <summary>
  ///   The kind of value a cell holds.
  /// </summary>
  public enum ValueType
  {
    /// <summary>
    ///   The cell is empty.
    /// </summary>
    Empty,

    /// <summary>
    ///   The cell holds a number.
    /// </summary>
    Number,

    /// <summary>
    ///   The cell holds a text.
    /// </summary>
    Text,

    /// <summary>
    ///   The cell holds a logical value.
    /// </summary>
    Logical,

    /// <summary>
    ///   The cell holds an error.
    /// </summary>
    Error
  }
}
