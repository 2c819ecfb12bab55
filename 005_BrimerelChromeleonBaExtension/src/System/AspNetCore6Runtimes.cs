using System;
using System.Linq;
using Microsoft.Win32;
using Brimerel.Bootstrapper.Interfaces;

namespace Brimerel.Chromeleon.BaExtension.System
{
    internal static class AspNetCore6Runtimes
    {
        private const string AspNetCoreRegistryKey = @"SOFTWARE\Microsoft\ASP.NET Core\Shared Framework\v6.0";
        private const string AspNetCoreMajorVersion = "6.0";

        internal static Version HighestX64RuntimeVersion
        {
            get
            {
                try
                {
                    return GetHighestRuntimeVersionFromRegistry(RegistryView.Registry64);
                }
                catch (Exception ex)
                {
                    BootstrapperApplicationExtensionBase.Logger.LogError($"[{nameof(AspNetCore6Runtimes)}]", ex);
                    return new Version(0, 0, 0, 0);
                }
            }
        }

        internal static Version HighestX86RuntimeVersion
        {
            get
            {
                try
                {
                    return GetHighestRuntimeVersionFromRegistry(RegistryView.Registry32);
                }
                catch (Exception ex)
                {
                    BootstrapperApplicationExtensionBase.Logger.LogError($"[{nameof(AspNetCore6Runtimes)}]", ex);
                    return new Version(0, 0, 0, 0);
                }
            }
        }

        private static Version GetHighestRuntimeVersionFromRegistry(RegistryView registryView)
        {
            var highestVersion = new Version(0, 0, 0, 0);

            using (var aspNetCoreRegistryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, registryView))
            using (var aspNetCoreRegistrySubKey = aspNetCoreRegistryKey.OpenSubKey(AspNetCoreRegistryKey))
            {
                if (aspNetCoreRegistrySubKey == null)
                {
                    return highestVersion;
                }

                var versions = Enumerable.Where(aspNetCoreRegistrySubKey.GetSubKeyNames(), x => x.StartsWith(AspNetCoreMajorVersion));
                foreach (var runtimeSubKeyName in versions)
                {
                    // Version.Parse throws on a matching name that is not a dotted number, which
                    // ends the whole scan in the caller's catch instead of skipping the name.
                    var runtimeVersion = Version.Parse(runtimeSubKeyName);
                    // The comparison is numeric per component, so 6.0.10 beats 6.0.9 even though
                    // it sorts lower as a string.
                    if (highestVersion.CompareTo(runtimeVersion) < 0)
                    {
                        highestVersion = runtimeVersion;
                    }
                }
            }

            return highestVersion;
        }
    }
}
