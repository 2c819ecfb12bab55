namespace Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Provides notification when a list has changed. 
    /// </summary>
    /// <remarks>
    /// For types that implement this interface, the event must be raised in response
    /// to any addition, removal, or modification to the collection, including changes
    /// to collection items and to the entire collection.
    /// </remarks>
    public interface INotifyListChanged
    {
        /// <summary>
        /// Occurs when the list changes or an item in the list changes.
        /// </summary>
        event EventHandler<ListChangedEventArgs> ListChanged;
    }
}
