namespace Brimerel.Chromeleon.Sdk.Interfaces.UserManagement
{
    using System;

    /// <summary>
    /// An interface which represents an org unit.
    /// </summary>
    public interface IOrgUnit
    {
        /// <summary>
        /// Gets the id.
        /// </summary>
        /// <value>
        /// The id.
        /// </value>
        Guid Id { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; }

        /// <summary>
        /// Gets the description.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        string Description { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is common org unit.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is common org unit; otherwise, <c>false</c>.
        /// </value>
        bool IsCommonOrgUnit { get; }
    }
}
