using System;
using System.Linq;
using Microsoft.Win32;
using Brimerel.Bootstrapper.Interfaces;

namespace Brimerel.Chromeleon.BaExtension.System
{
    internal static class DotNetCore6Runtimes
    {
        private const string RegistryKeyX64 = @"SOFTWARE\WOW6432Node\dotnet\Setup\InstalledVersions\x64\sharedfx\Microsoft.NETCore.App";
        private const string RegistryKeyX86 = @"SOFTWARE\WOW6432Node\dotnet\Setup\InstalledVersions\x86\sharedfx\Microsoft.NETCore.App";
        private const string DotNetCoreMajorVersion = "6.0";

        internal static Version HighestX64RuntimeVersion
        {
            get
            {
                try
                {
                    return GetHighestRuntimeVersionFromRegistry(RegistryKeyX64);
                }
                catch (Exception ex)
                {
                    BootstrapperApplicationExtensionBase.Logger.LogError($"[{nameof(DotNetCore6Runtimes)}]", ex);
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
                    return GetHighestRuntimeVersionFromRegistry(RegistryKeyX86);
                }
                catch (Exception ex)
                {
                    BootstrapperApplicationExtensionBase.Logger.LogError($"[{nameof(DotNetCore6Runtimes)}]", ex);
                    return new Version(0, 0, 0, 0);
                }
            }
        }

        private static Version GetHighestRuntimeVersionFromRegistry(string registryKey)
        {
            var highestVersion = new Version(0, 0, 0, 0);

            // Both architecture paths are opened through the 32-bit view, whichever architecture
            // is being queried.
            using (var dotNetCoreRegistryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (var dotNetCoreRegistrySubKey = dotNetCoreRegistryKey.OpenSubKey(registryKey))
            {
                if (dotNetCoreRegistrySubKey == null)
                {
                    return highestVersion;
                }

                // Only value names starting with "6.0" are considered; with names 6.0.9 and
                // 6.0.25, both pass, and 6.0.25 wins because Version compares build numbers as
                // integers.
                var runtimeVersions = Enumerable.Where(dotNetCoreRegistrySubKey.GetValueNames(), x => x.StartsWith(DotNetCoreMajorVersion));
                foreach (var runtimeVersionString in runtimeVersions)
                {
                    // A matching name that is not a dotted number makes Parse throw, which aborts
                    // the scan and surfaces as the caller's logged 0.0.0.0.
                    var runtimeVersion = Version.Parse(runtimeVersionString);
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
