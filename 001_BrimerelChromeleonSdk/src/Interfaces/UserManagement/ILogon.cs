namespace Brimerel.Chromeleon.Sdk.Interfaces.UserManagement
{
    using System;
    using System.Collections.Generic;
    using System.Security;

    /// <summary>
    /// An interface which represents an logon.
    /// </summary>
    public interface ILogon
    {
        /// <summary>
        /// Logons this instance.
        /// </summary>
        void DoLogon();

        /// <summary>
        /// Logs off this instance.
        /// </summary>
        /// <param name="additionalInformation">Additional information.</param>
        void DoLogoff(string additionalInformation);

        /// <summary>
        /// Logs off this instance.
        /// </summary>
        void DoLogoff();

        /// <summary>
        /// Does the silent logon.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="role">The role.</param>
        void DoSilentLogon(string userName, string password, IRole role);

        /// <summary>
        /// Creates the token.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="role">The role.</param>
        /// <returns>
        /// Returns a token created by user credentials (UserName/Password/Role).
        /// </returns>
        string CreateToken(string userName, string password, IRole role);

        /// <summary>
        /// Performs the authenticated action.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="token">The token.</param>
        void PerformAuthenticatedAction(Action action, string token);

        /// <summary>
        /// Destroys the token.
        /// </summary>
        /// <param name="token">The token.</param>
        void DestroyToken(string token);

        /// <summary>
        /// Does the silent logon.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <param name="password">The password.</param>
        /// <param name="role">The role.</param>
        void DoSilentLogon(string userName, SecureString password, IRole role);

        /// <summary>
        /// Determines whether the logged on user has the specified privilege.
        /// </summary>
        /// <param name="privilegeId">The privilege identifier.</param>
        /// <returns><c>true</c> when the user has the privilege; otherwise, <c>false</c>.</returns>
        bool HasPrivilege(string privilegeId);

        /// <summary>
        /// Determines whether the logged on user has the specified privilege for the specified organizational unit.
        /// </summary>
        /// <param name="privilegeId">The privilege identifier.</param>
        /// <param name="forOrgUnit">For org unit.</param>
        /// <returns><c>true</c> when the user has the privilege; otherwise, <c>false</c>.</returns>
        bool HasPrivilegeForOrgUnit(string privilegeId, Guid forOrgUnit);

        /// <summary>
        /// Checks the privilege.
        /// </summary>
        /// <param name="privilegeId">The privilege identifier.</param>
        void CheckPrivilege(string privilegeId);

        /// <summary>
        /// Checks the privilege.
        /// </summary>
        /// <param name="privilegeId">The privilege identifier.</param>
        /// <param name="forOrgUnit">For org unit.</param>
        void CheckPrivilegeForOrgUnit(string privilegeId, Guid forOrgUnit);

        /// <summary>
        /// Gets the roles assignable to the specified username.
        /// </summary>
        /// <param name="userName">Name of the user.</param>
        /// <returns>
        /// The assignable roles.
        /// </returns>
        IEnumerable<IRole> GetRoles(string userName);

        /// <summary>
        /// Gets the available org units.
        /// </summary>
        /// <value>
        /// The available org units.
        /// </value>
        IEnumerable<IOrgUnit> AvailableOrgUnits { get; }

        /// <summary>
        /// Gets the available roles.
        /// </summary>
        /// <value>
        /// The available roles.
        /// </value>
        IEnumerable<IRole> AvailableRoles { get; }

        /// <summary>
        /// Gets the available users.
        /// </summary>
        /// <value>
        /// The available users.
        /// </value>
        IEnumerable<IUserData> AvailableUsers { get; }

        /// <summary>
        /// Gets a value indicating whether [is logged on].
        /// </summary>
        /// <value>
        /// <c>true</c> if [is logged on]; otherwise, <c>false</c>.
        /// </value>
        bool IsLoggedOn { get; }

        /// <summary>
        /// Gets a value indicating whether is [user mode enabled].
        /// </summary>
        /// <value>
        /// <c>true</c> if is [user mode enabled]; otherwise, <c>false</c>.
        /// </value>
        bool IsUserModeEnabled { get; }

        /// <summary>
        /// Gets the name of the logged on user.
        /// </summary>
        /// <value>
        /// The name of the logged on user.
        /// </value>
        string LoggedOnUserName { get; }
    }
}
