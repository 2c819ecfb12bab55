using System;
using System.Linq.Expressions;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Data;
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

        /// <summary>
        /// Runs an action on the host's data layer; its refusals come back as the SDK's exceptions.
        /// </summary>
        internal static void PerformAction(Action action)
        {
            try
            {
                action();
            }
            catch (Dionex.Chromeleon.Common.UserManagement.Core.MissingPrivilegeException exc)
            {
                throw new Interfaces.UserManagement.MissingPrivilegeException(exc.Message, exc);
            }
            catch (Dionex.Chromeleon.Common.UserManagement.Core.NotInAnyAccessGroupException exc)
            {
                throw new Interfaces.UserManagement.NotInAnyAccessGroupException(exc.Message, exc);
            }
            catch (Dionex.Chromeleon.Data.DataLayerException exc)
            {
                throw new DataException(exc.Message, exc);
            }
        }

        /// <summary>
        /// The name of the property that the expression reads (a boxing conversion around it is skipped).
        /// </summary>
        internal static string GetPropertyName<T>(this Expression<Func<T>> expression)
        {
            return GetMemberName(expression.Body);
        }

        internal static string GetPropertyName<TItem, T>(this Expression<Func<TItem, T>> expression)
        {
            return GetMemberName(expression.Body);
        }

        private static string GetMemberName(Expression body)
        {
            var unary = body as UnaryExpression;
            var member = (unary != null ? unary.Operand : body) as MemberExpression;
            if (member == null)
            {
                throw new SdkException(Properties.Resources.InternalError);
            }
            return member.Member.Name;
        }

        /// <summary>
        /// The SDK wrapper of a host data item, taken from the current item factory's cache or made by it.
        /// </summary>
        internal static IDataItem GetSdkWrapper(this Dionex.Chromeleon.Data.IDataItem adaptee)
        {
            if (adaptee == null)
            {
                return null;
            }
            var factory = CmSdk.GetItemFactory() as ItemFactory;
            if (factory == null)
            {
                throw new SdkException(Properties.Resources.InternalError);
            }
            return factory.GetWrapper(adaptee);
        }

        /// <summary>
        /// The host data item that an SDK item wraps.
        /// </summary>
        internal static Dionex.Chromeleon.Data.IDataItem GetAdaptee(this IDataItem item)
        {
            var adapter = item as IDataItemAdapter;
            if (adapter == null)
            {
                throw new SdkException(Properties.Resources.InternalError);
            }
            return adapter.Adaptee;
        }

        internal static Dionex.Chromeleon.Data.ISequence GetAdaptee(this ISequence sequence)
        {
            return (Dionex.Chromeleon.Data.ISequence)((IDataItem)sequence).GetAdaptee();
        }

        internal static Dionex.Chromeleon.Data.IInjection GetAdaptee(this IInjection injection)
        {
            return (Dionex.Chromeleon.Data.IInjection)((IDataItem)injection).GetAdaptee();
        }

        internal static Dionex.Chromeleon.Data.IInjectionQueryDataItem GetAdaptee(this IInjectionQuery query)
        {
            return (Dionex.Chromeleon.Data.IInjectionQueryDataItem)((IDataItem)query).GetAdaptee();
        }

        /// <summary>
        /// The type of the host data item that an SDK item wraps.
        /// </summary>
        internal static Type GetAdapteeType(this IDataItem item)
        {
            return item.GetAdaptee().GetType();
        }

        /// <summary>
        /// The way of adding an item to a parent that a copy with these options is.
        /// </summary>
        internal static AddOperation Transform(this CopyOptions copyOptions)
        {
            return copyOptions == CopyOptions.AllVersions ? AddOperation.CopyAllVersions : AddOperation.CopyCurrentVersion;
        }

        internal static DisposeReason GetSdkWrapper(this Dionex.Chromeleon.Data.DisposeReason reason)
        {
            return (DisposeReason)(int)reason;
        }

        internal static ItemOperation GetSdkWrapper(this Dionex.Chromeleon.Data.ItemOperation operation)
        {
            return (ItemOperation)(int)operation;
        }

        internal static InjectionStatus GetSdkWrapper(this Dionex.Chromeleon.Data.InjectionStatus status)
        {
            return (InjectionStatus)(int)status;
        }

        internal static Dionex.Chromeleon.Data.InjectionStatus GetAdaptee(this InjectionStatus status)
        {
            return (Dionex.Chromeleon.Data.InjectionStatus)(int)status;
        }

        internal static InjectionType GetSdkWrapper(this Dionex.Chromeleon.Data.SampleType type)
        {
            return (InjectionType)(int)type;
        }

        internal static Dionex.Chromeleon.Data.SampleType GetAdaptee(this InjectionType type)
        {
            return (Dionex.Chromeleon.Data.SampleType)(int)type;
        }

        internal static SignatureStatus GetSdkWrapper(this Dionex.Chromeleon.Data.SignatureStatus status)
        {
            return (SignatureStatus)(int)status;
        }

        internal static Dionex.Chromeleon.Data.SignatureStatus GetAdaptee(this SignatureStatus status)
        {
            return (Dionex.Chromeleon.Data.SignatureStatus)(int)status;
        }

        internal static ProcedureState GetSdkWrapper(this Dionex.Chromeleon.Data.ProcedureState state)
        {
            return (ProcedureState)(int)state;
        }

        internal static Dionex.Chromeleon.Data.ProcedureState GetAdaptee(this ProcedureState state)
        {
            return (Dionex.Chromeleon.Data.ProcedureState)(int)state;
        }

        private const string ComplianceLicenseId = "Compliance";
    }
}
