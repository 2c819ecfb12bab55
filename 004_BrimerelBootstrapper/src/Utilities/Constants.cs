namespace Brimerel.Bootstrapper.Utilities
{
    internal static class Constants
    {
        /// <summary>
        /// Windows Installer's "fatal error during installation".
        /// </summary>
        internal const int ERROR_INSTALL_FAILURE = 1603;
    }
}
