namespace Brimerel.Chromeleon.Sdk.Interfaces
{
  /// <summary>
  ///   Defines an object with specific parameters to draw pages for listboxes
  /// </summary>
  public interface IPageSetup
  {
    #region Properties

    /// <summary>
    ///   Gets or sets the text of the center header.
    /// </summary>
    /// <value>String</value>
    string CenterHeader { get; set; }

    /// <summary>
    ///   Gets or sets the text of the center footer.
    /// </summary>
    /// <value>String</value>
    string CenterFooter { get; set; }

    /// <summary>
    ///   Gets or sets the text of the left header.
    /// </summary>
    /// <value>String</value>
    string LeftHeader { get; set; }

    /// <summary>
    ///   Gets or sets the text of the left footer.
    /// </summary>
    /// <value>string</value>
    string LeftFooter { get; set; }

    /// <summary>
    ///   Gets or sets the text of the right header.
    /// </summary>
    /// <value>String</value>
    string RightHeader { get; set; }

    /// <summary>
    ///   Gets or sets the text of the right footer.
    /// </summary>
    /// <value>String</value>
    string RightFooter { get; set; }

    #endregion
  }
}
