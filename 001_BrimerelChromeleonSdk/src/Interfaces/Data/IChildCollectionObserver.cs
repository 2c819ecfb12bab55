using System.ComponentModel;
using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  /// <summary>
  /// Observer that will watch changes to the item collection and raise events accordingly
  /// </summary>
  internal interface IChildCollectionObserver
  {
    /// <summary>
    /// Raise the <see cref="IListNotifications.ListChanging"/> event on the child collection.
    /// </summary>
    /// <param name="type">What is the type of changes being made to the collection.</param>
    /// <param name="affectedIndex">Index of the changed item.</param>
    void RaiseListChanging(ListChangingType type, int affectedIndex);

    /// <summary>
    /// Raise the <see cref="IListNotifications.ListChanged"/> event on the child collection.
    /// </summary>
    /// <param name="type">What is the type of changes made to the collection.</param>
    /// <param name="affectedIndex">Index of the changed item.</param>
    void RaiseListChanged(ListChangedType type, int affectedIndex);
  }
}
