namespace Brimerel.Chromeleon.Sdk.Interfaces.Types.Collections
{
    /// <summary>
    /// A collection of concentration level definitions.
    /// </summary>
    public interface IConcentrationLevelDefinitionCollection
    {
        /// <summary>
        /// Adds a new concentration level definition.
        /// </summary>
        /// <returns>The newly created <see cref="IConcentrationLevelDefinition"/>.</returns>
        IConcentrationLevelDefinition Add();

        /// <summary>
        /// Determines if a definition with provided name exists within this instance.
        /// </summary>
        /// <param name="name">The name to check.</param>
        /// <returns><c>True</c> when it exists, otherwise <c>False</c>.</returns>
        bool Contains(string name);

        /// <summary>
        /// Removes the concentration level definition with the provided name.
        /// </summary>
        /// <param name="name">The name of the level to remove.</param>
        /// <returns><c>True</c> when the level was removed otherwise, <c>False</c>.</returns>
        bool Remove(string name);

        /// <summary>
        /// Gets the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>The <see cref="IConcentrationLevelDefinition" /> for the provided name. <c>Null</c> in case of no match.</returns>
        IConcentrationLevelDefinition? this[string name] { get; }

        /// <summary>
        /// Gets the count of the collection.
        /// </summary>
        /// <value>
        /// The count.
        /// </value>
        int Count { get; }
    }
}
