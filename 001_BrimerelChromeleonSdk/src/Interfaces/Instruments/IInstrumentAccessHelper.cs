using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments
{
  /// <summary>
  /// Interface that defines helper methods for instrument access specific SDK adapters. With static methods on this type
  /// obtained through an internal factory, instrument access SDK can get instrument of other adapters and such.
  /// </summary>
  internal interface IInstrumentAccessHelper
  {
    /// <summary>
    /// Method to faciliatate a type to get or create an instrument.
    /// </summary>
    /// <param name="address">Address of an instrument.</param>
    /// <returns>An instance of <see cref="Brimerel.Chromeleon.Sdk.Interfaces.Instruments.IInstrument"/> for the address.</returns>
    IInstrument GetOrCreateInstrument(Uri address);
  }
}
