using System;
using System.ComponentModel;
using Brimerel.Chromeleon.Sdk.Data.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections
{
  /// <summary>
  /// Defines the notifications for a list-based collection.
  /// </summary>
  internal interface IListNotifications
  {
    /// <summary>
    /// Occurs when one or more elements in the collection have been changed.
    /// </summary>
    event EventHandler<ListChangedEventArgs> ListChanged;

    /// <summary>
    /// Event is raised when one or more changes to the collection are planned. 
    /// Use this event to check for asynchronous changes done to the collection by other clients and to react on this.
    /// </summary>
    event EventHandler<ListChangingEventArgs> ListChanging;
  }

  /// <summary>
  /// Provides emum of the types of items changing
  /// </summary>
  internal enum ListChangingType
  {
    /// <summary>
    /// The list is being reset
    /// </summary>
    Reset,

    /// <summary>
    /// An item is being added to the list at given index
    /// </summary>
    ItemAdding,

    /// <summary>
    /// An item is being deleted from the list at given index
    /// </summary>
    ItemDeleting,

    /// <summary>
    /// An item is being moved in the list to new index
    /// </summary>
    ItemMoving,

    /// <summary>
    /// An item is changing in the list at the given index
    /// </summary>
    ItemChanging,

    /// <summary>
    /// The same as ItemChanging, under the name that some callers use
    /// </summary>
    ItemUpdating = ItemChanging
  }
}
