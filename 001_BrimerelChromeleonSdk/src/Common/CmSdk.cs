using log4net;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.Licensing;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Interfaces.UserInterface;
using Brimerel.Chromeleon.Sdk.Interfaces.UserManagement;
using Brimerel.Chromeleon.Sdk.Properties;
using System;

namespace Brimerel.Chromeleon.Sdk.Common
{
	/// <summary>
	/// Global access class to the Chromeleon SDK
	/// </summary>
	public static class CmSdk
	{
		/// <summary>
		/// Serializes RegisterScope and DeRegisterScope; reads of s_CurrentScope do not take this
		/// lock.
		/// </summary>
		private static readonly object s_ScopeSync = new object();
		/// <summary>
		/// At most one scope for the whole process; null while none is open.
		/// </summary>
		private static CmSdkScope s_CurrentScope;

		private static readonly ILog s_Logger = LogManager.GetLogger(typeof(CmSdk));

		/// <summary>
		/// Access to identity management for authenticating the current user relative to the connected Chromeleon data source.
		/// </summary>
		public static ILogon Logon
		{
			get
			{
				// Throws SdkException when no scope is open, like every service accessor in this
				// class.
				return CurrentScope.GetService<ILogon>();
			}
		}

		/// <summary>
		/// Access to the Chromeleon SDK scope.
		/// </summary>
		/// <remarks>
		/// <para>
		/// In order to prevent outdated object states, objects for Chromeleon SDK interfaces (identified by the CmSDKObject attribute) must only be used within a "current scope". For detailed rules, see the Remarks.
		/// </para>
        /// <para>
        /// For more information about the threading model, please see the SDK documentation in the 'Developers Tutorial'.
        /// </para>
		/// </remarks>
		internal static CmSdkScope CurrentScope
		{
			get
			{
				// Checked on every access, so SDK objects used after their scope is released fail
				// here instead of working on stale state.
				if(s_CurrentScope == null)
				{
					throw new SdkException(Resources.CurrentScopeMissing);
				}
				return s_CurrentScope;
			}
		}

		/// <summary>
		/// The licence that the scope's licence client holds; null while it holds none.
		/// </summary>
		internal static ILicenseInfo CurrentLicenseInfo
		{
			get
			{
				var licenseClient = GetLicenseClient() as Licensing.LicenseClient;
				return licenseClient == null ? null : licenseClient.CurrentLicenseInfo;
			}
		}

		/// <summary>
		/// Indicates if an SDK security scope is open
		/// </summary>
		internal static bool HasCurrentScope
		{
			get
			{
				// Lets callers test for a scope without catching the exception that CurrentScope
				// throws.
				return s_CurrentScope != null;
			}
		}

        /// <summary>
        /// Gets the IItemFactory implementation
        /// </summary>
        /// <returns>The instance of IItemFactory</returns>
		public static IItemFactory GetItemFactory()
		{
			try
			{
				return CurrentScope.GetService<IItemFactory>();
			}
			catch(Exception exc)
			{
				// Logged before rethrowing, so the failure is recorded even if the caller swallows
				// it.
				s_Logger.Error(exc);
				// A wrapped SdkException is thrown directly, so callers can catch the specific SDK
				// error type instead of the wrapper.
				SdkException sdkException = exc.InnerException as SdkException;
				if(sdkException != null)
				{
					throw sdkException;
				}
				// Anything else, including the missing-scope SdkException itself, is rethrown
				// unchanged.
				throw;
			}
		}

        /// <summary>
        /// Gets the ITypeFactory implementation
        /// </summary>
        /// <returns>The instance of ITypeFactory</returns>
        public static ITypeFactory GetTypeFactory()
        {
            try
            {
                return CurrentScope.GetService<ITypeFactory>();
            }
            catch (Exception exc)
            {
                s_Logger.Error(exc);
                // Same unwrapping as GetItemFactory: an inner SdkException is thrown, and anything
                // else is rethrown.
                SdkException sdkException = exc.InnerException as SdkException;
                if (sdkException != null)
                {
                    throw sdkException;
                }
                throw;
            }
        }

        /// <summary>
        /// Gets the IUserInterfaceFactory implementation
        /// </summary>
        /// <returns>The instance of IUserInterfaceFactory</returns>
        public static IUserInterfaceFactory GetUserInterfaceFactory()
        {
            try
            {
                return CurrentScope.GetService<IUserInterfaceFactory>();
            }
            catch (Exception exc)
            {
                s_Logger.Error(exc);
                // Same unwrapping as GetItemFactory.
                SdkException sdkException = exc.InnerException as SdkException;
                if (sdkException != null)
                {
                    throw sdkException;
                }
                throw;
            }
        }

        /// <summary>
        /// Gets the IInstrumentAccess implementation
        /// </summary>
        /// <returns>The instance of IInstrumentAccess</returns>
        public static IInstrumentAccess GetInstrumentAccess()
        {
            try
            {
                return CurrentScope.GetService<IInstrumentAccess>();
            }
            catch (Exception exc)
            {
                s_Logger.Error(exc);
                // Same unwrapping as GetItemFactory.
                SdkException sdkException = exc.InnerException as SdkException;
                if (sdkException != null)
                {
                    throw sdkException;
                }
                throw;
            }
        }

