namespace Brimerel.Chromeleon.Sdk.Common
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.IO;
  using System.Linq;
  using System.Reflection;
  using System.Runtime.InteropServices;
  using System.Text;
  using System.Xml;
  using System.Xml.XPath;
  using log4net;
  using log4net.Config;
  using log4net.Core;
  using log4net.Repository;
  using Resources = Brimerel.Chromeleon.Sdk.Properties.Resources;

  /// <summary>
  /// This class is the uniform entrance for all Chromeleon SDK applications. It sets up and disposes all the required infrastructure, e.g, the services, logging and loading of all required modules. Because of this the object that is returned must be used as a scope. Be sure that there are no Chromeleon types used outside of the scope, like the client server connection (user identity context).
  /// <code>
  /// {
  ///     using (var sdkScope = new CmSdkScope())
  ///     {
  ///         // do some magic here
  ///     }
  /// }
  /// </code>
  ///
  /// Be also careful when using the ToDictionary or ToLookup LINQ extensions to cache objects. For example when using a LINQ extensions, lazily evaluated objects, are often being implicit created and stick to a method scope. With the garbage collection these types became disposed too soon and causing errors.
  /// To be sure that no errors arise with the garbage collection, please ensure that all references from a session are disposed, before disposing the CmSdKScope object itself.
  /// <code>
  /// {
  ///     using (var sdkScope = new CmSdkScope())
  ///     {
  ///         using (var server = sdkScope.Connect(userIdentityContext))
  ///         {
  ///             using (var dataVaultCollection = server.DataVaults)
  ///             {
  ///                 using (var itemList = dataVaultCollection.First().Get&lt;IChromatogram&gt;())
  ///                 {
  ///                     foreach (var chromatogram in itemList)
  ///                     {
  ///                         // do some magic here.
  ///                     }
  ///                 }
  ///             }
  ///         }
  ///     }
  /// }
  /// </code>
  /// </summary>
  public class CmSdkScope : IDisposable
  {
    #region Constants

    /// <summary>
    /// {0} is filled with this assembly's own version, so the implementation assembly must carry
    /// exactly the same version or the type lookup fails. The SDK is one assembly that holds the
    /// implementation too.
    /// </summary>
    private const string BootStrapType = @"Brimerel.Chromeleon.Sdk.Common.Bootstrap, Brimerel.Chromeleon.Sdk, Version={0}, Culture=neutral";
    private const string ChromeleonSubKey = @"Software\Mivotor\Chromeleon\7";
    private const string InstDirKey = "InstDir";
    private const string InternalLogRepositoryName = "Mivotor.Chromeleon";
    internal const string SdkLogRepositoryName = "Brimerel.Chromeleon.Sdk";
    private const string InternalLogConfigFileName = "log4net.config";
    private const string SdkLogConfigFileName = "sdklog.config";
    private const string EventLogName = "Application";
    private const string EventLogSourceName = "Chromeleon 7 SDK";

    #endregion

    #region Static Fields

    /// <summary>
    /// Empty means the bin path is not known yet; GetChromeleonBinPath then reads it from the
    /// registry.
    /// </summary>
    private static string s_ChromeleonBinPath = string.Empty;
    private static readonly object s_BinPathSync = new object();
    /// <summary>
    /// Services of these types are resolved from a per-thread lifetime scope; all others come from
    /// the root container.
    /// </summary>
    private static IList<Type> s_TypesWithThreadLocalScope = new[] { typeof(Interfaces.Data.IItemFactory), typeof(Interfaces.UserInterface.IUserInterfaceFactory) };

    #endregion

    #region Fields

    /// <summary>
    /// Gets the chromeleon scope used by the internal service registration.
    /// </summary>
    private ICmServiceLocatorScope m_ChromeleonScope;
    private IServiceResolver m_SdkServiceResolver;
    private readonly object m_ServicesSync = new object();

    private readonly CmServiceSetup m_CmServiceSetup;

    private readonly Action<ICmServiceRegistration> m_SdkServiceRegistrationAction;

    private bool m_Disposed;
    private static ILog s_Logger;

    #endregion

    #region Constructors

    /// <summary>
    /// Creates a new Chromeleon scope object.
    /// </summary>
    public CmSdkScope()
    {
      // The bin path is resolved first because logging and probing read their files from it;
      // RegisterScope runs last because it resolves services through the assembly resolver set up
      // here.
      Bootstrap(chromeleonBinPath: GetChromeleonBinPath(), useAssemblyResolver: true, initializeChromeleonLogging: true, doArchitectureCheck: true);
      RegisterScope();
    }

    /// <summary>
    /// The caller supplies the bin path, so the registry is not read. The registration action runs
    /// against the container builder before it is built.
    /// </summary>
    internal CmSdkScope(string chromeleonBinPath, bool useAssemblyResolver, bool initializeChromeleonLogging, Action<ICmServiceRegistration> sdkServiceRegistrationAction = null)
    {
      m_SdkServiceRegistrationAction = sdkServiceRegistrationAction;
      Bootstrap(chromeleonBinPath: chromeleonBinPath, useAssemblyResolver: useAssemblyResolver, initializeChromeleonLogging: initializeChromeleonLogging, doArchitectureCheck: true);
      RegisterScope();
    }

    internal CmSdkScope(bool doArchitectureCheck, CmServiceSetup cmServiceSetup)
    {
      // Assigned before RegisterScope, because the first service resolution builds the container
      // and passes this setup to PrepareService. The other constructors leave it null.
      m_CmServiceSetup = cmServiceSetup;
      Bootstrap(chromeleonBinPath: GetChromeleonBinPath(), useAssemblyResolver: true, initializeChromeleonLogging: true, doArchitectureCheck: doArchitectureCheck);
      RegisterScope();
    }

    #endregion

    #region Properties

    private static ILog Logger
    {
      get { return s_Logger ?? (s_Logger = LogManager.GetLogger(typeof(CmSdkScope))); }
    }

    /// <summary>
    /// Shared by all scopes in the process; each Bootstrap overwrites it. Monitor locks are
    /// reentrant, so GetChromeleonBinPath can hold this lock across its check and set.
    /// </summary>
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

    /// <summary>
    /// Replaced on every Bootstrap.
    /// </summary>
    private static IList<string> ProbingPaths { get; set; }

    #endregion

    #region Methods

    /// <summary>
    /// The bootstrap type is loaded by name at run time. Any failure here is logged before it
    /// propagates to the caller.
    /// </summary>
    private IServiceResolver CreateServiceResolver()
    {
      try
      {
        string versionNumber = Assembly.GetExecutingAssembly().GetName().Version.ToString();
        var bootstrap = Type.GetType(String.Format(BootStrapType, versionNumber));
        var parameter = new object[] { m_CmServiceSetup };

        // PrepareService is static, hence the null target; the setup argument may be null.
        var builder = bootstrap.GetMethod("PrepareService").Invoke(null, parameter) as Autofac.ContainerBuilder;

        // A result that is not a ContainerBuilder is reported as InvalidOperationException.
        return builder == null ? throw new InvalidOperationException(Resources.InternalError) : (IServiceResolver)new ServiceResolver(builder, m_SdkServiceRegistrationAction, s_TypesWithThreadLocalScope);
      }
      catch (Exception ex)
      {
        Logger.Error("Failed to initialize service container", ex);
        throw;
      }
    }

    /// <summary>
    /// Built on first access only; the lock keeps concurrent first callers from building two
    /// containers.
    /// </summary>
    internal IServiceResolver ServiceResolver
    {
      get
      {
        lock (m_ServicesSync)
        {
          if (m_SdkServiceResolver == null)
          {
            m_SdkServiceResolver = CreateServiceResolver();
          }
        }

        return m_SdkServiceResolver;
      }
    }


    [DllImport("advapi32", CharSet = CharSet.Auto)]
    private static extern int RegOpenKeyEx(UIntPtr hKey, string subKey, uint options, int sam, out IntPtr phkResult);

    [DllImport("advapi32", CharSet = CharSet.Auto)]
    private static extern int RegQueryValueEx(IntPtr hKey, string lpValueName, int lpReserved, out uint lpType, StringBuilder lpData, ref uint lpcbData);

    /// <summary>
    /// Returns an empty string, never null, when the key or value cannot be read or any exception
    /// occurs. The first query passes no buffer and only learns the size in bytes.
    /// </summary>
    internal static string GetKeyValue(string strSubKey, string strKey)
    {
      string strResult = String.Empty;

      var resultMain = new UIntPtr(0x80000002u);
      const uint options = 0;

      // 513 = KEY_QUERY_VALUE | KEY_WOW64_32KEY
      IntPtr pRegKey;
      uint type;
      uint dataLength = 0;

      try
      {
        // Open the key.
        if ((RegOpenKeyEx(resultMain, strSubKey, options, 513, out pRegKey) == 0) &&
            (RegQueryValueEx(pRegKey, strKey, 0, out type, null, ref dataLength) == 0))
        {
          // Allocate a string large enough to hold the value.
          var stringBuilder = new StringBuilder((int)dataLength);
          RegQueryValueEx(pRegKey, strKey, 0, out type, stringBuilder, ref dataLength);
          strResult = stringBuilder.ToString();
        }
      }
      catch (Exception)
      {
        // ignored
      }

      return strResult;
    }

    /// <summary>
    /// Initializes the logging, assembly resolving and many other important things, that the scope is working properly.
    /// </summary>
    private static void Bootstrap(string chromeleonBinPath, bool useAssemblyResolver, bool initializeChromeleonLogging, bool doArchitectureCheck)
    {
      // Must be set before InitSdkLogging, which reads sdklog.config from this path.
      ChromeleonBinPath = chromeleonBinPath;

      // SDK logging comes first so the following steps can log. A missing sdklog.config throws and
      // stops the bootstrap.
      InitSdkLogging();
      // ToList evaluates the lazy path sequence once. The list is empty if the config file cannot
      // be read.
      ProbingPaths = GetChromeleonProbingPaths(chromeleonBinPath).ToList();

      if (useAssemblyResolver)
      {
        Logger.Info("Hook up SDK assembly resolver");
        AssemblyResolver.AddSearchFolder(ChromeleonBinPath);
        AssemblyResolver.AddSearchFolders(ProbingPaths);
      }

      if (initializeChromeleonLogging)
      {
        InitInternalLogging();
      }

      if (doArchitectureCheck)
      {
        // Runs last, so its warnings go to the logging configured above.
        CheckArchitecture();
      }
    }

    internal static IEnumerable<string> GetChromeleonProbingPaths(string chromeleonBinPath)
    {
      try
      {
        using (var stream = new FileStream(Path.Combine(chromeleonBinPath, "Chromeleon.exe.config"), FileMode.Open, FileAccess.Read))
        {
          var doc = new XPathDocument(stream);
          var nav = doc.CreateNavigator();

          var ns = new XmlNamespaceManager(nav.NameTable);
          // The assemblyBinding elements live in this namespace; without the prefix the XPath
          // matches nothing.
          ns.AddNamespace("smc", "urn:schemas-microsoft-com:asm.v1");

          var privatePathNav = doc.CreateNavigator().SelectSingleNode("configuration/runtime/smc:assemblyBinding/smc:probing/@privatePath", ns);
          if (privatePathNav != null)
          {
            return privatePathNav.Value.Split(new[] { ';', ' ' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(relPath => Path.Combine(chromeleonBinPath, relPath));
          }
        }
      }
      catch (Exception exception)
      {
        Logger.Error("An exception occurred while reading configuration file Chromeleon.exe.config", exception);
      }

      return Enumerable.Empty<string>();
    }

    /// <summary>
    /// Registers the scope in the instance list, otherwise the Item types can't find a valid SDK instance.
    /// </summary>
    private void RegisterScope()
    {
      // Registered before the first service resolution, because item types look up the scope
      // through this registry.
      CmSdk.RegisterScope(this);

      try
      {
        //Get chromeleon scope if we need logger more than outside
        m_ChromeleonScope = GetService<ICmServiceLocatorScope>();
      }
      catch (Exception exception)
      {
        Logger.Error(exception);
        // An SdkException wrapped by the reflective bootstrap call is rethrown unwrapped so
        // callers see the SdkException itself.
        var sdkException = exception.InnerException as Interfaces.Common.SdkException;
        if (sdkException != null)
        {
          throw sdkException;
        }
        throw;
      }
    }

    /// <summary>
    /// Throws SdkException unless the host executable requires 32-bit. If no assembly can be
    /// determined, the check is skipped.
    /// </summary>
    private static void CheckArchitecture()
    {
      var asm = Assembly.GetEntryAssembly();

      if (asm == null)
      {
        Logger.Warn("No entry assembly found, perhaps unit testing?");
        try
        {
          string fileName = Process.GetCurrentProcess().MainModule.FileName;
          // Loads metadata only, enough to read the PE kind.
          asm = Assembly.ReflectionOnlyLoadFrom(fileName);
        }
        catch (Exception ex)
        {
          Logger.Warn("Failed to retrieve the assembly information from the current process, therefore an architecture check is not possible", ex);
        }
      }

      if (asm == null)
      {
        return;
      }

      PortableExecutableKinds peKind;
      ImageFileMachine machine;
      asm.ManifestModule.GetPEKind(out peKind, out machine);

      if ((peKind & PortableExecutableKinds.Required32Bit) != PortableExecutableKinds.Required32Bit)
      {
        throw new Interfaces.Common.SdkException(Resources.WrongArchitecture);
      }
    }

    /// <summary>
    /// If the source does not exist it is created first; failures propagate to the caller.
    /// </summary>
    private static void WriteApplicationEventLog(string message, EventLogEntryType type)
    {
      if (!EventLog.SourceExists(EventLogSourceName))
      {
        EventLog.CreateEventSource(EventLogSourceName, EventLogName);
      }

      EventLog.WriteEntry(EventLogSourceName, message, type);
    }

    /// <summary>
    /// Cached after the first registry read. The lock covers both the check and the set. Failures
    /// are written to the event log and surface as SdkException; the result is InstDir plus "bin".
    /// </summary>
    public static string GetChromeleonBinPath()
    {
      try
      {
        lock (s_BinPathSync)
        {
          if (string.IsNullOrEmpty(ChromeleonBinPath))
          {
            String chromeleonInstallationPath = GetKeyValue(ChromeleonSubKey, InstDirKey);
            if (string.IsNullOrEmpty(chromeleonInstallationPath))
            {
              throw new Interfaces.Common.SdkException(Resources.InvalidChromeleonRegistry);
            }

            ChromeleonBinPath = Path.Combine(chromeleonInstallationPath, "bin");
          }
          return ChromeleonBinPath;
        }
      }
      catch (Interfaces.Common.SdkException)
      {
        // The event log is used because logging may not be configured yet.
        WriteApplicationEventLog(Resources.InvalidChromeleonRegistry, EventLogEntryType.Error);
        throw;
      }
      catch (Exception ex)
      {
        WriteApplicationEventLog(ex.Message, EventLogEntryType.Error);
        throw new Interfaces.Common.SdkException(Resources.InvalidChromeleonRegistry, ex);
      }
    }

    private static void InitInternalLogging()
    {
      ILoggerRepository repository;
      // An existing repository is reset so that creating a scope again replaces its configuration
      // instead of adding appenders twice.
      if (LoggerManager.RepositorySelector.ExistsRepository(InternalLogRepositoryName))
      {
        repository = LogManager.GetRepository(InternalLogRepositoryName);
        repository.ResetConfiguration();
      }
      else
      {
        repository = LogManager.CreateRepository(InternalLogRepositoryName);
      }

      XmlConfigurator.Configure(repository, new FileInfo(Path.Combine(ChromeleonBinPath, InternalLogConfigFileName)));
    }

    /// <summary>
    /// Initializes the logger with the sdklog.config.
    /// </summary>
    private static void InitSdkLogging()
    {
      ILoggerRepository repository;
      if (LoggerManager.RepositorySelector.ExistsRepository(SdkLogRepositoryName))
      {
        repository = LogManager.GetRepository(SdkLogRepositoryName);
        repository.ResetConfiguration();
      }
      else
      {
        repository = LogManager.CreateRepository(SdkLogRepositoryName);
      }

      var configFilePath = Path.Combine(ChromeleonBinPath, SdkLogConfigFileName);
      // Without this file no log4net output is possible, so the error goes to the event log before
      // the exception is thrown.
      if (!File.Exists(configFilePath))
      {
        WriteApplicationEventLog(Resources.LoggingInitializationFailed, EventLogEntryType.Error);
        throw new Interfaces.Common.SdkException(Resources.LoggingInitializationFailed);
      }
      XmlConfigurator.Configure(repository, new FileInfo(configFilePath));
    }

    /// <summary>
    /// Returns the interface service implementation.
    /// </summary>
    internal T GetService<T>() where T : class
    {
      // Same lock as ServiceResolver; nesting is allowed because Monitor locks are reentrant.
      lock (m_ServicesSync)
      {
        return ServiceResolver.GetService<T>();
      }
    }

    /// <summary>
    /// Returns the interface service implementation.
    /// If scope has no cm service scope, null is returned
    /// </summary>
    internal T GetServiceFromCmScope<T>() where T : class
    {
      // Null when resolution in RegisterScope returned no service.
      if (m_ChromeleonScope == null)
      {
        return null;
      }
      return m_ChromeleonScope.GetService<T>();
    }

    internal void ResetServiceContainer()
    {
      // The next ServiceResolver access builds a new container.
      m_SdkServiceResolver = null;
    }

    private void Dispose(bool disposing)
    {
      // Repeated calls do nothing.
      if (!m_Disposed)
      {
        if (disposing)
        {
          if (m_SdkServiceResolver != null)
          {
            // Locked so disposal does not overlap a running GetService.
            lock (m_ServicesSync)
            {
              m_SdkServiceResolver.Dispose();
            }
          }

          CmSdk.DeRegisterScope(this);
        }

        m_Disposed = true;
      }
    }

    public void Dispose()
    {
      Dispose(disposing: true);
      GC.SuppressFinalize(this);
    }
    #endregion
  }
}
