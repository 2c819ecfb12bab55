using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Utilities;
using Brimerel.Chromeleon.Sdk.Common;

namespace Brimerel.Chromeleon.Sdk.Utilities
{
    /// <summary>
    /// Every method resolves IImplementationHelper from CmSdk.CurrentScope on each call, so a
    /// current scope must exist when these extensions are used.
    /// </summary>
    public static class DataItemExtensions
    {
        /// <summary>
        /// Determines whether the folder is the recycle bin.
        /// </summary>
        /// <param name="item">The folder.</param>
        /// <returns>True if the folder is the recycle bin, otherwise false.</returns>
        public static bool IsRecycleBin(this IFolder item)
        {
            // The recycle bin is recognised by the host implementation rather than by any property
            // of the folder.
            IImplementationHelper helper = CmSdk.CurrentScope.GetService<IImplementationHelper>();
            return helper.IsRecycleBin(item);
        }

        /// <summary>
        /// Gets the item type name.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>The item type name</returns>
        public static string GetItemTypeName(this IDataItem item)
        {
            // The type name comes from the host implementation; the item itself does not supply
            // it.
            IImplementationHelper helper = CmSdk.CurrentScope.GetService<IImplementationHelper>();
            return helper.GetItemTypeName(item);
        }

        /// <summary>
        /// Gets the item type plural name.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>The item type plural name</returns>
        public static string GetItemTypePluralName(this IDataItem item)
        {
            IImplementationHelper helper = CmSdk.CurrentScope.GetService<IImplementationHelper>();
            return helper.GetItemTypePluralName(item);
        }
    }
}
