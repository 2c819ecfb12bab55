using System;
using System.ComponentModel;
using System.Threading.Tasks;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Queue;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments
{
    /// <summary>
    /// Instrument status with respect to the connection to its server
    /// </summary>
    public enum Progress
    {
        /// <summary>
        /// Instrument is not connected to a server and the connection is not initiated.
        /// </summary>
        NotStarted,

        /// <summary>
        /// Connection to a server is requested.
        /// </summary>
        Started,

        /// <summary>
        /// The instrument is in a connected state (it exposes its property set).
        /// </summary>
        Completed,

        /// <summary>
        /// Connection could not be established.
        /// </summary>
        Failed,

        /// <summary>
        /// The final state of the connection is not known.
        /// </summary>
        Unknown
    }

    /// <summary>
    /// Run state of instrument
    /// </summary>
    public enum InstrumentRunState
    {
        /// <summary>
        /// The instrument is in a ready-to-execute state but there is no command or method currently executing
        /// </summary>
        Idle,
        /// <summary>
        /// Every member after Idle takes its number from its position, so inserting a member here
        /// shifts the values of all that follow.
        /// </summary>
        RunningSequenceQueue,
        /// <summary>
        /// No execute method on IInstrument shares a name with wake-up; the startup, standby and
        /// shutdown states share names with ExecuteSmartStartup, ExecuteSmartStandby and
        /// ExecuteSmartShutdown.
        /// </summary>
        ExecutingManualWakeUp,
        ExecutingManualStartup,
        ExecutingManualSmartShutdown,
        ExecutingManualSmartStandby,
        ExecutingMethod,
        ExecutingScript,
        MonitoringBaseline,
        /// <summary>
        /// Last member; states added after it leave all existing values unchanged.
        /// </summary>
        DiagnosticRun
    }

    /// <summary>
    /// To select the type of method check that should be performed
    /// </summary>
    public enum MethodCheckOption
    {
        /// <summary>
        /// Method is checked for invalid (markup) properties
        /// </summary>
        SemanticCheck,

        /// <summary>
        /// The instruments' readiness state is evaluated
        /// </summary>
        ReadyCheck
    }
    
    /// <summary>
    /// How to format the value when getting a property value
    /// </summary>
    public enum PropertyValueFormatOption
    {
        /// <summary>
        /// The returned string resembles the actual value.
        /// </summary>
        None,

        /// <summary>
        /// The returned string is localized for the current system user.
        /// </summary>
        Localized
    }

    /// <summary>
    /// How to parse the value when setting a property value
    /// </summary>
    public enum PropertyValueParseOption
    {
        /// <summary>
        /// The string is parsed as invariant and assigned to the property if ot is a valid value for the property.
        /// </summary>
        None,

        /// <summary>
        /// The string is parsed localized and assigned to the property if ot is a valid value for the property.
        /// </summary>
        Localized
    }

    /// <summary>
    /// Provides access to an instrument
    /// </summary>
    public interface IInstrument : INotifyPropertyChanged, IDisposable
    {
        /// <summary>
        /// Tries to get the value of a generic symbol. Generic symbols are custom variables or
        /// special symbols depending on the type of device.
        /// </summary>
        /// <param name="deviceName">Name of device (see also <see cref="IDevice.Name"/>)</param>
        /// <param name="genericName">Name of generic symbol: the name of the custom variable
        /// or the name of the special symbol</param>
        /// <param name="value">The return value</param>
        /// <returns>True if the value was obtained successfully; otherwise false.</returns>
        bool TryGetGenericSymbolValue(
            string deviceName,
            string genericName,
            out IStringValue value);

        /// <summary>
        /// Tries to get the value of a generic symbol. Generic symbols are custom variables or
        /// special symbols depending on the type of device.
        /// </summary>
        /// <param name="deviceName">Name of device (see also <see cref="IDevice.Name"/>)</param>
        /// <param name="genericName">Name of generic symbol: the name of the custom variable
        /// or the name of the special symbol</param>
        /// <param name="value">The return value</param>
        /// <returns>True if the value was obtained successfully; otherwise false.</returns>
        bool TryGetGenericSymbolValue(
            string deviceName,
            string genericName,
            out INumericValue value);

        /// <summary>
        /// Sets the value of a generic symbol. Generic symbols are custom variables or
        /// special symbols depending on the type of device.
        /// </summary>
        /// <param name="deviceName">Name of device (see also <see cref="IDevice.Name"/>)</param>
        /// <param name="genericName">Name of generic symbol: the name of the custom variable
        /// or the name of the special symbol</param>
        /// <param name="value">The string based value used to set the generic symbol's value</param>
        IReadyCheckResults SetGenericSymbolValue(string deviceName, string genericName, string value, bool ignoreWarnings);

        /// <summary>
        /// Gets the value of a generic symbol as string.
        /// </summary>
        /// <param name="deviceName">Name of device (see also <see cref="IDevice.Name"/>)</param>
        /// <param name="symbolName">Name of generic symbol</param>
        /// <param name="formatOption">How to format the value</param>
        /// <returns>String representation of the symbol's value</returns>
        [Obsolete]
        string GetGenericSymbolValue(string deviceName, string symbolName, PropertyValueFormatOption formatOption);

        /// <summary>
        /// Gets the instrument connection status.
        /// </summary>
        Progress Connection { get; }

        /// <summary>
        /// Gets the name of the instrument (same as <see cref="ISymbol.Name"/> of root symbol <see cref="RootSymbol"/>).
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the unique name of the instrument
        /// </summary>
        string UniqueName { get; }

        /// <summary>
        /// Gets the unique address of the instrument (same as property <see cref="ISymbol.Path"/> of root symbol <see cref="IInstrument.RootSymbol"/>)
        /// </summary>
        Uri ApplicationUri { get; }

        /// <summary>
        /// Only a name; to reach the server object, look it up through IInstrumentAccess, whose
        /// FindServer throws ArgumentException for an unavailable server while TryFindServer
        /// returns false.
        /// </summary>
        string ServerName { get; }

        /// <summary>
        /// Gets the current run state of the instrument
        /// </summary>
        InstrumentRunState RunState { get; }

        /// <summary>
        /// Gets the property and command tree of the instrument (only available after <see cref="Connection"/> is completed)
        /// </summary>
        ISymbol RootSymbol { get; }

        /// <summary>
        /// Requests to asynchronously establish a connection with the instrument. Call this method to update the property set
        /// of the instrument from the server. If the expected state of deviceis not available, the method retries the connection
        /// several times.
        /// </summary>
        /// <returns>A task</returns>
        Task<Progress> ConnectAsync();

        /// <summary>
        /// Requests to asynchronously establish a connection with the instrument.
        /// </summary>
        /// <param name="callback">The async callback to be invoked when the async request completes.</param>
        /// <param name="state">A user state object.</param>
        /// <returns>Async result</returns>
        IAsyncResult BeginConnect(AsyncCallback callback, object state);

        /// <summary>
        /// Ends an asynchronous connect to the instrument.
        /// </summary>
        /// <param name="asyncResult">Result of the associated begin connect</param>
        /// <returns>The connection status.</returns>
        Progress EndConnect(IAsyncResult asyncResult);

        /// <summary>
        /// Requests to disconnect from server
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Take control of the instrument to control its property values and execute commands and methods.
        /// This method is blocked while an instrument method is executing.
        /// </summary>
        void TakeControl();

        /// <summary>
        /// Releases control over the instrument.
        /// This method is blocked while an instrument method is executing.
        /// Note that this method may block for some time while Chromeleon waits for the manual control operation to complete.
        /// </summary>
        void ReleaseControl();

        /// <summary>
        /// True if the instrument is currently controlled remotely (e.g., by a client or by the processing of a queue).
        /// Use <seealso cref="TakeControl"/> and <seealso cref="ReleaseControl"/> to control the instrument.
        /// </summary>
        bool Controlled { get; }

        /// <summary>
        /// Indicates whether the instrument's control state allows the currently connected user to take control.
        /// </summary>
        bool UserCanTakeControl { get; }

        /// <summary>
        /// Indicates the user that has control over the instrument is another user than the current user.
        /// This is different from <see cref="Controlled"/> when the instrument is controlled by Chromeleon.
        /// </summary>
        string UserWithControl { get; }

        /// <summary>
        /// Executes a property change
        /// </summary>
        /// <param name="propertyPath">Full path of the property</param>
        /// <param name="parseOption">Determines whether the <paramref name="propertyValue"/> will be parsed
        /// using the Chromeleon's invariant culture or the localized culture of the current thread</param>
        /// <param name="propertyValue">Value to set</param>
        /// <param name="ignoreWarnings">Whether the instrument should be put into the desired state after
        /// all warnings from ready check were ignored.</param>
        /// <returns>
        /// A list of messages created while checking whether the commands to set the property can be safely processed by the instrument.
        /// </returns>
        IReadyCheckResults RequestPropertyChange(
            string propertyPath,
            string propertyValue,
            PropertyValueParseOption parseOption,
            bool ignoreWarnings);  

        /// <summary>
        /// Tries to read the property value, blocking the calling thread until the instrument provides the information.
        /// For most properties this returns immediately; only a small number of properties return their value asynchronously.
        /// Note that the manual control level must be sufficient to allow read access to this property.
        /// </summary>
        /// <param name="propertyName">Name of the property</param>
        /// <param name="formatOption">How to format the property value.
        /// Only formatting scheme Localized is currently supported.</param>
        /// <param name="propertyValue">String representation of property's value </param>
        /// <returns>True of reading the property value was successful</returns>
        bool TryGetPropertyValue(string propertyName, PropertyValueFormatOption formatOption, out string propertyValue);

        /// <summary>
        /// Executes a method, blocking the calling thread until the execution is complete.
        /// </summary>
        /// <param name="commandName">Command to execute</param>
        /// <param name="parseOption">Determines how to parse the strings from the <paramref name="parameters"/> parameter.</param>
        /// <param name="parameters">Parameter values for the method. Can be null if no parameter is expected.</param>
        /// <param name="ignoreWarnings">Whether the instrument should execute the command after
        /// all warnings from ready check were ignored.</param>
        /// <returns>
        /// A list of messages created while checking whether the instrument is in a safe state to process the command.
        /// </returns>
        IReadyCheckResults ExecuteCommand(
            string commandName,
            System.Collections.Generic.Dictionary<string, string> parameters,
            PropertyValueParseOption parseOption,
            bool ignoreWarnings);

        /// <summary>
        /// Executes a method without parameters, blocking the calling thread until the execution is complete.
        /// </summary>
        /// <param name="commandName">Command to execute</param>
        /// <param name="ignoreWarnings">Whether the instrument should execute the method after
        /// all warnings from ready check where ignored.</param>
        /// <returns>
        /// A list of messages created while checking whether the instrument is in a safe state to process the command.
        /// </returns>
        IReadyCheckResults ExecuteCommand(string commandName, bool ignoreWarnings);

        /// <summary>
        /// Checks whether the instrument is in a safe state to process the method.
        /// </summary>
        /// <param name="method">Methods to be checked</param>
        /// <param name="methodCheckOption">Whether to perform a semantic or a ready check</param>
        /// <returns>
        /// A list of messages created while checking whether <paramref name="method">method</paramref>
        /// is valid and whether the instrument is in a safe state to process the method.
        /// </returns>
        IReadyCheckResults CheckMethod(IInstrumentMethod method,
            MethodCheckOption methodCheckOption);

        /// <summary>
        /// Executes a method, blocking the calling thread until the execution is complete.
        /// </summary>
        /// <param name="method">Method to execute</param>
        /// <param name="ignoreWarnings">Whether the instrument should execute the method after
        /// all warnings from ready check where ignored.</param>
        /// <returns>
        /// A list of messages created while checking whether <paramref name="method">method</paramref>
        /// is valid and whether the instrument is in a safe state to process the method.
        /// </returns>
        IReadyCheckResults ExecuteMethod(IInstrumentMethod method, bool ignoreWarnings);

        /// <summary>
        /// Interface that allows to execute sequence queue operations on the program manager
        /// </summary>
        IQueueControl QueueControl { get; }

        /// <summary>
        /// Returns all injector device names the instrument offers.
        /// </summary>
        /// <returns>
        /// List of injection device names. The instrument can contain more than one injector device, there is
        /// a single run time symbol Inject for each device. The device set to which each injection belongs is
        /// not expressed in the injection tray.
        /// </returns>
        System.Collections.Generic.IEnumerable<string> GetInjectDeviceNames();

        /// <summary>
        /// Returns all available positions for all injection drawers (the complete rack). The visibility of
        /// the positions within the individual queue item tables is controlled by their (predefined) device sets.
        /// </summary>
        /// <returns>All positions for all drawers</returns>
        IPositionResult GetSamplerPositions();

        /// <summary>
        /// Returns all available positions for all injection drawers of a certain injection device. 
        /// </summary>
        /// <returns>All positions for all drawers</returns>
        IPositionResult GetSamplerPositions(string injectDeviceName);

        /// <summary>
        /// Event representing change of sampler positions within the whole sampler.
        /// </summary>
        event EventHandler<SamplerPositionsChangedEventArgs> SamplerPositionsChanged;

        /// <summary>
        /// Gets information about the injection process
        /// </summary>
        IAuditTrailMessages OnlineAuditTrail { get; }

        /// <summary>
        /// Gets information about the type of the Volume field of a sample component.
        /// This method only works if the instrument configuration contains exactly one 
        /// injection device.
        /// </summary>
        ITypeNumeric GetInjectVolumeType();
        
        /// <summary>
        /// Gets information about the type of the Volume field of a sample component
        /// </summary>
        ITypeNumeric GetInjectVolumeType(string injectDeviceName);

        /// <summary>
        /// Executes instrument smart startup configuration and blocks the calling thread until the execution is complete.
        /// </summary>
        /// <param name="url">The instrument method type to check whether it is allowed to be run as smart start. Must be <see langword="null"/>
        /// or a URL describing a valid instrument method type.</param>
        /// <param name="ignoreWarnings">Whether the instrument should execute the method after
        /// all warnings from ready check where ignored.</param>
        /// <returns>
        /// A list of messages created while checking whether the instrument is in a safe state to process the method.
        /// </returns>
        IReadyCheckResults ExecuteSmartStartup(Uri url, bool ignoreWarnings);

        /// <summary>
        /// Executes instrument smart startup configuration and blocks the calling thread until the execution is complete.
        /// </summary>
        /// <param name="ignoreWarnings">Whether the instrument should execute the method after
        /// all warnings from ready check where ignored.</param>
        /// <returns>
        /// A list of messages created while checking whether the instrument is in a safe state to process the method.
        /// </returns>
        IReadyCheckResults ExecuteSmartStartup(bool ignoreWarnings);

        /// <summary>
        /// Executes instrument smart standby configuration and blocks the calling thread until the execution is complete.
        /// </summary>
        /// <param name="ignoreWarnings">Whether the instrument should execute the method after
        /// all warnings from ready check where ignored.</param>
        /// <returns>
        /// A list of messages created while checking whether the instrument is in a safe state to process the method.
        /// </returns>
        IReadyCheckResults ExecuteSmartStandby(bool ignoreWarnings);

        /// <summary>
        /// Executes instrument smart shutdown configuration and blocks the calling thread until the execution is complete.
        /// </summary>
        /// <param name="ignoreWarnings">Whether the instrument should execute the method after
        /// all warnings from ready check where ignored.</param>
        /// <returns>
        /// A list of messages created while checking whether the instrument is in a safe state to process the method.
        /// </returns>
        IReadyCheckResults ExecuteSmartShutdown(bool ignoreWarnings);

        /// <summary>
        /// Executes the given <paramref name="command"/> synchronously and returns the <paramref name="command"/>'s output.
        /// </summary>
        /// <param name="moduleName">The name of the module that the command is executed on.</param>
        /// <param name="command">The command to execute.</param>
        /// <returns>Returns the output of the executed <paramref name="command"/>.</returns>
        string ExecuteExternalDriverCommand(string moduleName, string command);   

        /// <summary>
        /// Gets the error occurred during the task
        /// </summary>
        string Error { get; }

        bool OnlineValuesReady { get; }
    }

    /// <summary>
    /// Entry point to servers and instruments. FindServer throws InvalidOperationException when the
    /// service connection failed and ArgumentException for an unavailable server; TryFindServer and
    /// TryFindInstrument report failure through their return value instead.
    /// </summary>
    public interface IInstrumentAccess
    {
        /// <summary>
        /// Creates an instance of <see cref="IReadyCheckResultItem"/> with the specified parameters
        /// </summary>
        /// <param name="message">Text of the reason including contributing devices</param>
        /// <param name="level">The severity level</param>
        /// <param name="sourceUrl">The URL of the source that caused the ready check result</param>
        /// <param name="deviceName">The name of the device associated to the check</param>
        /// <returns></returns>
        IReadyCheckResultItem CreateReadyCheckResultItem(string message, AuditLevel level, Uri sourceUrl, string deviceName);

        /// <summary>
        /// Changes are signalled only by CollectionModified, which does not say which server was
        /// added or removed, so listeners must enumerate again.
        /// </summary>
        INotifyCollection<IInstrumentServer> Servers { get; }

        /// <summary>
        /// Instruments are also reachable per server through IInstrumentServer.Instruments; both
        /// collections signal changes without item details.
        /// </summary>
        INotifyCollection<IInstrument> Instruments { get; }

        /// <summary>
        /// Returns the server instance that provides the specified URL syntax
        /// </summary>
        /// <param name="hostName">The name of the server to find.</param>
        /// <returns>The instrument server that preserves to the requested <paramref name="hostName"/>.</returns>
        /// <exception cref="System.InvalidOperationException">If the client was not able to connect to the Chromeleon service.
        /// Inspect <see cref="IInstrumentAccess.Status"/> for more details.</exception>
        /// <exception cref="ArgumentException">If the requested server is not available.
        /// Inspect <see cref="IInstrumentAccess.Servers"/> to determine whether the server is available.</exception>
        IInstrumentServer FindServer(string hostName);

        /// <summary>
        /// Tries to find the server instance that provides the specified URL syntax
        /// </summary>
        /// <param name="hostName">The name of the server to find.</param>
        /// <param name="requestedServer">Contains the server instance if the function succeeds.</param>
        /// <returns><see langword="true"/> if the server was found. <see langword="false"/> otherwise.</returns>
        bool TryFindServer(string hostName, out IInstrumentServer requestedServer);

        /// <summary>
        /// Tries to find the server instance that provides the instrument with the specified address
        /// </summary>
        /// <param name="address">The address of the instrument to find.</param>
        /// <param name="requestedInstrument">Contains the instrument instance if the function succeeds.</param>
        /// <returns><see langword="true"/> if the instrument was found. <see langword="false"/> otherwise.</returns>
        bool TryFindInstrument(Uri address, out IInstrument requestedInstrument);

        /// <summary>
        /// When FindServer throws InvalidOperationException, this status gives the state of the
        /// connection attempt.
        /// </summary>
        AccessStatus Status { get; }
    }

    /// <summary>
    /// One server and the instruments it hosts, addressed by Name and Address.
    /// </summary>
    public interface IInstrumentServer
    {
        string Name { get; }
        
        /// <summary>
        /// This addresses the server; IInstrumentAccess.TryFindInstrument expects an instrument
        /// address such as IInstrument.ApplicationUri.
        /// </summary>
        Uri Address { get; }
        
        /// <summary>
        /// A single flag for all hosted instruments; to find which one is running, check
        /// Instruments and each IInstrument.RunState.
        /// </summary>
        bool IsAnyInstrumentRunning { get; }
        
        /// <summary>
        /// Changes are signalled by CollectionModified with no item details.
        /// </summary>
        INotifyCollection<IInstrument> Instruments { get; }
    }

    /// <summary>
    /// Outcome of a sampler position lookup. Read Successful first; ErrorMessage explains a failure
    /// and Positions holds the positions found.
    /// </summary>
    public interface IPositionResult
    {
        bool Successful { get; }

        string ErrorMessage { get; }

        /// <summary>
        /// Covers all drawers, or the drawers of one inject device when GetSamplerPositions is
        /// given that device's name.
        /// </summary>
        System.Collections.Generic.IEnumerable<IRackPosition> Positions { get; }
    }

    /// <summary>
    /// One position in a sampler rack, identified by tray and tube names.
    /// </summary>
    public interface IRackPosition
    {
        string TrayName { get; }

        string TubeName { get; }

        string PositionPrefix { get; }
    }
}