        /// <summary>
        /// Gets the IUnitConverter implementation
        /// </summary>
        /// <returns>The instance of IUnitConverter</returns>
        public static IUnitConverter GetUnitConverter()
        {
            try
            {
                return CurrentScope.GetService<IUnitConverter>();
            }
            catch (Exception exc)
            {
                s_Logger.Error(exc);
                // Same unwrapping as GetItemFactory.
                SdkException sdkException = exc.InnerException as SdkException;
                if (sdkException != null)
                {
                    throw sdkException;
                }
                throw;
            }
        }

        /// <summary>
        /// Gets the IImportEngine implementation
        /// </summary>
        /// <returns>The instance of IImportEngine</returns>
        public static IImportEngine GetImportEngine()
        {
            try
            {
                return CurrentScope.GetService<IImportEngine>();
            }
            catch (Exception exc)
            {
                s_Logger.Error(exc);
                // Same unwrapping as GetItemFactory.
                SdkException sdkException = exc.InnerException as SdkException;
                if (sdkException != null)
                {
                    throw sdkException;
                }
                throw;
            }
        }

        /// <summary>
        /// Gets the IExportEngine implementation
        /// </summary>
        /// <returns>The instance of IExportEngine</returns>
        public static IExportEngine GetExportEngine()
        {
            try
            {
                return CurrentScope.GetService<IExportEngine>();
            }
            catch (Exception exc)
            {
                s_Logger.Error(exc);
                // Same unwrapping as GetItemFactory.
                SdkException sdkException = exc.InnerException as SdkException;
                if (sdkException != null)
                {
                    throw sdkException;
                }
                throw;
            }
        }

        /// <summary>
        /// Gets the ILicenseClient implementation
        /// </summary>
        /// <returns>The instance of ILicenseClient</returns>
        public static ILicenseClient GetLicenseClient()
        {
            try
            {
                return CurrentScope.GetService<ILicenseClient>();
            }
            catch (Exception exc)
            {
                s_Logger.Error(exc);
                // Same unwrapping as GetItemFactory.
                SdkException sdkException = exc.InnerException as SdkException;
                if (sdkException != null)
                {
                    throw sdkException;
                }
                throw;
            }
        }

		/// <summary>
		/// Controls the enabled mode of a Chromeleon SDK feature.
		/// </summary>
		/// <param name="feature">The feature to request mode for</param>
		/// <param name="enable">'true' to enable the feature, 'false' to disable the feature</param>
		/// <returns>
		/// The enable flag if successful; otherwise, the current feature mode.
		/// </returns>
		public static bool RequestFeature(Feature feature, bool enable)
		{
			// Only IncompleteQueueItem can be toggled; any other feature leaves the flags
			// untouched and returns false.
			switch(feature)
			{
				case Feature.IncompleteQueueItem:
					if(enable)
					{
						// Features are bit flags, so flags that are already enabled stay set.
						s_EnabledFeatures |= feature;
					}
					else
					{
						s_EnabledFeatures &= ~feature;
					}
					// Returns true for both enable and disable, so a request for this feature
					// always succeeds.
					return true;
			}
			return false;
		}

		/// <summary>
		/// Deregister/release an SDK scope.
		/// </summary>
		internal static void DeRegisterScope(CmSdkScope scope)
		{
			lock (s_ScopeSync)
			{
				// Only the registered scope can clear itself; releasing a different or already
				// released scope does nothing.
				if(ReferenceEquals(s_CurrentScope, scope))
                {
					s_CurrentScope = null;
                }
			}
		}

		/// <summary>
		/// Register an SDK scope.
		/// </summary>
		/// <exception cref="System.Exception">Scopes must not be nested.</exception>
		internal static void RegisterScope(CmSdkScope scope)
		{
			lock(s_ScopeSync)
			{
				// A second scope is refused on any thread until the first one is deregistered.
				if(s_CurrentScope != null)
				{
					throw new SdkException(Resources.MultipleScopes);
				}
				s_CurrentScope = scope;
			}
		}

		/// <summary>
		/// Indicate whether an SDK feature is currently enabled.
		/// </summary>
		internal static bool IsFeatureEnabled(Feature feature)
		{
			// True if any flag of feature is set, so a combined value counts as enabled when one
			// of its flags is.
			return (s_EnabledFeatures & feature) != 0;
		}

		/// <summary>
		/// True on a thread that runs a Windows Forms message loop (its synchronization context is the
		/// Windows Forms one).
		/// </summary>
		internal static bool IsWinFormsGuiThread()
		{
			return System.Threading.SynchronizationContext.Current is System.Windows.Forms.WindowsFormsSynchronizationContext;
		}

		/// <summary>
		/// Internal: Enabled SDK features.
		/// </summary>
		private static Feature s_EnabledFeatures = (Feature)0;
	}
}
