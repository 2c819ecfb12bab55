/*
 * Prepares the process for the SDK and then registers itself as CmSdk's current scope.
 * Construction resolves the bin path, from the registry unless one is passed in. Bootstrap then
 * configures SDK logging, reads the probing folders, feeds both to AssemblyResolver, configures
 * internal logging and checks the process architecture. Only after that does RegisterScope run.
 * The service container is built lazily, the first time it is needed, by reflectively calling a
 * bootstrap method in the implementation assembly. The bin path and probing paths are static, so
 * every scope in the process shares them. Dispose releases the locator scope and the container,
 * then deregisters.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using log4net;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Properties;
using StructureMap;

namespace Brimerel.Chromeleon.Sdk.Common
{
	public class CmSdkScope : IDisposable
	{
		#region constants

		/// <summary>
		/// The placeholder is filled with this assembly's version, so the implementation assembly
		/// must carry the same version number to be found.
		/// </summary>
		private const string BootStrapType = "Brimerel.Chromeleon.Sdk.Common.Bootstrap, Brimerel.Chromeleon.Sdk.Implementation, Version={0}, Culture=neutral, PublicKeyToken=f1413f165c7768f2";

		private const string ChromeleonSubKey = @"Software\Mivotor\Chromeleon\7";
		private const string InstDirKey = @"InstDir";

		private const string InternalLogRepositoryName = "Mivotor.Chromeleon";
		internal const string SdkLogRepositoryName = "Brimerel.Chromeleon.Sdk";
		private const string InternalLogConfigFileName = "log4net.config";
		private const string SdkLogConfigFileName = "sdklog.config";

		private const string EventLogName = "Application";
		private const string EventLogSourceName = "Chromeleon 7 SDK";

		#endregion

		#region static fields

		private static ILog s_Logger;
		/// <summary>
		/// Empty means not yet resolved; GetChromeleonBinPath treats an empty value as the signal
		/// to read the registry.
		/// </summary>
		private static string s_ChromeleonBinPath = string.Empty;
		private static readonly object s_BinPathSync = new object();

		#endregion

		#region instance fields

		private readonly object m_ServicesSync = new object();

		/// <summary>
		/// Null until ServiceContainer is first read, and null again after ResetServiceContainer,
		/// so the next read builds a new container.
		/// </summary>
		private IContainer m_ServiceContainer;
		/// <summary>
		/// Set in RegisterScope; the helpers that use it below do nothing, or return default, while
		/// it is null.
		/// </summary>
		private ICmServiceLocatorScope m_ChromeleonScope;
		private bool m_Disposed;

		#endregion

		#region native methods

		[DllImport("advapi32.dll", EntryPoint = "RegOpenKeyEx", CharSet = CharSet.Auto)]
		private static extern int RegOpenKeyEx(
			UIntPtr hKey,
			string subKey,
			uint options,
			int sam,
			out IntPtr phkResult);

		[DllImport("advapi32.dll", EntryPoint = "RegQueryValueEx", CharSet = CharSet.Auto)]
		private static extern int RegQueryValueEx(IntPtr hKey, string lpValueName,
				int lpReserved,
				out uint lpType,
				StringBuilder lpData,
				ref uint lpcbData);

		#endregion

		#region c'tors

		public CmSdkScope()
		{
			// If Bootstrap throws, no scope is registered. If registration throws because another
			// scope is live, the static path, resolver folders and logging have already been
			// changed.
			Bootstrap(GetChromeleonBinPath(), true, true, true);
			RegisterScope();
		}

		internal CmSdkScope(string chromeleonBinPath, bool useAssemblyResolver, bool initializeChromeleonLogging)
		{
			Bootstrap(chromeleonBinPath, useAssemblyResolver, initializeChromeleonLogging, true);
			RegisterScope();
		}

		internal CmSdkScope(bool doArchitecuteCheck)
		{
			Bootstrap(GetChromeleonBinPath(), true, true, doArchitecuteCheck);
			RegisterScope();
		}

		#endregion

		#region properties

		private static ILog Logger { get { return s_Logger ?? (s_Logger = LogManager.GetLogger(typeof (CmSdkScope))); } }

		private static string ChromeleonBinPath
		{
			get
			{
				lock (s_BinPathSync)
				{
					return s_ChromeleonBinPath;
				}
			}
			set
			{
				lock (s_BinPathSync)
				{
					s_ChromeleonBinPath = value;
				}
			}
		}

		private static IList<string> ProbingPaths { get; set; }

		#endregion

		/// <summary>
		/// Type.GetType with the assembly-qualified name loads the implementation assembly, which
		/// AssemblyResolver can locate in the bin or probing folders. PrepareService is invoked as
		/// a static method with no arguments. A result that is not an IContainer becomes
		/// InvalidOperationException. Any failure is logged and rethrown.
		/// </summary>
		private IContainer CreateServiceContainer()
		{
			try
			{
				var chromeleonVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
				var fqn = string.Format(BootStrapType, chromeleonVersion);
				var bootstrapType = Type.GetType(fqn);
				var bootstrap = bootstrapType.GetMethod("PrepareService");

				var container = bootstrap.Invoke(null, null) as IContainer;
				if (container == null)
				{
					throw new InvalidOperationException(Resources.InternalError);
				}
				return container;
			}
			catch (Exception e)
			{
				Logger.Error("Failed to initialize service container", e);
				throw;
			}
		}

		/// <summary>
		/// The container is created at most once per scope, under m_ServicesSync.
		/// </summary>
		internal IContainer ServiceContainer
		{
			get
			{
				lock (m_ServicesSync)
				{
					if (m_ServiceContainer == null) m_ServiceContainer = CreateServiceContainer();
				}
				return m_ServiceContainer;
			}
		}

		#region methods

		/// <summary>
		/// Opens the subkey under HKLM and queries the value twice. The first call passes a null
		/// buffer and receives the required size in lpcbData. The second call fills a StringBuilder
		/// created with that capacity. A non-zero return code, or any exception, leaves the result
		/// as the empty string.
		/// </summary>
		internal static string GetKeyValue(string strSubKey, string strKey)
		{
			string value = string.Empty;
			UIntPtr HKLM = (UIntPtr)0x80000002;
			IntPtr hResult;
			uint lpType;
			uint lpcbData = 0;

			try
			{
				if (RegOpenKeyEx(HKLM, strSubKey, 0, 0x1|0x200, out hResult) == 0 &&
					RegQueryValueEx(hResult, strKey, 0, out lpType, null, ref lpcbData) == 0)
				{
					var sb = new StringBuilder((int)lpcbData);
					RegQueryValueEx(hResult, strKey, 0, out lpType, sb, ref lpcbData);
					value = sb.ToString();
				}
			}
			catch (Exception)
			{
				// ignored
			}

			return value;
		}


		/// <summary>
		/// The bin path is stored first because both logging initializers read it. The probing
		/// paths are computed even when the resolver is off, since ProbingPaths is kept either way.
		/// </summary>
		private static void Bootstrap(string chromeleonBinPath, bool useAssemblyResolver, bool initializeChromeleonLogging, bool doArchitectureCheck)
		{
			ChromeleonBinPath = chromeleonBinPath;

			InitSdkLogging();

			ProbingPaths = GetChromeleonProbingPaths(chromeleonBinPath).ToList();
			if (useAssemblyResolver)
			{
				Logger.Info("Hook up SDK assembly resolver");
				AssemblyResolver.AddSearchFolder(ChromeleonBinPath);
				AssemblyResolver.AddSearchFolders(ProbingPaths);
			}

			if (initializeChromeleonLogging) InitInternalLogging();
			if (doArchitectureCheck) CheckArchitecture();
		}

		/// <summary>
		/// Example: privatePath="lib;plugins x" yields binPath\lib, binPath\plugins and binPath\x,
		/// because both ';' and space separate entries. A missing file, invalid XML or a missing
		/// probing element all yield an empty sequence. DTDs are ignored and no resolver is set, so
		/// external references are not fetched.
		/// </summary>
		internal static IEnumerable<string> GetChromeleonProbingPaths(string chromeleonBinPath)
		{
			try
			{
				var cfgFile = Path.Combine(chromeleonBinPath, "Chromeleon.exe.config");
				using (var file = new FileStream(cfgFile, FileMode.Open, FileAccess.Read))
				{
					var readerSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
					var xpathDoc = new XPathDocument(XmlReader.Create(file, readerSettings));
					var nav = xpathDoc.CreateNavigator();
					var mgr = new XmlNamespaceManager(nav.NameTable);
					mgr.AddNamespace("smc", "urn:schemas-microsoft-com:asm.v1");

					var navCol = xpathDoc.CreateNavigator().SelectSingleNode("configuration/runtime/smc:assemblyBinding/smc:probing/@privatePath",
					                                                         mgr);
					if (navCol != null)
					{
						return navCol.Value
							.Split(new[] {';', ' '}, StringSplitOptions.RemoveEmptyEntries)
							.Select(relPath => Path.Combine(chromeleonBinPath, relPath));
					}
				}
			}
			catch (Exception exc)
			{
				Logger.Error("An exception occurred while reading configuration file Chromeleon.exe.config", exc);
			}

			return Enumerable.Empty<string>();
		}

		/// <summary>
		/// The scope must be registered before GetCmServiceLocatorScope runs, because that call
		/// reaches the container through CmSdk.CurrentScope. This is also where the container is
		/// first built.
		/// </summary>
		private void RegisterScope()
		{
			CmSdk.RegisterScope(this);
			m_ChromeleonScope = CmSdk.GetCmServiceLocatorScope();
		}

		/// <summary>
		/// When there is no entry assembly, for example under some test hosts, the process's main
		/// module is loaded reflection-only instead. If that also fails, the check is skipped with
		/// a warning instead of throwing.
		/// </summary>
		private static void CheckArchitecture()
		{
			var entryAssembly = Assembly.GetEntryAssembly();
			if (entryAssembly == null)
			{
				Logger.Warn("No entry assembly found, perhaps unit testing?");
				try
				{
					var sourceAssembly = Process.GetCurrentProcess().MainModule.FileName;
					entryAssembly = Assembly.ReflectionOnlyLoadFrom(sourceAssembly);
				}
				catch (Exception exc)
				{
					Logger.Warn("Failed to retrieve the assembly information from the current process, therefore an architecture check is not possible", exc);
				}
			}

			if(entryAssembly != null)
			{
				PortableExecutableKinds peKind;
				ImageFileMachine imageFileMachine;
				entryAssembly.ManifestModule.GetPEKind(out peKind, out imageFileMachine);
				// Example: an AnyCPU build sets only ILOnly and is rejected, while an x86 build
				// also sets Required32Bit and passes.
				if ((peKind & PortableExecutableKinds.Required32Bit) == 0)
				{
					throw new SdkException(Resources.WrongArchitecture);
				}
			}
		}

		private static void WriteApplicationEventLog(string message, EventLogEntryType type)
		{
			if (!EventLog.SourceExists(EventLogSourceName))
			{
				EventLog.CreateEventSource(EventLogSourceName, EventLogName);
			}

			EventLog.WriteEntry(EventLogSourceName, message, type);
		}

		/// <summary>
		/// The lock is re-entrant for the same thread, so the ChromeleonBinPath accessors, which
		/// take s_BinPathSync again, do not block here. Example: an InstDir value of X is cached as
		/// X\bin and reused by later calls. Failures are written to the Application event log,
		/// because logging may not be configured yet; an SdkException is rethrown and any other
		/// exception is wrapped in one.
		/// </summary>
		public static string GetChromeleonBinPath()
		{
			try
			{
				lock (s_BinPathSync)
				{
					if (string.IsNullOrEmpty(ChromeleonBinPath))
					{
						var instdir = GetKeyValue(ChromeleonSubKey, InstDirKey);
						if (string.IsNullOrEmpty(instdir))
						{
							throw new SdkException(Resources.InvalidChromeleonRegistry);
						}

						ChromeleonBinPath = Path.Combine(instdir, "bin");
					}

					return ChromeleonBinPath;
				}
			}
			catch (SdkException)
			{
				WriteApplicationEventLog(Resources.InvalidChromeleonRegistry, EventLogEntryType.Error);
				throw;
			}
			catch (Exception e)
			{
				WriteApplicationEventLog(e.Message, EventLogEntryType.Error);
				throw new SdkException(Resources.InvalidChromeleonRegistry, e);
			}
		}

		/// <summary>
		/// An existing repository is reset and reconfigured rather than created again, so a later
		/// scope in the same process can run this again.
		/// </summary>
		private static void InitInternalLogging()
		{
			var exists = log4net.Core.LoggerManager.RepositorySelector.ExistsRepository(InternalLogRepositoryName);
			log4net.Repository.ILoggerRepository repository;
			if (exists)
			{
				repository = LogManager.GetRepository(InternalLogRepositoryName);
				repository.ResetConfiguration();
			}
			else
			{
				repository = LogManager.CreateRepository(InternalLogRepositoryName);
			}

			log4net.Config.XmlConfigurator.Configure(repository, new FileInfo(Path.Combine(ChromeleonBinPath, InternalLogConfigFileName)));
		}

		/// <summary>
		/// A missing sdklog.config is fatal: it is recorded in the event log and thrown, which
		/// stops construction before any probing or registration.
		/// </summary>
		private static void InitSdkLogging()
		{
			var exists = log4net.Core.LoggerManager.RepositorySelector.ExistsRepository(SdkLogRepositoryName);
			log4net.Repository.ILoggerRepository repository;
			if (exists)
			{
				repository = LogManager.GetRepository(SdkLogRepositoryName);
				repository.ResetConfiguration();
			}
			else
			{
				repository = LogManager.CreateRepository(SdkLogRepositoryName);
			}

			var sdkLogfile = Path.Combine(ChromeleonBinPath, SdkLogConfigFileName);
			if (!File.Exists(sdkLogfile))
			{
				WriteApplicationEventLog(Resources.LoggingInitializationFailed, EventLogEntryType.Error);
				throw new SdkException(Resources.LoggingInitializationFailed);
			}

			log4net.Config.XmlConfigurator.Configure(repository, new FileInfo(sdkLogfile));
		}

		internal T GetService<T>()
		{
			lock (m_ServicesSync)
			{
				// TryGetInstance returns default(T) when the container has nothing registered for
				// T, instead of throwing.
				return ServiceContainer.TryGetInstance<T>();
			}
		}

		internal void AddServiceToCmScope<T>(Type serviceType, T implementation)
		{
			if (m_ChromeleonScope != null) m_ChromeleonScope.AddService(serviceType, implementation);
		}

		internal T GetServiceFromCmScope<T>()
		{
			if (m_ChromeleonScope == null) return default(T);

			return m_ChromeleonScope.GetService<T>();
		}

		internal void EjectServiceFromCmScope<T>()
		{
			if (m_ChromeleonScope == null) return;

			m_ChromeleonScope.EjectService<T>();
		}

		internal void ResetServiceContainer()
		{
			m_ServiceContainer = null;
		}

		/// <summary>
		/// The m_Disposed flag makes repeated calls do nothing. The locator scope is released
		/// before the container, and deregistration comes last, so CmSdk no longer hands out this
		/// scope once its services are gone.
		/// </summary>
		private void Dispose(bool disposing)
		{
			if (!m_Disposed)
			{
				if (disposing)
				{
					if (m_ChromeleonScope != null) m_ChromeleonScope.Dispose();

					if (m_ServiceContainer != null)
					{
						lock (m_ServicesSync)
						{
							m_ServiceContainer.Dispose();
						}
					}

					CmSdk.DeRegisterScope(this);
				}
				m_Disposed = true;
			}
		}
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		#endregion
	}
}
