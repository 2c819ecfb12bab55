namespace Brimerel.Chromeleon.Sdk.Interfaces.UserManagement
{
    using System;

    /// <summary>
    /// An interface which represents an identity.
    /// </summary>
    public interface IIdentity
    {
        /// <summary>
        /// Gets the Id of the identity.
        /// </summary>
        /// <value>
        /// The Id.
        /// </value>
        Guid Id { get; }

        /// <summary>
        /// Gets the name the identity.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        string Name { get; }
    }
}
