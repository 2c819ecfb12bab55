namespace Brimerel.Chromeleon.Sdk.Interfaces.Types.Collections
{
    using System.Collections.Generic;

    /// <summary>
    /// Defines a interface for a custom field collection.
    /// </summary>
    public interface ICustomFieldCollection : IEnumerable<ICustomField>
    {
        /// <summary>
        /// Determines whether the specified identifier contains.
        /// </summary>
        /// <param name="name">The identifier.</param>
        /// <returns>
        ///   <c>true</c> if the specified name contains; otherwise (<c>false</c>).
        /// </returns>
        bool Contains(string name);

        /// <summary>
        /// Gets the custom field with the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>Returns the custom field of the collection.</returns>
        ICustomField? this[string name] { get; }

        /// <summary>
        /// Gets the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>Returns the custom field of the collection.</returns>
        ICustomField this[int index] { get; }

        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <value>
        /// The count.
        /// </value>
        int Count { get; }
    }
}
