using Dionex.Common.LogicUtil.TrayLayout;
using chrom = Dionex;

using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;

namespace Brimerel.Chromeleon.Sdk.Instruments
{
  /// <summary>
  /// The internally implemented <see cref="IRackPosition"/> adapter class.
  /// </summary>
  /// <seealso cref="Brimerel.Chromeleon.Sdk.Interfaces.Instruments.IRackPosition"/>
  internal class RackPosition : AdapterItem<chrom.Common.LogicUtil.TrayLayout.RackPosition>, IRackPosition
  {


    /// <summary>
    /// Wraps the tray-layout rack position; every member below reads straight from it.
    /// </summary>
    public RackPosition(chrom.Common.LogicUtil.TrayLayout.RackPosition adaptee)
      :base(adaptee)
    {
    }

    #region Implementation of IRackPosition

    /// <summary>
    /// Gets the name of the tray.
    /// </summary>
    /// <value>The name of the tray.</value>
    public string TrayName
    {
      get { return Adaptee.TrayName; }
    }

    /// <summary>
    /// Gets the name of the tube.
    /// </summary>
    /// <value>The name of the tube.</value>
    public string TubeName
    {
      get { return Adaptee.TubeName; }
    }

    /// <summary>
    /// Gets the position prefix.
    /// </summary>
    /// <value>The position prefix.</value>
    public string PositionPrefix
    {
      get { return Adaptee.PositionPrefix; }
    }


    ///<summary>
    /// Returns a <see cref="T:System.String"/> that represents the current object. It is the visual identification of a vial position (when embedded in a TrayLayoutEditor)
    ///</summary>
    /// <returns>
    /// A <see cref="T:System.String"/> that represents the current object.
    ///</returns>
    public override string ToString()
    {
      // Returns the adaptee's text, which is the position label shown in a tray layout editor.
      return Adaptee.ToString();
    }

    #endregion
  }
}
