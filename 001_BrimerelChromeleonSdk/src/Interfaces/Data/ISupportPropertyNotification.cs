namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  /// <summary>
  /// Kinds of collection change reported to observers; Insert and RemoveAt work by index, while Add
  /// and Remove work by item.
  /// </summary>
  internal enum ObserverNotification
  {
    Insert,
    Add,
    RemoveAt,
    Remove,
    Modify,
    Clear
  }

  /// <summary>
  /// Interface defined for those <see cref="IPropertyReadWriteAccessor{T}"/> implementing types which needs to raise property changing and changed events.
  /// </summary>
  internal interface ISupportPropertyNotification
  {
    /// <summary>
    /// Raises the <see cref="IPropertyNotifications.PropertyChanging"/> event on the data item.
    /// </summary>
    /// <param name="propertyName">Name of the property being changed.</param>
    void RaisePropertyChanging(string propertyName);

    /// <summary>
    /// Raises the <see cref="IPropertyNotifications.PropertyChanged"/> event on the data item.
    /// </summary>
    /// <param name="propertyName">Name of the property being changed.</param>
    void RaisePropertyChanged(string propertyName);
  }
}
