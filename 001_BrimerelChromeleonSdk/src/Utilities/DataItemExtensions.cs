using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Licensing;
using Brimerel.Chromeleon.Sdk.Interfaces.Utilities;

namespace Brimerel.Chromeleon.Sdk.Utilities
{
    /// <summary>
    /// Extension methods for IDataItem non public methods
    /// </summary>
    public static class DataItemExtensions
    {
        /// <summary>
        /// Determines if a given IFolder instance is the Recycle Bin folder.
        /// </summary>
        /// <remarks>
        /// Only the Recycle Bin folder supports empty folder operation
        /// </remarks>
        public static bool IsRecycleBin(this IFolder item)
        {
            // Resolved through the current scope, so this throws an SdkException when no
            // CmSdkScope is open.
            return CmSdk.CurrentScope.GetService<IImplementationHelper>().IsRecycleBin(item);
        }

        /// <summary>
        /// Returns the name of the item type.
        /// Call this instead of Type.Name.
        /// </summary>
        public static string GetItemTypeName(this IDataItem item)
        {
            // The name comes from the implementation helper, not from reflection, and needs the
            // same open scope.
            return CmSdk.CurrentScope.GetService<IImplementationHelper>().GetItemTypeName(item);
        }

        /// <summary>
        /// Returns the plural name of the item type.
        /// Call this instead of Type.Name and adding an "s" manually.
        /// </summary>
        public static string GetItemTypePluralName(this IDataItem item)
        {
            // The plural comes from the helper rather than from appending "s".
            return CmSdk.CurrentScope.GetService<IImplementationHelper>().GetItemTypePluralName(item);
        }

        /// <summary>
        /// Versioned data needs the compliance licence: throws LicenseViolationException unless the
        /// licence is held, unexpired and grants it.
        /// </summary>
        internal static void CheckComplianceLicense(ILicenseInfo licenseInfo)
        {
            if (licenseInfo == null || licenseInfo.Expired || licenseInfo.GrantedLicense[ComplianceLicenseId] <= 0)
            {
                throw new LicenseViolationException(Properties.Resources.ComplianceLicenseMissing);
            }
        }

        /// <summary>
        /// The privileged operation that adding an item to a new parent is: a move, or a copy of
        /// one or all versions.
        /// </summary>
        internal static PrivilegedOperation GetPrivilegedOperation(this AddOperation operation)
        {
            return operation == AddOperation.Move ? PrivilegedOperation.Move : PrivilegedOperation.Copy;
        }

        private const string ComplianceLicenseId = "Compliance";
    }
}
