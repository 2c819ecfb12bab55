namespace Brimerel.Chromeleon.Sdk.Interfaces.UserManagement
{
    using System.Collections.Generic;

    /// <summary>
    /// An interface which represents user data.
    /// </summary>
    public interface IUserData : IIdentity
    {
        /// <summary>
        /// Gets the full name.
        /// </summary>
        /// <value>
        /// The full name.
        /// </value>
        string FullName { get; }

        /// <summary>
        /// Gets the job title.
        /// </summary>
        /// <value>
        /// The job title.
        /// </value>
        string JobTitle { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is retired.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is retired; otherwise, <c>false</c>.
        /// </value>
        bool IsRetired { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is interactive.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is interactive; otherwise, <c>false</c>.
        /// </value>
        bool IsInteractive { get; }
        
        /// <summary>
        /// Gets the roles.
        /// </summary>
        /// <value>
        /// The roles.
        /// </value>
        IEnumerable<IRole> Roles { get; }

        /// <summary>
        /// Gets the default logon role.
        /// </summary>
        /// <value>
        /// The default logon role.
        /// </value>
        IRole DefaultLogonRole { get; }
    }
}
