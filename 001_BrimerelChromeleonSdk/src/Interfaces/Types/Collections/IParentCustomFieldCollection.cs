namespace Brimerel.Chromeleon.Sdk.Interfaces.Types.Collections
{
    using System;

    /// <content>
    /// A <see langword="interface"/> which represents custom fields via name attached to their parent item.
    /// </content>
    public interface IParentCustomFieldCollection : ICustomFieldCollection
    {
        /// <summary>
        /// Adds a new custom field.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="description">The description.</param>
        /// <param name="typeNumeric">Type numeric.</param>
        /// <param name="value">The value.</param>
        void Add(string name, string description, ITypeNumeric typeNumeric, double? value);

        /// <summary>
        /// Adds a new custom field.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="description">The description.</param>
        /// <param name="typeString">Type string.</param>
        /// <param name="value">The value.</param>
        void Add(string name, string description, ITypeString typeString, string? value);

        /// <summary>
        /// Adds a new custom field.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="description">The description.</param>
        /// <param name="typeDateTime">Type datetime.</param>
        /// <param name="value">The value.</param>
        void Add(string name, string description, ITypeDateTime typeDateTime, DateTime? value);

        /// <summary>
        /// Removes a custom field with the provided name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns><c>True</c> when the custom field has been removed, otherwise <c>False</c>.</returns>
        bool Remove(string name);
    }
}
