using System;
using System.Linq;
using System.Security.Principal;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Brimerel.Bootstrapper.Interfaces;

namespace Brimerel.Chromeleon.BaExtension.Variables
{
    /// <summary>
    /// Sets extension-specific Burn variables.
    /// </summary>
    internal static class ExtensionVariables
    {
        #region Well-known accounts data

        private const string AccountIdentityItemPrefix = "BaAccountIdentity";
        private const string AccountNameItemPrefix = "BaAccountName";

        #endregion

        #region Additional Burn variables

        /// <summary>
        /// Time to wait for sequence queues to idle until detect stops.
        /// </summary>
        internal const string WaitTimeMinutesForSequenceQueuesIdle = "WaitTimeMinutesForSequenceQueuesIdle";

        #endregion

        /// <summary>
        /// Sets extension-specific Burn variables.
        /// </summary>
        internal static void Initialize()
        {
            // Called from OnStartup, so these variables exist before detection and planning run.
            InitializeUserAccountNames();
        }

        #region Set variables

        private static void InitializeUserAccountNames()
        {
            BootstrapperApplicationExtensionBase.Logger.Log(LogLevel.Standard, BootstrapperApplicationExtensionBase.Logger.BoldSectionSeparator);
            BootstrapperApplicationExtensionBase.Logger.Log(LogLevel.Standard, "[BaExtension] [Variables] Initializing account identity variables");

            // Some well-known accounts are not available on every system; those are skipped.

            var wellKnownAccounts = from identity in Enum.GetValues(typeof (WellKnownSidType)).OfType<WellKnownSidType>()
                orderby identity.ToString()
                select identity;

            foreach (var identity in wellKnownAccounts)
            {
                try
                {
                    // Removing the last 3 characters ("Sid").

                    var name = identity.ToString().Substring(0, identity.ToString().Length - 3);
                    // A null domain SID makes domain-relative types throw, and accounts that do
                    // not translate also throw; the empty catch skips both.
                    var value =
                        new SecurityIdentifier(identity, null)
                            .Translate(typeof (NTAccount)).Value;

                    BootstrapperApplicationExtensionBase.Burn.Variables.SetString(string.Format("{0}{1}", AccountIdentityItemPrefix, name), value);

                    // For "DOMAIN\User" an extra login name variable holding "User" is added.

                    if (value.Contains(@"\"))
                    {
                        BootstrapperApplicationExtensionBase.Burn.Variables.SetString(
                            string.Format("{0}{1}", AccountNameItemPrefix, name),
                            value.Substring(value.IndexOf(@"\", StringComparison.InvariantCulture) + 1));
                    }
                }
                catch
                {
                }
            }
        }

        #endregion
    }
}
