using System.ComponentModel;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  /// <summary>
  /// Interface to define notifications for object types.
  /// </summary>
  internal interface IPropertyNotifications
  {
    /// <summary>
    /// Occurs when this data item has been changed.
    /// </summary>
    event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// Event that will be raised before the actual changes are done to the DataItem; allows to check for asynchronous changes.
    /// </summary>
    event PropertyChangingEventHandler PropertyChanging;
  }
}
