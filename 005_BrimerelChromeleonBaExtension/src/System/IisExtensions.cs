/*
 * Reads the installed IIS ASP.NET Core Module V2 version from the "Version" value of its HKLM key
 * in the 64-bit registry view. A missing key, or a value that is missing, blank or not a string,
 * yields 0.0.0.0. Any exception, including a malformed version string, is logged by the property
 * and also yields 0.0.0.0.
 */
using System;
using Microsoft.Win32;
using Brimerel.Bootstrapper.Interfaces;

namespace Brimerel.Chromeleon.BaExtension.System
{
    internal static class IisExtensions
    {
        private const string AspNetCoreModuleV2VersionKey = @"SOFTWARE\Microsoft\IIS Extensions\IIS AspNetCore Module V2";

        internal static Version AspNetCoreModuleV2Version
        {
            get
            {
                try
                {
                    return GetVersionFromRegistry(AspNetCoreModuleV2VersionKey);
                }
                catch (Exception ex)
                {
                    BootstrapperApplicationExtensionBase.Logger.LogError($"[{nameof(IisExtensions)}]", ex);
                    return new Version(0, 0, 0, 0);
                }
            }
        }

        private static Version GetVersionFromRegistry(string registryKey)
        {
            var iisVersion = new Version(0, 0, 0, 0);

            using (var iisExtensionsRegistryKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64))
            using (var aspNetCoreSubKey = iisExtensionsRegistryKey.OpenSubKey(registryKey))
            {
                if (aspNetCoreSubKey == null)
                {
                    return iisVersion;
                }

                // The as-cast gives null for a non-string value, so the blank check below treats
                // it like an absent value.
                var iisAspNetCoreModuleVersion = aspNetCoreSubKey.GetValue("Version") as string;
                if (!String.IsNullOrWhiteSpace(iisAspNetCoreModuleVersion))
                {
                    // The constructor throws on text that is not a dotted number, and the
                    // exception reaches the property's catch.
                    iisVersion = new Version(iisAspNetCoreModuleVersion);
                }
            }

            return iisVersion;
        }
    }
}
