namespace Brimerel.Chromeleon.Sdk.Interfaces.UserManagement
{
    using System;

    /// <summary>
    /// An interface which represents a role.
    /// </summary>
    public interface IRole
    {
        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; }

        /// <summary>
        /// Gets the ID.
        /// </summary>
        /// <value>
        /// The ID.
        /// </value>
        Guid Id { get; }
    }
}
