/*
 * Names three Windows Installer exit codes: success, installation cancelled by the user, and a
 * fatal error during installation.
 */
namespace Brimerel.Bootstrapper.Utilities
{
    internal static class MSIExec
    {
        /// <summary>
        /// Windows Installer return codes.
        /// </summary>
        internal enum MSIExecReturnCode
        {
            ERROR_SUCCESS = 0,

            ERROR_INSTALL_USEREXIT = 1602,

            ERROR_INSTALL_FAILURE = 1603
        }
    }
}
