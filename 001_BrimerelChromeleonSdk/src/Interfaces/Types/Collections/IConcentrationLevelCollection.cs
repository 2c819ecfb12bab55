namespace Brimerel.Chromeleon.Sdk.Interfaces.Types.Collections
{
    using System.Collections.Generic;

    /// <summary>
    /// A concentration level collection.
    /// </summary>
    public interface IConcentrationLevelCollection : IEnumerable<IConcentrationLevel>
    {
        /// <summary>
        /// Determines whether the specified name contains.
        /// </summary>
        /// <param name="name">The name of the level.</param>
        /// <returns>
        ///   <c>true</c> when the specified name contains; otherwise (<c>false</c>).
        /// </returns>
        bool Contains(string name);

        /// <summary>
        /// Gets the specified name.
        /// </summary>
        /// <param name="name">The name of the level.</param>
        /// <returns>The concentration level, or null when there's no level for the provided name.</returns>
        IConcentrationLevel? this[string name] { get; }
    }
}
