using System.Collections.Generic;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections
{
    /// <summary>
    /// Represents a strongly-typed, read-only list of objects that can be accessed by index. Provides a set of methods that can 
    /// search, sort, and manipulate lists.
    /// </summary>
    /// <typeparam name="T">The type of Elements in this list.</typeparam>
    public interface IReadOnlyList<T> : IEnumerable<T>
    {
        /// <summary>
        /// Gets the element at the specified index in the read-only list.
        /// </summary>
        /// <param name="index">The zero-based index of the Element to get.</param>
        T this[int index] { get; }

        /// <summary>
        /// Gets the number of elements actually contained in the read-only list.
        /// </summary>
        int Count { get; }

        /// <summary>
        /// Searches for the specified object and returns the zero-based index of the first occurrence within the entire read-only list.
        /// </summary>
        /// <param name="item">The object to locate in the read-only list.</param>
        int IndexOf(T item);

        /// <summary>
        /// Determines whether an Element is in the read-only list.
        /// </summary>
        /// <param name="item">The object to locate in the read-only list.</param>
        /// <returns>True if item is found in the read-only list, otherwise false.</returns>
        bool Contains(T item);
    }
}
