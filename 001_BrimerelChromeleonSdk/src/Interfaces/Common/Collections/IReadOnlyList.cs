namespace Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections
{
  using System.Collections.Generic;

  /// <summary>
  ///   Defines a generic read-only collection of items that can be individually accessed by index.
  /// </summary>
  /// <typeparam name="T">The type of elements in the read-only list.</typeparam>
  public interface IReadOnlyList<T> : IEnumerable<T>
  {
    #region Properties

    /// <summary>
    ///   Gets the element at the specified index in the read-only list.
    /// </summary>
    /// <param name="index">The zero-based index of the element to get.</param>
    /// <value>The element at the specified index.</value>
    /// <exception cref="System.ArgumentOutOfRangeException">
    ///   <para><paramref name="index" /> is less than 0.</para>
    ///   <para>-or-</para>
    ///   <para><paramref name="index" /> is equal to or greater than Chromeleon.Sdk.Interfaces.IReadOnlyList`1.Count.</para>
    /// </exception>
    T this[int index] { get; }

    /// <summary>
    ///   Gets the number of elements in the collection.
    /// </summary>
    int Count { get; }

    #endregion

    #region Methods

    /// <summary>
    ///   Determines the index of a specific item in the IReadOnlyList.
    /// </summary>
    /// <param name="item">The object to locate in the IReadOnlyList.</param>
    /// <returns>The index of item if found in the list; otherwise, -1.</returns>
    int IndexOf(T item);

    /// <summary>
    ///   Determines whether the IReadOnlyList contains a specific item.
    /// </summary>
    /// <param name="item">The object to locate in the IReadOnlyList.</param>
    /// <returns>true if item is found in the list; otherwise, false.</returns>
    bool Contains(T item);

    #endregion
  }
}
