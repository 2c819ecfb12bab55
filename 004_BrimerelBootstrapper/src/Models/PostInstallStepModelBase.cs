using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Brimerel.Bootstrapper.Interfaces;
using Brimerel.Bootstrapper.Utilities;

namespace Brimerel.Bootstrapper.Models
{
    /// <summary>
    /// PostInstallStepModelBase
    /// </summary>
    internal abstract class PostInstallStepModelBase : IDisposable, INotifyPropertyChanged
    {
        #region Fields

        private bool m_CanCancel = true;
        private bool m_Disposed;
        private IBurnResult m_Result;
        /// <summary>
        /// If the step completes without StateString ever being changed, OnStepComplete reports
        /// Success.
        /// </summary>
        private string m_StateString = PostInstallStepCompleteState.Success.ToString();

        #endregion


        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="PostInstallStepModelBase" /> class.
        /// </summary>
        protected PostInstallStepModelBase()
        {
            // Every step starts skipped; it runs only if Skip is set to false before Initialize,
            // and Initialize sets it back to true when InitializeCore returns null.
            Skip = true;
        }

        #endregion

        /// <summary>
        /// Gets the burn.
        /// </summary>
        /// <value>
        /// The burn.
        /// </value>
        protected static BurnModel Burn { get { return ChromeleonBa.Burn; } }

        /// <summary>
        /// Gets a value indicating whether this instance can cancel.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance can cancel; otherwise, <c>false</c>.
        /// </value>
        internal bool CanCancel { get { return m_CanCancel; } set { if (m_CanCancel != value) { m_CanCancel = value; NotifyPropertyChanged("CanCancel"); } } }

        /// <summary>
        /// Gets the logger.
        /// </summary>
        /// <value>
        /// The logger.
        /// </value>
        protected static IBurnLogger Logger { get { return ChromeleonBa.Logger; } }

        /// <summary>
        /// Gets the result.
        /// </summary>
        /// <value>
        /// The result.
        /// </value>
        internal IBurnResult Result { get { return m_Result ?? (m_Result = new PostInstallStepModelResult()); } }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="PostInstallStepModelBase" /> instance should be skipped.
        /// </summary>
        /// <value>
        ///     <c>true</c> if skip; otherwise, <c>false</c>.
        /// </value>
        internal bool Skip { get; set; }

        /// <summary>
        /// Gets the step instance.
        /// </summary>
        /// <value>
        /// The step instance.
        /// </value>
        protected dynamic StepInstance { get; private set; }

        /// <summary>
        /// Gets the state.
        /// </summary>
        /// <value>
        /// The state.
        /// </value>
        protected PostInstallStepCompleteState State { get { return ParseState(StateString); } }

        /// <summary>
        /// Gets or sets the state string.
        /// </summary>
        /// <value>
        /// The state string.
        /// </value>
        protected string StateString { get { return m_StateString; } set { if (m_StateString.IsMatch(value) == false) { m_StateString = value; NotifyPropertyChanged("State"); } } }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        /// <summary>
        /// Cancels this instance.
        /// </summary>
        internal void Cancel()
        {
            try
            {
                if (StepInstance != null)
                {
                    StepInstance.Cancel();
                }

                // This is set even when there is no step instance. If the step's Cancel throws, it
                // is not set and the step completes as Error instead.
                Result.IsCanceledByUser = true;
            }
            catch (Exception exception)
            {
                OnRuntimeError(exception);
            }
        }

        /// <summary>
        /// Creates the dynamic instance.
        /// </summary>
        /// <param name="assemblyPath">The assembly path.</param>
        /// <param name="typeName">The type.</param>
        /// <param name="constructorArgs">The constructor args.</param>
        /// <returns></returns>
        protected object CreateDynamicInstance(string assemblyPath, string typeName, params object[] constructorArgs)
        {
            // Null constructor arguments are left out of the log text only; they are still passed
            // to the constructor.
            Logger.Log(LogLevel.Standard, String.Format("[PostInstall] Creating: {0}, ConstructorArgs: {1}", typeName, constructorArgs == null ? String.Empty : String.Join(", ", constructorArgs.Where(item => item != null).ToArray())));

