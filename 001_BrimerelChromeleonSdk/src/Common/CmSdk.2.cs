/*
 * Gives static access to services held by the single registered CmSdkScope. A scope registers
 * itself when it is constructed and deregisters when it is disposed. Every getter goes through
 * CurrentScope, so calling one before a scope exists, or after it is disposed, throws
 * SdkException. Each factory getter logs a StructureMapException from the container. It then
 * rethrows the SdkException wrapped inside it, if there is one, so callers see the SDK error
 * instead of the container error; otherwise it rethrows the original exception. Registration is
 * guarded by s_ScopeSync so that two scopes cannot be registered at once.
 */
using log4net;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.Licensing;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Interfaces.UserInterface;
using Brimerel.Chromeleon.Sdk.Interfaces.UserManagement;
using Brimerel.Chromeleon.Sdk.Properties;
using StructureMap;

namespace Brimerel.Chromeleon.Sdk.Common
{
	public static class CmSdk
	{
		private static readonly object s_ScopeSync = new object();
		/// <summary>
		/// Null while no scope is registered; at most one scope is held at a time.
		/// </summary>
		private static CmSdkScope s_CurrentScope;
		private static readonly ILog s_Logger = LogManager.GetLogger(typeof (CmSdk));

		/// <summary>
		/// Gets the current CmSdkScope
		/// </summary>
		internal static CmSdkScope CurrentScope
		{
			get
			{
				if (s_CurrentScope == null)
				{
					throw new SdkException(Resources.CurrentScopeMissing);
				}
				return s_CurrentScope;
			}
		}

		internal static bool HasCurrentScope { get { return s_CurrentScope != null; } }

		/// <summary>
		/// Unlike the getters below, a container exception here reaches the caller unwrapped.
		/// </summary>
		public static ILogon Logon { get { return CurrentScope.GetService<ILogon>(); } }

		/// <summary>
		/// Called by CmSdkScope right after it registers itself, so CurrentScope already refers to
		/// the new scope when this runs.
		/// </summary>
		internal static ICmServiceLocatorScope GetCmServiceLocatorScope()
		{
			try
			{
				return CurrentScope.GetService<ICmServiceLocatorScope>();
			}
			catch (StructureMapException e)
			{
				s_Logger.Error(e);
				// A failure thrown while the service is being built arrives wrapped by
				// StructureMap; unwrapping it keeps the SDK's own exception type and message.
				var sdkException = e.InnerException as SdkException;
				if (sdkException != null) throw sdkException;
				throw;
			}
		}

		public static IItemFactory GetItemFactory()
		{
			try
			{
				return CurrentScope.GetService<IItemFactory>();
			}
			catch (StructureMapException e)
			{
				s_Logger.Error(e);
				var sdkException = e.InnerException as SdkException;
				if (sdkException != null) throw sdkException;
				throw;
			}
		}

		public static ITypeFactory GetTypeFactory()
		{
			try
			{
				return CurrentScope.GetService<ITypeFactory>();
			}
			catch (StructureMapException e)
			{
				s_Logger.Error(e);
				var sdkException = e.InnerException as SdkException;
				if (sdkException != null) throw sdkException;
				throw;
			}
		}

		public static IUserInterfaceFactory GetUserInterfaceFactory()
		{
			try
			{
				return CurrentScope.GetService<IUserInterfaceFactory>();
			}
			catch (StructureMapException e)
			{
				s_Logger.Error(e);
				var sdkException = e.InnerException as SdkException;
				if (sdkException != null) throw sdkException;
				throw;
			}
		}

		public static IInstrumentAccess GetInstrumentAccess()
		{
			try
			{
				return CurrentScope.GetService<IInstrumentAccess>();
			}
			catch (StructureMapException e)
			{
				s_Logger.Error(e);
				var sdkException = e.InnerException as SdkException;
				if (sdkException != null) throw sdkException;
				throw;
			}
		}

		public static IUnitConverter GetUnitConverter()
		{
			try
			{
				return CurrentScope.GetService<IUnitConverter>();
			}
			catch (StructureMapException e)
			{
				s_Logger.Error(e);
				var sdkException = e.InnerException as SdkException;
				if (sdkException != null) throw sdkException;
				throw;
			}
		}

		public static IImportEngine GetImportEngine()
		{
			try
			{
				return CurrentScope.GetService<IImportEngine>();
			}
			catch (StructureMapException e)
			{
				s_Logger.Error(e);
				var sdkException = e.InnerException as SdkException;
				if (sdkException != null) throw sdkException;
				throw;
			}
		}

		public static IExportEngine GetExportEngine()
		{
			try
			{
				return CurrentScope.GetService<IExportEngine>();
			}
			catch (StructureMapException e)
			{
				s_Logger.Error(e);
				var sdkException = e.InnerException as SdkException;
				if (sdkException != null) throw sdkException;
				throw;
			}
		}

		public static ILicenseClient GetLicenseClient()
		{
			try
			{
				return CurrentScope.GetService<ILicenseClient>();
			}
			catch (StructureMapException e)
			{
				s_Logger.Error(e);
				var sdkException = e.InnerException as SdkException;
				if (sdkException != null) throw sdkException;
				throw;
			}
		}

		/// <summary>
		/// Clears the slot only when the given scope is the registered one, so disposing a scope
		/// that never registered leaves the current one in place.
		/// </summary>
		internal static void DeRegisterScope(CmSdkScope scope)
		{
			lock (s_ScopeSync)
			{
				if (s_CurrentScope == scope)
					s_CurrentScope = null;
			}
		}

		internal static void RegisterScope(CmSdkScope scope)
		{
			lock (s_ScopeSync)
			{
				// A second scope cannot be created while one is live; the first must be disposed
				// before another is constructed.
				if (s_CurrentScope != null)
					throw new SdkException(Resources.MultipleScopes);

				s_CurrentScope = scope;
			}
		}
	}
}
