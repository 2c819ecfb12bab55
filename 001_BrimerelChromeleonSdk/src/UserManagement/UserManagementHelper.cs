/*
 * Translates exceptions from the Chromeleon user-management layer into the SDK's own exception
 * types of the same names, logging each one before rethrowing. CheckPrivilege wraps a single
 * privilege check, and PerformUserManagementAction runs any supplied delegate under the same
 * translation.
 */
using Dionex.Chromeleon.Common.UserManagement.Logon;
using log4net;

namespace Brimerel.Chromeleon.Sdk.UserManagement
{
    internal static class UserManagementHelper
    {
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(Logon));

        /// <summary>
        /// Check if logon user has the privilege.
        /// </summary>
        /// <param name="privilegeId">The privilege id.</param>
        /// <exception cref="MissingPrivilegeException">Thrown when the logon user does not have the privilege.</exception>
        public static void CheckPrivilege(string privilegeId)
        {
            try
            {
                Dionex.Chromeleon.Common.UserManagement.Logon.LogonData.CheckPrivilege(privilegeId);
            }
            catch (Dionex.Chromeleon.Common.UserManagement.Core.MissingPrivilegeException ex)
            {
                s_Logger.Error(ex.Message, ex);
                // The original exception is kept as the inner exception, so callers see the SDK
                // type but keep the underlying message and stack trace.
                throw new Interfaces.UserManagement.MissingPrivilegeException(ex.Message, ex);
            }
        }

        /// <summary>
        /// Performs the user management action.
        /// </summary>
        /// <param name="invoker">The invoker.</param>
        internal static void PerformUserManagementAction(System.Action invoker)
        {
            try
            {
                // Exceptions other than the four caught types below reach the caller unchanged,
                // without being logged here.
                invoker.Invoke();
            }
            catch (Dionex.Chromeleon.Common.UserManagement.Core.MissingPrivilegeException ex)
            {
                s_Logger.Error(ex.Message, ex);
                throw new Interfaces.UserManagement.MissingPrivilegeException(ex.Message, ex);
            }
            catch (Dionex.Chromeleon.Common.UserManagement.Core.NotInAnyAccessGroupException ex)
            {
                s_Logger.Error(ex.Message, ex);
                throw new Interfaces.UserManagement.NotInAnyAccessGroupException(ex.Message, ex);
            }
            catch (Dionex.Chromeleon.Common.UserManagement.Core.NotLoggedOnException ex)
            {
                s_Logger.Error(ex.Message, ex);
                throw new Interfaces.UserManagement.NotLoggedOnException(ex.Message, ex);
            }
            catch (Dionex.Chromeleon.Common.UserManagement.Core.UserManagementException ex)
            {
                // Catch clauses are tried in order, so an exception matched by one of the clauses
                // above never reaches this one.
                s_Logger.Error(ex.Message, ex);
                throw new Interfaces.UserManagement.UserManagementException(ex.Message, ex);
            }
        }
    }
}
