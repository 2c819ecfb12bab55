// Stand-in for the host's instrument client (Dionex.Chromeleon.Instruments.Client and .Extensions): a
// plain instrument server on this machine, read from Instruments.xml (beside this assembly, or the file
// named by BRIMEREL_INSTRUMENTS_FILE). Connecting, taking and releasing control, online-control methods
// that set properties and run commands, ready checks computed from the symbols, smart operations, the
// sequence queue that runs the injections of its sequences through their states with run events, and
// the online audit trail of all this.
namespace Dionex.Chromeleon.Instruments.Client.Extensions
{
    public interface IDxControlExtensions
    {
        void SetDxControlOperationMode(bool newDxControlOperationMode);
        void PauseQueueRunAfterEachInjection(bool pauseAfterEachInjection);
        void ContinueToNextStage();
        void ContinueToNextInjection();
    }
}

namespace Dionex.Chromeleon.Instruments.Client
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Threading;
    using Dionex.Chromeleon.Common.DataTypes;
    using Dionex.Chromeleon.Common.Symbols.Expressions;
    using Dionex.Chromeleon.Common.Symbols.Interfaces;
    using Dionex.Chromeleon.InstrumentMethod.Interfaces;
    using Dionex.Chromeleon.Instruments.Client.Extensions;
    using Dionex.Chromeleon.Instruments.Server;
    using Dionex.Common.Utilities;
    using Category = Dionex.InstrumentServerInterfaces.AuditTrailMessageCategory;

    public enum Progress { NotStarted, Started, Completed, Failed }

    public enum InstrumentRunState
    {
        Idle, RunningSequenceQueue, ExecutingQueueWakeUp, ExecutingQueueSmartStartup, ExecutingManualWakeUp, ExecutingManualStartup,
        ExecutingManualSmartShutdown, ExecutingManualSmartStandby, ExecutingMethod, ExecutingScript, MonitoringBaseline
    }

    public enum StopOption { Immediately, AfterInjection, AfterSequence }

    public enum SequenceQueueState { Starting, Stopping, Running, Idle }

    public enum ReadyCheckState { Started, WaitingForTransfers, WaitingForResults, Completed }

    public enum ReadyCheckOperation { ReadyCheck, CheckAndStart, ForceStart }

    public enum MethodCheckOption { SemanticCheck, ReadyCheck }

    public enum ConnectionDemands { OnlineControl }

    public class InstrumentException : Exception
    {
        public InstrumentException(string message) : base(message) { }
    }

    public static class InstrumentPropertyNames
    {
        public const string Connection = "Connection";
        public const string Name = "Name";
        public const string RunState = "RunState";
        public const string Controlled = "Controlled";
        public const string UserCanTakeControl = "UserCanTakeControl";
        public const string UserWithControl = "UserWithControl";
        public const string SymbolTable = "SymbolTable";
        public const string Error = "Error";
    }

    public static class QueueControlPropertyNames
    {
        public const string QueueItemsReady = "QueueItemsReady";
        public const string EmergencyMethod = "EmergencyMethod";
        public const string CurrentInjectionUri = "CurrentInjectionUri";
        public const string PreviousInjectionUri = "PreviousInjectionUri";
        public const string QueueState = "QueueState";
        public const string CompletionOperation = "CompletionOperation";
    }

    public class InjectionChangedEventArgs : EventArgs
    {
        public InjectionChangedEventArgs(Uri injectionUri) { InjectionUri = injectionUri; }
        public Uri InjectionUri { get; }
    }

    public interface IConnectionDemandsProvider
    {
        ConnectionDemands ConnectionDemands { get; }
    }

    public interface IConnectable
    {
        void ConnectAsync(IConnectionDemandsProvider demands);
        void DisconnectAsync(IConnectionDemandsProvider demands);
    }

    public interface IControllable
    {
        void TakeControl();
        void ReleaseControl();
    }

    public interface IReadyCheckController
    {
        bool Canceled { get; }
        void SetState(ReadyCheckState state);
        void SetOperation(ReadyCheckOperation operation);
    }

    public interface IOnlineControl
    {
        ReadyCheckResults ExecuteSmartStartup(StartSmartXParameters parameters, bool ignoreWarnings);
        string ExecuteExternalDriverCommand(string moduleName, string command);
        ReadyCheckResults ExecuteMethod(IMethod method, bool ignoreWarnings);
        ReadyCheckResults CheckMethod(IMethod method, MethodCheckOption checkOption);
    }

    public interface IInstrumentLogItem
    {
        string Id { get; }
        DateTimeOffset Time { get; }
        double? RetentionTime { get; }
        AuditLevel Level { get; }
        string Message { get; }
        bool OverlappedItem { get; }
        Category ItemType { get; }
        string Device { get; }
    }

    public interface ISequenceQueueUiItem
    {
        Uri SequenceUri { get; }
        Uri DownloadUri { get; }
        SequenceQueueItemState RunState { get; }
        bool Equilibrate { get; }
        bool IsRunning { get; }
        DateTimeOffset? StartTime { get; }
        void SuspendServerUpdates();
        void ResumeServerUpdates();
        ISequenceQueueUiItem Synthesize(DateTimeOffset? startTime);
        ISequenceQueueUiItem Synthesize(bool equilibrate);
    }

    public interface IQueueControl : INotifyPropertyChanged
    {
        event EventHandler<InjectionChangedEventArgs> InjectionStarted;
        event EventHandler<InjectionChangedEventArgs> InjectionEnded;
        SafeBindingList<ISequenceQueueUiItem> QueueItems { get; }
        EmergencyMethod EmergencyMethod { get; }
        Uri CurrentInjectionUri { get; }
        Uri PreviousInjectionUri { get; }
        SequenceQueueState QueueState { get; }
        QueueCompletionOperation CompletionOperation { get; }
        bool EnforceSaveElectronicReport { get; }
        bool EnforcePrintReport { get; }
        bool EnforceExportReport { get; }
        void AddQueueItem(Uri sequenceUrl);
        void RemoveQueueItem(int index);
        void MoveQueueItem(int currentIndex, int newIndex);
        void ResetQueueItemState(Uri sequenceUrl);
        void SetCompletionOperation(QueueCompletionOperation operation);
        ReadyCheckResults SetEmergencyMethod(EmergencyMethod emergencyMethod);
        ReadyCheckResults ReadyCheck(IReadyCheckController controller);
        ReadyCheckResults CheckAndStartQueue(IReadyCheckController controller);
        ReadyCheckResults ForceSequenceQueueStart(IReadyCheckController controller);
        void StopQueue(StopOption stopOption);
        void CreateReportingMonitor(Uri sequenceUrl);
    }

    public interface IInstrument : INotifyPropertyChanged
    {
        Uri ApplicationUri { get; }
        string Name { get; }
        string ServerName { get; }
        string UniqueName { get; }
        string Error { get; }
        ISymbolTable SymbolTable { get; }
        Progress Connection { get; }
        bool QueueItemsReady { get; }
        InstrumentRunState RunState { get; }
        bool Controlled { get; }
        bool UserCanTakeControl { get; }
        string UserWithControl { get; }
        IQueueControl QueueControl { get; }
        SafeBindingList<IInstrumentLogItem> EventLog { get; }
        SafeBindingList<ISequenceQueueUiItem> QueueItems { get; }
        void UpdateQueueItem(int index, ISequenceQueueUiItem item);
    }

    public interface IInstrumentServer
    {
        string Name { get; }
        Uri Address { get; }
        bool IsAnyInstrumentRunning { get; }
        SafeBindingList<IInstrument> Instruments { get; }
    }

    /// <summary>The client's entry: the servers of the settings file, read once per process.</summary>
    public static class InstrumentClient
    {
        private static readonly object s_Sync = new object();
        private static SafeBindingList<IInstrumentServer> s_Servers;

        /// <summary>Why the settings could not be read; null when they were.</summary>
        public static string LoadError { get; private set; }

        /// <summary>
        /// The sequences' injections, in run order; the data layer answers this for its sequences. A
        /// sequence for which it gives nothing cannot be run.
        /// </summary>
        public static Func<Uri, IList<Uri>> ResolveInjections { get; set; } = Dionex.Chromeleon.Data.DataSourceManager.GetInjectionsToRun;

        public static string SettingsFile =>
            Environment.GetEnvironmentVariable("BRIMEREL_INSTRUMENTS_FILE")
            ?? Path.Combine(Path.GetDirectoryName(typeof(InstrumentClient).Assembly.Location), "Instruments.xml");

        public static SafeBindingList<IInstrumentServer> Servers
        {
            get
            {
                lock (s_Sync)
                {
                    if (s_Servers == null)
                    {
                        s_Servers = new SafeBindingList<IInstrumentServer>();
                        try
                        {
                            foreach (var server in InstrumentServerSettings.Load(SettingsFile))
                            {
                                s_Servers.Add(new InstrumentServer(server.Key, server.Value));
                            }
                        }
                        catch (Exception ex) when (ex is IOException || ex is System.Xml.XmlException || ex is UnauthorizedAccessException)
                        {
                            LoadError = ex.Message;
                        }
                    }
                    return s_Servers;
                }
            }
        }
    }

    /// <summary>The address of an instrument on an instrument server: ci://server/instrument.</summary>
    public class InstrumentUri
    {
        public InstrumentUri(string serverName, string instrumentName)
        {
            ApplicationUri = new Uri(new Uri("ci://" + serverName + "/"), Uri.EscapeDataString(instrumentName));
        }

        public Uri ApplicationUri { get; }

        /// <summary>Whether both name the same instrument (server and instrument names ignore case).</summary>
        public static bool IsUriMatch(Uri first, Uri second)
        {
            return first != null && second != null && string.Equals(first.GetLeftPart(UriPartial.Path).TrimEnd('/'),
                second.GetLeftPart(UriPartial.Path).TrimEnd('/'), StringComparison.OrdinalIgnoreCase);
        }
    }

    public class InstrumentServer : IInstrumentServer
    {
        public InstrumentServer(string name, IEnumerable<InstrumentSettings> instruments)
        {
            Name = name;
            Address = new Uri("ci://" + name + "/");
            Instruments = new SafeBindingList<IInstrument>();
            foreach (var settings in instruments)
            {
                Instruments.Add(new Instrument(this, settings));
            }
        }

        public string Name { get; }
        public Uri Address { get; }
        public bool IsAnyInstrumentRunning => Instruments.Any(instrument => instrument.RunState != InstrumentRunState.Idle);
        public SafeBindingList<IInstrument> Instruments { get; }
    }

    public class InstrumentLogItem : IInstrumentLogItem
    {
        private static int s_NextId;

        public InstrumentLogItem(AuditLevel level, Category itemType, string device, string message, double? retentionTime)
        {
            Id = Interlocked.Increment(ref s_NextId).ToString(CultureInfo.InvariantCulture);
            Time = DateTimeOffset.Now;
            Level = level;
            ItemType = itemType;
            Device = device ?? string.Empty;
            Message = message;
            RetentionTime = retentionTime;
        }

        public string Id { get; }
        public DateTimeOffset Time { get; }
        public double? RetentionTime { get; }
        public AuditLevel Level { get; }
        public string Message { get; }
        public bool OverlappedItem => false;
        public Category ItemType { get; }
        public string Device { get; }

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0:HH:mm:ss.fff} {1,-14} {2}", Time, ItemType, Message);
    }

    /// <summary>One instrument of the server: its symbols, control, online control and audit trail.</summary>
    public class Instrument : IInstrument, IOnlineControl, IConnectable, IControllable, IDxControlExtensions, IWcfInstrument
    {
        private readonly object m_Sync = new object();
        private readonly InstrumentServer m_Server;
        private Progress m_Connection = Progress.NotStarted;
        private bool m_QueueItemsReady;
        private InstrumentRunState m_RunState = InstrumentRunState.Idle;
        private string m_UserWithControl;
        private string m_Error = string.Empty;

        public Instrument(InstrumentServer server, InstrumentSettings settings)
        {
            m_Server = server;
            Settings = settings;
            m_UserWithControl = settings.ControlledBy;
            ApplicationUri = new Uri(server.Address, Uri.EscapeDataString(settings.Name));
            QueueControl = new QueueControl(this);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public InstrumentSettings Settings { get; }
        public Uri ApplicationUri { get; }
        public string Name => Settings.Name;
        public string ServerName => m_Server.Name;
        public string UniqueName => m_Server.Name + "/" + Settings.Name;
        public string Error => m_Error;
        public IWcfInstrument WcfInstrument => this;
        public ISymbolTable SymbolTable => m_Connection == Progress.Completed ? Settings.Symbols : null;
        public Progress Connection => m_Connection;
        public bool QueueItemsReady => m_QueueItemsReady;
        public InstrumentRunState RunState => m_RunState;
        public bool Controlled => m_UserWithControl != null;
        public bool UserCanTakeControl => m_UserWithControl == null || m_UserWithControl == CurrentUser;
        public string UserWithControl => m_UserWithControl ?? string.Empty;
        public IQueueControl QueueControl { get; }
        public SafeBindingList<IInstrumentLogItem> EventLog { get; } = new SafeBindingList<IInstrumentLogItem>();
        public SafeBindingList<ISequenceQueueUiItem> QueueItems => QueueControl.QueueItems;
        internal bool PauseAfterEachInjection { get; private set; }
        internal ManualResetEventSlim Continue { get; } = new ManualResetEventSlim(false);

        private static string CurrentUser => Environment.UserName;

        public void UpdateQueueItem(int index, ISequenceQueueUiItem item) => ((QueueControl)QueueControl).Update(index, item);

        internal void Raise(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        internal void Log(AuditLevel level, Category category, string device, string message, double? retentionTime = null)
        {
            lock (EventLog)
            {
                EventLog.Add(new InstrumentLogItem(level, category, device, message, retentionTime));
            }
        }

        internal void SetRunState(InstrumentRunState state)
        {
            m_RunState = state;
            Raise(InstrumentPropertyNames.RunState);
        }

        #region Connection and control

        public void ConnectAsync(IConnectionDemandsProvider demands)
        {
            lock (m_Sync)
            {
                if (m_Connection == Progress.Started)
                {
                    return;
                }
                if (m_Connection == Progress.Completed)
                {
                    // A new connection request of a client is answered with the current state.
                    ThreadPool.QueueUserWorkItem(_ => Raise(InstrumentPropertyNames.Connection));
                    return;
                }
                m_Connection = Progress.Started;
            }
            Raise(InstrumentPropertyNames.Connection);
            ThreadPool.QueueUserWorkItem(_ =>
            {
                if (!Settings.Available)
                {
                    m_Error = string.Format(CultureInfo.InvariantCulture, "The instrument {0} does not answer on {1}.", Name, ServerName);
                    m_Connection = Progress.Failed;
                    Raise(InstrumentPropertyNames.Error);
                    Raise(InstrumentPropertyNames.Connection);
                    return;
                }
                m_Error = string.Empty;
                m_QueueItemsReady = true;
                m_Connection = Progress.Completed;
                Log(AuditLevel.Message, Category.Protocol, null, "Connected to " + UniqueName);
                Raise(InstrumentPropertyNames.SymbolTable);
                Raise(QueueControlPropertyNames.QueueItemsReady);
                Raise(InstrumentPropertyNames.Connection);
            });
        }

        public void DisconnectAsync(IConnectionDemandsProvider demands)
        {
            lock (m_Sync)
            {
                if (m_Connection == Progress.NotStarted)
                {
                    return;
                }
                m_Connection = Progress.NotStarted;
                m_QueueItemsReady = false;
            }
            Raise(InstrumentPropertyNames.SymbolTable);
            Raise(InstrumentPropertyNames.Connection);
        }

        public void TakeControl()
        {
            if (m_Connection != Progress.Completed)
            {
                throw new InstrumentException("The instrument " + Name + " is not connected.");
            }
            if (!UserCanTakeControl)
            {
                throw new InstrumentException(string.Format(CultureInfo.InvariantCulture, "The instrument {0} is controlled by {1}.", Name, m_UserWithControl));
            }
            m_UserWithControl = CurrentUser;
            Log(AuditLevel.Message, Category.Protocol, null, "Control taken by " + CurrentUser);
            Raise(InstrumentPropertyNames.Controlled);
            Raise(InstrumentPropertyNames.UserWithControl);
        }

        public void ReleaseControl()
        {
            if (m_UserWithControl != CurrentUser)
            {
                throw new InstrumentException("The instrument " + Name + " is not controlled by " + CurrentUser + ".");
            }
            if (m_RunState != InstrumentRunState.Idle)
            {
                throw new InstrumentException("The instrument " + Name + " is busy (" + m_RunState + ").");
            }
            m_UserWithControl = null;
            Log(AuditLevel.Message, Category.Protocol, null, "Control released by " + CurrentUser);
            Raise(InstrumentPropertyNames.Controlled);
            Raise(InstrumentPropertyNames.UserWithControl);
        }

        #endregion

        #region Online control

        private ReadyCheckResultItem Item(AuditLevel level, string message, string device = null) => new ReadyCheckResultItem(message, level, ApplicationUri, device);

        /// <summary>The steps of the method's stages, in order.</summary>
        private static IEnumerable<ISymbolStepNode> Steps(IMethod method)
        {
            return method.Children.SelectMany(stage => stage.Children).SelectMany(timeStep => timeStep.Children).OfType<ISymbolStepNode>();
        }

        /// <summary>The value of an expression as text in invariant form (its parse keeps it so): a text constant without its quotes.</summary>
        private static string Text(IValueExpression expression) => expression.ValueAsConstantString ?? expression.Format(ExpressionFormatOptions.None);

        /// <summary>The parameters that the command step gives a value, by name.</summary>
        private static IDictionary<string, string> ParameterValues(ICommandStepNode step)
        {
            return step.StepParameters.Where(p => p.Expression.Format(ExpressionFormatOptions.None).Length > 0).ToDictionary(p => p.Symbol.Name, p => Text(p.Expression), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>Checks every step of the method against the symbols without changing anything.</summary>
        private List<ReadyCheckResultItem> CheckSteps(IMethod method)
        {
            var items = new List<ReadyCheckResultItem>();
            foreach (var step in Steps(method))
            {
                var device = step.Symbol.Path.Split('.')[0];
                var property = step.Symbol as Property;
                var propertyStep = step as IPropertyStepNode;
                if (propertyStep != null)
                {
                    if (property == null || property.ReadOnly)
                    {
                        items.Add(Item(AuditLevel.Error, step.Symbol.Path + " cannot be set.", device));
                        continue;
                    }
                    var error = Validate(property.ValueType, Text(propertyStep.ValueExpression), CultureInfo.InvariantCulture);
                    if (error != null)
                    {
                        items.Add(Item(AuditLevel.Error, step.Symbol.Path + ": " + error, device));
                    }
                }
                var commandStep = step as ICommandStepNode;
                if (commandStep != null)
                {
                    foreach (var parameter in step.Symbol.Children.OfType<IParameter>())
                    {
                        string text;
                        if (!ParameterValues(commandStep).TryGetValue(parameter.Name, out text))
                        {
                            if (parameter.Required)
                            {
                                items.Add(Item(AuditLevel.Error, step.Symbol.Path + ": the parameter " + parameter.Name + " is required.", device));
                            }
                            continue;
                        }
                        var error = Validate(parameter.ValueType, text, CultureInfo.InvariantCulture);
                        if (error != null)
                        {
                            items.Add(Item(AuditLevel.Error, step.Symbol.Path + "." + parameter.Name + ": " + error, device));
                        }
                    }
                }
            }
            return items;
        }

        /// <summary>The error message of the text against the type, or null for a valid value.</summary>
        private static string Validate(IType type, string text, CultureInfo culture)
        {
            object value = text;
            if (type is ITypeNumeric)
            {
                double number;
                if (!double.TryParse(text, NumberStyles.Float, culture, out number))
                {
                    return "'" + text + "' is not a number.";
                }
                value = number;
                var range = ((ITypeNumeric)type).Range;
                if (range != null && (number < range.Minimum || number > range.Maximum))
                {
                    return string.Format(CultureInfo.InvariantCulture, "{0} is out of range [{1} .. {2}].", number, range.Minimum, range.Maximum);
                }
            }
            var result = type.Validate(value, type is ITypeNumeric ? (FormatInfo)NumericFormatInfo.DefaultFormat : StringFormatInfo.DefaultFormat);
            return result.Success ? null : result.ErrorMessage;
        }

        /// <summary>Sets a property from text (checked before) and records it.</summary>
        internal void Apply(string propertyPath, string text, CultureInfo culture, Category category)
        {
            var property = Settings.Symbols.Child(propertyPath) as Property;
            if (property == null)
            {
                throw new InstrumentException("The instrument has no property " + propertyPath + ".");
            }
            var error = property.TrySetText(text, culture);
            if (error != null)
            {
                throw new InstrumentException(error);
            }
            Log(AuditLevel.Normal, category, propertyPath.Split('.')[0], string.Format(CultureInfo.InvariantCulture, "{0} = {1}", propertyPath, property.OnlineSymbolValue.ToString(NumericFormatInfo.DefaultFormat)));
        }

        private void Run(ISymbolStepNode step)
        {
            var propertyStep = step as IPropertyStepNode;
            if (propertyStep != null)
            {
                Apply(step.Symbol.Path, Text(propertyStep.ValueExpression), CultureInfo.InvariantCulture, Category.ManualCommand);
                return;
            }
            var commandStep = (ICommandStepNode)step;
            Log(AuditLevel.Normal, Category.ManualCommand, step.Symbol.Path.Split('.')[0],
                step.Symbol.Path + string.Concat(ParameterValues(commandStep).Select(p => " " + p.Key + "=" + p.Value)));
            foreach (var effect in ((Command)step.Symbol).Effects)
            {
                string text = effect.Value;
                if (effect.FromParameter != null && !ParameterValues(commandStep).TryGetValue(effect.FromParameter, out text))
                {
                    continue;
                }
                Apply(effect.PropertyPath, text, CultureInfo.InvariantCulture, Category.Command);
            }
        }

        private void RequireConnection()
        {
            if (m_Connection != Progress.Completed)
            {
                throw new InstrumentException("The instrument " + Name + " is not connected.");
            }
        }

        private ReadyCheckResultItem ControlItem()
        {
            return m_UserWithControl == CurrentUser ? null
                : Item(AuditLevel.Error, m_UserWithControl == null ? "Take control of " + Name + " first." : Name + " is controlled by " + m_UserWithControl + ".");
        }

        public ReadyCheckResults CheckMethod(IMethod method, MethodCheckOption checkOption)
        {
            RequireConnection();
            var items = CheckSteps(method);
            if (checkOption == MethodCheckOption.ReadyCheck)
            {
                items.AddRange(InstrumentServerSettings.Check(Settings, ApplicationUri));
            }
            return new ReadyCheckResults(items);
        }

        /// <summary>Runs an online-control method when the checks give no error (and no warning, unless ignored).</summary>
        public ReadyCheckResults ExecuteMethod(IMethod method, bool ignoreWarnings)
        {
            RequireConnection();
            var items = CheckSteps(method);
            var control = ControlItem();
            if (control != null) items.Insert(0, control);
            var results = new ReadyCheckResults(items);
            if (results.HasErrors || (results.HasWarnings && !ignoreWarnings))
            {
                return results;
            }
            lock (m_Sync)
            {
                if (m_RunState != InstrumentRunState.Idle)
                {
                    throw new InstrumentException("The instrument " + Name + " is busy (" + m_RunState + ").");
                }
                SetRunState(InstrumentRunState.ExecutingScript);
            }
            try
            {
                foreach (var step in Steps(method))
                {
                    Run(step);
                }
            }
            finally
            {
                SetRunState(InstrumentRunState.Idle);
            }
            return results;
        }

        /// <summary>Smart startup, standby and shutdown: a ready check, then the settings of the operation.</summary>
        public ReadyCheckResults ExecuteSmartStartup(StartSmartXParameters parameters, bool ignoreWarnings)
        {
            RequireConnection();
            var items = new List<ReadyCheckResultItem>();
            var control = ControlItem();
            if (control != null) items.Add(control);
            var results = new ReadyCheckResults(items);
            if (results.HasErrors)
            {
                return results;
            }
            var state = parameters.Operation == SmartXOperation.StandBy ? InstrumentRunState.ExecutingManualSmartStandby
                : parameters.Operation == SmartXOperation.ShutDown ? InstrumentRunState.ExecutingManualSmartShutdown : InstrumentRunState.ExecutingManualStartup;
            var start = parameters.Operation == SmartXOperation.StandBy ? Category.StandbyStart : parameters.Operation == SmartXOperation.ShutDown ? Category.ShutdownStart : Category.StartupStart;
            SetRunState(state);
            try
            {
                Log(AuditLevel.Message, start, null, state + (parameters.Url == null ? string.Empty : " for " + parameters.Url));
                foreach (var effect in Settings.SmartOperations[parameters.Operation])
                {
                    Apply(effect.PropertyPath, effect.Value, CultureInfo.InvariantCulture, Category.Command);
                }
                Log(AuditLevel.Message, start + 1, null, state + " done");
            }
            finally
            {
                SetRunState(InstrumentRunState.Idle);
            }
            return results;
        }

        public string ExecuteExternalDriverCommand(string moduleName, string command)
        {
            RequireConnection();
            throw new InstrumentException("The instrument " + Name + " has no external driver module '" + moduleName + "'.");
        }

        #endregion

        #region DX control

        public void SetDxControlOperationMode(bool newDxControlOperationMode)
        {
            Log(AuditLevel.Message, Category.Protocol, null, "DX control operation mode " + (newDxControlOperationMode ? "on" : "off"));
        }

        public void PauseQueueRunAfterEachInjection(bool pauseAfterEachInjection)
        {
            PauseAfterEachInjection = pauseAfterEachInjection;
            if (!pauseAfterEachInjection) Continue.Set();
        }

        public void ContinueToNextStage() => Continue.Set();

        public void ContinueToNextInjection() => Continue.Set();

        #endregion
    }

    /// <summary>A queue entry: a sequence and its run state.</summary>
    public class SequenceQueueUiItem : ISequenceQueueUiItem
    {
        public SequenceQueueUiItem(Uri sequenceUri) { SequenceUri = sequenceUri; }

        public Uri SequenceUri { get; }
        public Uri DownloadUri => null;
        public SequenceQueueItemState RunState { get; set; } = SequenceQueueItemState.Pending;
        public bool Equilibrate { get; set; }
        public bool IsRunning => RunState == SequenceQueueItemState.Running || RunState == SequenceQueueItemState.Paused;
        public DateTimeOffset? StartTime { get; set; }
        // The stand-in's server sends no item updates to hold back.
        public void SuspendServerUpdates() { }
        public void ResumeServerUpdates() { }

        public ISequenceQueueUiItem Synthesize(DateTimeOffset? startTime) =>
            new SequenceQueueUiItem(SequenceUri) { RunState = RunState, Equilibrate = Equilibrate, StartTime = startTime };

        public ISequenceQueueUiItem Synthesize(bool equilibrate) =>
            new SequenceQueueUiItem(SequenceUri) { RunState = RunState, Equilibrate = equilibrate, StartTime = StartTime };
    }

    /// <summary>The sequence queue of one instrument; a started queue runs its pending items on a thread of its own.</summary>
    public class QueueControl : IQueueControl
    {
        private readonly Instrument m_Instrument;
        private readonly HashSet<Uri> m_ReportingMonitors = new HashSet<Uri>(UriHelper.UriComparer);
        private StopOption? m_Stop;
        private SequenceQueueState m_State = SequenceQueueState.Idle;

        public QueueControl(Instrument instrument) { m_Instrument = instrument; }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<InjectionChangedEventArgs> InjectionStarted;
        public event EventHandler<InjectionChangedEventArgs> InjectionEnded;

        public SafeBindingList<ISequenceQueueUiItem> QueueItems { get; } = new SafeBindingList<ISequenceQueueUiItem>();
        public EmergencyMethod EmergencyMethod { get; private set; }
        public Uri CurrentInjectionUri { get; private set; }
        public Uri PreviousInjectionUri { get; private set; }
        public SequenceQueueState QueueState => m_State;
        public QueueCompletionOperation CompletionOperation { get; private set; } = QueueCompletionOperation.None;
        public bool EnforceSaveElectronicReport => m_Instrument.Settings.EnforceSaveElectronicReport;
        public bool EnforcePrintReport => m_Instrument.Settings.EnforcePrintReport;
        public bool EnforceExportReport => m_Instrument.Settings.EnforceExportReport;

        private void Raise(string name) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));

        private SequenceQueueUiItem Find(Uri uri) => QueueItems.OfType<SequenceQueueUiItem>().FirstOrDefault(item => UriHelper.IsUriMatch(item.SequenceUri, uri));

        private void Changed(SequenceQueueUiItem item, SequenceQueueItemState state)
        {
            item.RunState = state;
            lock (QueueItems)
            {
                var index = QueueItems.IndexOf(item);
                if (index >= 0) QueueItems.ResetItem(index);
            }
        }

        public void AddQueueItem(Uri sequenceUrl)
        {
            lock (QueueItems)
            {
                if (Find(sequenceUrl) != null)
                {
                    throw new InstrumentException("The sequence " + sequenceUrl + " is queued already.");
                }
                QueueItems.Add(new SequenceQueueUiItem(sequenceUrl));
            }
        }

        public void RemoveQueueItem(int index)
        {
            lock (QueueItems)
            {
                if (QueueItems[index].IsRunning) throw new InstrumentException("A running queue item cannot be removed.");
                QueueItems.RemoveAt(index);
            }
        }

        public void MoveQueueItem(int currentIndex, int newIndex)
        {
            lock (QueueItems)
            {
                var item = QueueItems[currentIndex];
                QueueItems.RaiseListChangedEvents = false;
                QueueItems.RemoveAt(currentIndex);
                QueueItems.Insert(newIndex, item);
                QueueItems.RaiseListChangedEvents = true;
                QueueItems.ResetBindings();
            }
        }

        public void ResetQueueItemState(Uri sequenceUrl)
        {
            var item = Find(sequenceUrl) ?? throw new InstrumentException("The sequence " + sequenceUrl + " is not queued.");
            Changed(item, SequenceQueueItemState.Pending);
        }

        internal void Update(int index, ISequenceQueueUiItem update)
        {
            var item = (SequenceQueueUiItem)QueueItems[index];
            item.StartTime = update.StartTime;
            item.Equilibrate = update.Equilibrate;
            Changed(item, item.RunState);
        }

        public void SetCompletionOperation(QueueCompletionOperation operation)
        {
            CompletionOperation = operation;
            Raise(QueueControlPropertyNames.CompletionOperation);
        }

        public ReadyCheckResults SetEmergencyMethod(EmergencyMethod emergencyMethod)
        {
            EmergencyMethod = emergencyMethod.OriginalUrl == null ? null : emergencyMethod;
            Raise(QueueControlPropertyNames.EmergencyMethod);
            return new ReadyCheckResults(Enumerable.Empty<ReadyCheckResultItem>());
        }

        public void CreateReportingMonitor(Uri sequenceUrl)
        {
            lock (m_ReportingMonitors) m_ReportingMonitors.Add(sequenceUrl);
        }

        /// <summary>The instrument's checks and the queue's: something to run, and sequences whose injections can be read.</summary>
        private ReadyCheckResults Check(IReadyCheckController controller, ReadyCheckOperation operation)
        {
            controller?.SetOperation(operation);
            controller?.SetState(ReadyCheckState.Started);
            if (m_Instrument.Connection != Progress.Completed)
            {
                throw new InstrumentException("The instrument " + m_Instrument.Name + " is not connected.");
            }
            var items = InstrumentServerSettings.Check(m_Instrument.Settings, m_Instrument.ApplicationUri).ToList();
            controller?.SetState(ReadyCheckState.WaitingForResults);
            var pending = QueueItems.Where(item => item.RunState == SequenceQueueItemState.Pending).ToList();
            if (pending.Count == 0)
            {
                items.Add(new ReadyCheckResultItem("The queue has no pending sequence.", AuditLevel.Warning, m_Instrument.ApplicationUri));
            }
            foreach (var item in pending)
            {
                var injections = InstrumentClient.ResolveInjections?.Invoke(item.SequenceUri);
                if (injections == null || injections.Count == 0)
                {
                    items.Add(new ReadyCheckResultItem("The sequence " + item.SequenceUri + " has no injections to run.", AuditLevel.Error, item.SequenceUri));
                }
            }
            controller?.SetState(ReadyCheckState.Completed);
            return new ReadyCheckResults(items);
        }

        public ReadyCheckResults ReadyCheck(IReadyCheckController controller) => Check(controller, ReadyCheckOperation.ReadyCheck);

        public ReadyCheckResults CheckAndStartQueue(IReadyCheckController controller)
        {
            var results = Check(controller, ReadyCheckOperation.CheckAndStart);
            if (!results.HasErrors && !results.HasWarnings && controller?.Canceled != true)
            {
                results.StartedSequenceQueue = Start();
            }
            return results;
        }

        public ReadyCheckResults ForceSequenceQueueStart(IReadyCheckController controller)
        {
            var results = Check(controller, ReadyCheckOperation.ForceStart);
            if (!results.HasErrors && controller?.Canceled != true)
            {
                results.StartedSequenceQueue = Start();
            }
            return results;
        }

        public void StopQueue(StopOption stopOption)
        {
            if (m_State != SequenceQueueState.Running && m_State != SequenceQueueState.Starting) return;
            m_Stop = stopOption;
            m_State = SequenceQueueState.Stopping;
            m_Instrument.Continue.Set();
            Raise(QueueControlPropertyNames.QueueState);
        }

        private bool Start()
        {
            lock (this)
            {
                if (m_State != SequenceQueueState.Idle || m_Instrument.RunState != InstrumentRunState.Idle) return false;
                m_State = SequenceQueueState.Starting;
                m_Stop = null;
            }
            Raise(QueueControlPropertyNames.QueueState);
            new Thread(RunQueue) { IsBackground = true, Name = "Queue " + m_Instrument.Name }.Start();
            return true;
        }

        private void RunQueue()
        {
            m_Instrument.SetRunState(InstrumentRunState.RunningSequenceQueue);
            m_State = SequenceQueueState.Running;
            Raise(QueueControlPropertyNames.QueueState);
            m_Instrument.Log(AuditLevel.Message, Category.QueueStart, null, "Queue started");
            SequenceQueueUiItem item;
            while (m_Stop == null && (item = QueueItems.OfType<SequenceQueueUiItem>().FirstOrDefault(i => i.RunState == SequenceQueueItemState.Pending)) != null)
            {
                RunSequence(item);
            }
            if (m_Stop == null)
            {
                var operation = CompletionOperation == QueueCompletionOperation.RunSmartStandby ? SmartXOperation.StandBy
                    : CompletionOperation == QueueCompletionOperation.RunSmartShutdown ? SmartXOperation.ShutDown : (SmartXOperation?)null;
                if (operation.HasValue)
                {
                    foreach (var effect in m_Instrument.Settings.SmartOperations[operation.Value])
                    {
                        m_Instrument.Apply(effect.PropertyPath, effect.Value, CultureInfo.InvariantCulture, Category.Command);
                    }
                }
            }
            m_Instrument.Log(AuditLevel.Message, Category.QueueEnd, null, m_Stop == null ? "Queue finished" : "Queue stopped (" + m_Stop + ")");
            m_State = SequenceQueueState.Idle;
            m_Instrument.SetRunState(InstrumentRunState.Idle);
            Raise(QueueControlPropertyNames.QueueState);
        }

        private void RunSequence(SequenceQueueUiItem item)
        {
            var injections = InstrumentClient.ResolveInjections?.Invoke(item.SequenceUri);
            if (injections == null || injections.Count == 0)
            {
                m_Instrument.Log(AuditLevel.Error, Category.Error, null, "The sequence " + item.SequenceUri + " cannot be read.");
                Changed(item, SequenceQueueItemState.DownloadFailed);
                return;
            }
            Changed(item, SequenceQueueItemState.Running);
            m_Instrument.Log(AuditLevel.Message, Category.SequenceStart, null, "Sequence " + item.SequenceUri);
            foreach (var injection in injections)
            {
                if (m_Stop == StopOption.Immediately || m_Stop == StopOption.AfterInjection)
                {
                    break;
                }
                CurrentInjectionUri = injection;
                Raise(QueueControlPropertyNames.CurrentInjectionUri);
                m_Instrument.Log(AuditLevel.Message, Category.InjectionStart, null, "Injection " + injection, 0);
                InjectionStarted?.Invoke(this, new InjectionChangedEventArgs(injection));
                var started = DateTime.UtcNow;
                while (m_Stop != StopOption.Immediately && (DateTime.UtcNow - started).TotalSeconds < m_Instrument.Settings.InjectionSeconds)
                {
                    Thread.Sleep(10);
                }
                m_Instrument.Log(AuditLevel.Message, Category.InjectionEnd, null, "Injection " + injection + (m_Stop == StopOption.Immediately ? " aborted" : " done"), (DateTime.UtcNow - started).TotalMinutes);
                InjectionEnded?.Invoke(this, new InjectionChangedEventArgs(injection));
                PreviousInjectionUri = injection;
                CurrentInjectionUri = null;
                Raise(QueueControlPropertyNames.PreviousInjectionUri);
                Raise(QueueControlPropertyNames.CurrentInjectionUri);
                if (m_Instrument.PauseAfterEachInjection && m_Stop == null)
                {
                    Changed(item, SequenceQueueItemState.Paused);
                    m_Instrument.Continue.Wait();
                    m_Instrument.Continue.Reset();
                    Changed(item, SequenceQueueItemState.Running);
                }
            }
            var finished = m_Stop == null || m_Stop == StopOption.AfterSequence;
            Changed(item, finished ? SequenceQueueItemState.Finished : SequenceQueueItemState.Cancelled);
            m_Instrument.Log(AuditLevel.Message, Category.SequenceEnd, null, "Sequence " + item.SequenceUri + (finished ? " finished" : " cancelled"));
            bool monitored;
            lock (m_ReportingMonitors) monitored = m_ReportingMonitors.Remove(item.SequenceUri);
            if (monitored && finished)
            {
                var reports = new[] { EnforcePrintReport ? "print" : null, EnforceExportReport ? "export" : null, EnforceSaveElectronicReport ? "electronic report" : null }.Where(r => r != null).ToList();
                m_Instrument.Log(AuditLevel.Message, Category.PostAcquisitionStep, null,
                    "Reports of " + item.SequenceUri + ": " + (reports.Count == 0 ? "none enforced" : string.Join(", ", reports)));
            }
        }
    }
}