            var assembly = Assembly.LoadFrom(assemblyPath);
            // If the type is not found, GetType returns null and CreateInstance throws; nothing
            // here catches it, so the exception reaches the caller.
            var dynamicType = assembly.GetType(typeName);
            dynamic instance = Activator.CreateInstance(dynamicType, constructorArgs);
            var handler = new PropertyChangedEventHandler(OnStepPropertyChanged);

            // These are bound at runtime, so the created type must expose PropertyChanged and
            // Complete events, or a binder exception is thrown.
            instance.PropertyChanged += handler;

            var completeHandler = new EventHandler(OnStepComplete);

            instance.Complete += completeHandler;

            return instance;
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        public void Dispose()
        {
            lock (this)
            {
                // The monitor is re-entrant, so Dispose(bool) taking the same lock again does not
                // block.
                Dispose(true);

                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="isDisposing"><c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool isDisposing)
        {
            lock (this)
            {
                // Dispose(false) releases nothing and leaves m_Disposed unset, so a later
                // Dispose(true) still detaches the step.
                if (m_Disposed || isDisposing == false)
                {
                    return;
                }

                try
                {
                    if (StepInstance != null)
                    {
                        // Removing a fresh delegate works because delegates compare equal when
                        // they have the same target and method, so this detaches the handler added
                        // in CreateDynamicInstance.
                        var handler = new PropertyChangedEventHandler(OnStepPropertyChanged);

                        StepInstance.PropertyChanged -= handler;

                        var completeHandler = new EventHandler(OnStepComplete);

                        StepInstance.Complete -= completeHandler;

                        // After this, Run reports Error and Cancel only marks the result as
                        // cancelled.
                        StepInstance = null;
                    }
                }
                catch (Exception exception)
                {
                    Logger.LogError("[PostInstall] Dispose", exception);
                }

                m_Disposed = true;
            }
        }

        /// <summary>
        /// Determines the return code from the <see cref="PostInstallStepCompleteState" />.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <returns>
        /// The return code.
        /// </returns>
        protected static int GetReturnCodeFromState(PostInstallStepCompleteState state)
        {
            var returnCode = 0;

            switch (state)
            {
                case PostInstallStepCompleteState.Canceling:
                case PostInstallStepCompleteState.Canceled:
                    returnCode = (int)MSIExec.MSIExecReturnCode.ERROR_INSTALL_USEREXIT;
                    break;
                case PostInstallStepCompleteState.Error:
                    returnCode = (int)MSIExec.MSIExecReturnCode.ERROR_INSTALL_FAILURE;
                    break;
                // Not running or skipping the step returns the same code as a user cancel, not
                // success.
                case PostInstallStepCompleteState.NotRun:
                case PostInstallStepCompleteState.Skipped:
                    returnCode = (int)MSIExec.MSIExecReturnCode.ERROR_INSTALL_USEREXIT;
                    break;
                // A step still running when the code is requested counts as success.
                case PostInstallStepCompleteState.Running:
                case PostInstallStepCompleteState.Success:
                    returnCode = (int)MSIExec.MSIExecReturnCode.ERROR_SUCCESS;
                    break;
                default:
                    Logger.LogError(String.Format("[PostInstall] Unknown state: {0}, returning Failure", state));
                    returnCode = (int)MSIExec.MSIExecReturnCode.ERROR_INSTALL_FAILURE;
                    break;
            }

            return returnCode;
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        internal void Initialize()
        {
            // Initialize runs at most once per instance; a second call leaves the existing step
            // alone.
            if (Skip || StepInstance != null)
            {
                Logger.Log(LogLevel.Standard, "[PostInstall] Skipping initialization");

                return;
            }

            Logger.Log(LogLevel.Standard, "[PostInstall] Initializing the post install instance");

            StepInstance = InitializeCore();

            // A step whose instance could not be created is reported as Skipped by Run, not as
            // Error.
            Skip = StepInstance == null;
        }

        /// <summary>
        /// Notifies the property changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        protected virtual void NotifyPropertyChanged(string propertyName)
        {
            try
            {
                // The local copy keeps a handler removed on another thread between the check and
                // the call from causing a null invocation.
                var propertyChanged = PropertyChanged;

                if (propertyChanged != null)
                {
                    propertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            catch (Exception exception)
            {
                // Exceptions from subscribers are logged and swallowed, so a failing listener
                // cannot abort the step.
                Logger.LogError("[PostInstall] Property changed error", exception);
            }
        }

        /// <summary>
        /// Called when [runtime error].
        /// </summary>
        /// <param name="exception">The exception.</param>
        protected void OnRuntimeError(Exception exception)
        {
            Logger.LogError("[PostInstall] Error during post install step", exception);

            // Any exception from Run or Cancel ends the step with Error, whatever StateString
            // holds.
            NotifyComplete(PostInstallStepCompleteState.Error);
        }

        /// <summary>
        /// Called when [step complete].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="System.EventArgs" /> instance containing the event data.</param>
        protected virtual void OnStepComplete(object sender, EventArgs eventArgs)
        {
            // Completion reports the current StateString parsed into a state.
            NotifyComplete(State);
        }

        /// <summary>
        /// Parses the state.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <returns></returns>
        private static PostInstallStepCompleteState ParseState(string status)
        {
            try
            {
                // Enum.Parse is case-sensitive and also accepts numeric text. For example, "99"
                // parses to an undefined value and GetReturnCodeFromState maps it to failure. A
                // null or unrecognised name yields Error.
                return (PostInstallStepCompleteState)Enum.Parse(typeof(PostInstallStepCompleteState), status);
            }
            catch (Exception exception)
            {
                Logger.LogError(String.Format("[PostInstall] {0}: Error parsing post-install step state", status), exception);

                return PostInstallStepCompleteState.Error;
            }
        }

        /// <summary>
        /// Runs this instance.
        /// </summary>
        internal virtual void Run()
        {
            if (Skip)
            {
                Logger.Log(LogLevel.Standard, "[PostInstall] Skipping instance run");

                Result.IsSkipped = true;

                // Begin is raised even for a skipped step, so listeners always get a begin and
                // complete pair.
                NotifyBegin();

                NotifyComplete(PostInstallStepCompleteState.Skipped);

                return;
            }

            try
            {
                Logger.Log(LogLevel.Standard, "[PostInstall] Starting instance run");

                Result.IsSkipped = false;

                NotifyBegin();

                // This is reached only when Skip was cleared without a successful Initialize, or
                // after Dispose has cleared the instance.
                if (StepInstance == null)
                {
                    Logger.Log(LogLevel.Standard, "[PostInstall] Post install instance is null, aborting processing");

                    NotifyComplete(PostInstallStepCompleteState.Error);

                    return;
                }

                StepInstance.Run();
            }
            catch (Exception exception)
            {
                OnRuntimeError(exception);
            }
        }

        /// <summary>
        /// Creates the post install step instance.
        /// </summary>
        protected abstract object InitializeCore();

        /// <summary>
        /// Notify step begin.
        /// </summary>
        protected abstract void NotifyBegin();

        /// <summary>
        /// Called when [postinstall complete].
        /// </summary>
        /// <param name="state">The state.</param>
        protected abstract void NotifyComplete(PostInstallStepCompleteState state);

        /// <summary>
        /// Called when [postinstall property changed].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="propertyChangedEventArgs">The <see cref="System.ComponentModel.PropertyChangedEventArgs" /> instance containing the event data.</param>
        protected abstract void OnStepPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs);

        /// <summary>
        /// PostInstallStepModelResult
        /// </summary>
        private class PostInstallStepModelResult : BurnResult
        {
            /// <summary>
            /// Only IsCanceledByUser and IsSkipped keep their values. The other setters discard
            /// assignments, and IsVital always reads true.
            /// </summary>
            public override Boolean HasErrorBlockers
            {
                get { return false; }
            }

            public override Boolean IgnoreErrorBlockers
            {
                get { return false; }
                set { }
            }

            public override Boolean IsCanceledByUser
            {
                get;
                set;
            }

            public override Boolean IsRestartInTheMiddle
            {
                get { return false; }
                set { }
            }

            public override Boolean IsRestartRequested
            {
                get { return false; }
                set { }
            }

            public override Boolean IsSkipped
            {
                get;
                set;
            }

            public override Boolean IsVital
            {
                get { return true; }
                set { }
            }
        }
    }
}
