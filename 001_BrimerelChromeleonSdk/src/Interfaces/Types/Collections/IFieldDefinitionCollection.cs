namespace Brimerel.Chromeleon.Sdk.Interfaces.Types.Collections
{
    using System.Collections.Generic;

    /// <summary>
    ///  An interface, which represents a field definition collection.
    /// </summary>
    public interface IFieldDefinitionCollection : IEnumerable<IFieldDefinition>
    {
        /// <summary>
        /// Adds a new <see cref="IFieldDefinition"/> to the collection.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="description">The description.</param>
        /// <param name="typeDateTime">Type datetime.</param>
        /// <returns>The <see cref="IFieldDefinition" />.</returns>
        IFieldDefinition Add(string name, string description, ITypeDateTime typeDateTime);

        /// <summary>
        /// Adds a new <see cref="IFieldDefinition"/> to the collection.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="description">The description.</param>
        /// <param name="typeNumeric">Type numeric.</param>
        /// <returns>The <see cref="IFieldDefinition" />.</returns>
        IFieldDefinition Add(string name, string description, ITypeNumeric typeNumeric);

        /// <summary>
        /// Adds a new <see cref="IFieldDefinition"/> to the collection.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="description">The description.</param>
        /// <param name="typeString">Type string.</param>
        /// <returns>The <see cref="IFieldDefinition" />.</returns>
        IFieldDefinition Add(string name, string description, ITypeString typeString);

        /// <summary>
        /// Removes the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns><c>true</c> when the <see cref="IFieldDefinition"/> has been removed; otherwise <c>false</c>.</returns>
        bool Remove(string name);

        /// <summary>
        /// Determines whether the specified name contains.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>
        ///   <c>true</c> if the specified name contains; otherwise (<c>false</c>).
        /// </returns>
        bool Contains(string name);

        /// <summary>
        /// Gets the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>The <see cref="IFieldDefinition" /> or <c>null</c> when there's no <see cref="IFieldDefinition"/> for the provided name.</returns>
        IFieldDefinition? this[string name] { get; }

        /// <summary>
        /// Gets the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The <see cref="IFieldDefinition" />.</returns>
        IFieldDefinition this[int index] { get; }

        /// <summary>
        /// Gets the count.
        /// </summary>
        /// <value>
        /// The count.
        /// </value>
        int Count { get; }
    }
}
