using System;
using System.ServiceProcess;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Brimerel.Bootstrapper.Interfaces;

namespace Brimerel.Chromeleon.BaExtension.Helper
{
    /// <summary>
    /// Reads service status.
    /// </summary>
    internal static class ServiceStatusChecker
    {
        /// <summary>
        /// Gets the name of the firewall service.
        /// </summary>
        /// <value>Name of the firewall service; <see langword="null"/>, if OS cannot be determined.</value>
        internal static string FirewallServiceName
        {
            get
            {
                // The firewall service has different names in Windows XP and in Windows
                // Vista (and higher). Use Burn variable VersionNT to determine which
                // service name to use.

                var osVersion = BootstrapperApplicationExtensionBase.Burn.Variables.GetVersion("VersionNT");

                // GetVersion returns null when the variable is unset; callers treat the resulting
                // null name as "status unknown".
                if (null == osVersion)
                {
                    BootstrapperApplicationExtensionBase.Logger.Log(LogLevel.Error,
                        "Burn variable 'VersionNT' is not set, cannot determine OS version");
                    return null;
                }

                // Major version 6 and above (Vista and later) use MpsSvc; anything below, for
                // example 5.1, uses SharedAccess.
                return 6 > osVersion.Major ? "SharedAccess" : "MpsSvc";
            }
        }

        /// <summary>
        /// Returns the status of the specified service.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <returns>Status of the specified service.</returns>
        private static ServiceControllerStatus GetServiceStatus(string serviceName)
        {
            // Throws if the service does not exist or cannot be queried; IsServiceRunning turns
            // that into false.
            return new ServiceController(serviceName).Status;
        }

        /// <summary>
        /// Checks if the specified service is running.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <returns><see langword="True"/>, when service is running; otherwise <see langword="false"/>.</returns>
        internal static bool IsServiceRunning(string serviceName)
        {
            try
            {
                return ServiceControllerStatus.Running == GetServiceStatus(serviceName);
            }
            catch (Exception problem)
            {
                BootstrapperApplicationExtensionBase.Logger.LogError(
                    string.Format("Error checking status of service '{0}'", serviceName), problem);
                return false;
            }
        }
    }
}
