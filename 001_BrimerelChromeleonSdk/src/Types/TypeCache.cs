/*
 * Maps each underlying Chromeleon type object to one type adapter and keeps that adapter in a
 * static cache keyed through IdentityComparer. A cached adapter is reused only while it still
 * implements the interface matching the type's current kind, since an update can change that kind.
 * Otherwise a new adapter replaces it. Numeric, string, date-time and date-time-offset types are
 * handled, checked in that order. Any other kind raises SdkException without touching the cache.
 */
using Dionex.Chromeleon.Common.DataTypes;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Properties;

namespace Brimerel.Chromeleon.Sdk.Types
{
    internal static class TypeCache
    {
        /// <summary>
        /// Gets a wrapper for a given type.
        /// </summary>
        public static ITypeAdapter GetSdkWrapper(this IType type)
        {
            ITypeAdapter value;

            // typeHasChanged records whether a new adapter was built, which decides below whether
            // an existing cache entry must be replaced.
            var cacheHasItem = s_TypeCache.TryGetCachedItem(type, out value);
            var typeHasChanged = false;

            // Check if we have a cached adapter and if the adapter type is of the expected class
            // If not then we need to create a new adapter since the type may have change via Type.Update(Type type)
            if (type is Dionex.Chromeleon.Common.DataTypes.ITypeNumeric)
            {
                // Example: a type cached with a string adapter that now reports itself numeric
                // fails this cast, so a TypeNumeric is built and flagged as changed.
                var numericType = value as Interfaces.Types.ITypeNumeric;
                if (numericType == null)
                {
                    value = new TypeNumeric((Dionex.Chromeleon.Common.DataTypes.ITypeNumeric)type);
                    typeHasChanged = true;
                }
            }
            else if (type is Dionex.Chromeleon.Common.DataTypes.ITypeString)
            {
                var stringType = value as Interfaces.Types.ITypeString;
                if (stringType == null)
                {
                    value = new TypeString((Dionex.Chromeleon.Common.DataTypes.ITypeString)type);
                    typeHasChanged = true;
                }
            }
            else if (type is Dionex.Chromeleon.Common.DataTypes.ITypeDateTime)
            {
                var dtType = value as Interfaces.Types.ITypeDateTime;
                if (dtType == null)
                {
                    value = new TypeDateTime((Dionex.Chromeleon.Common.DataTypes.ITypeDateTime)type);
                    typeHasChanged = true;
                }
            }
            else if (type is Dionex.Chromeleon.Common.DataTypes.ITypeDateTimeOffset)
            {
                var dateTimeOffsetType = value as Interfaces.Types.ITypeDateTimeOffset;
                if (dateTimeOffsetType == null)
                {
                    value = new TypeDateTimeOffset((Dionex.Chromeleon.Common.DataTypes.ITypeDateTimeOffset)type);
                    typeHasChanged = true;
                }
            }
            else
            {
                throw new SdkException(Resources.InternalError);
            }

            // A miss adds the new entry. A hit with a rebuilt adapter is removed and re-added, so
            // later calls for the same type object get the new adapter.
            if (!cacheHasItem)
            {
                s_TypeCache.AddItemToCache(type, value);
            }
            else if (typeHasChanged)
            {
                s_TypeCache.RemoveCachedItem(type);
                s_TypeCache.AddItemToCache(type, value);
            }

            return value;
        }

        #region Private Members

        private static readonly ItemCache<IType, ITypeAdapter> s_TypeCache =
            new ItemCache<IType, ITypeAdapter>(new IdentityComparer());

        #endregion
    }
}
