namespace Brimerel.Bootstrapper.Models
{
    #region Using Directives

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Xml.Serialization;
    using static ChromeleonBa;
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
    using Brimerel.Bootstrapper.CommandLineParsing;
    using Brimerel.Bootstrapper.Properties;
    using Brimerel.Bootstrapper.Utilities;

    #endregion

    #region Class _ConfigurationModel

    /// <summary>
    ///   Configurator post install step model class.
    /// </summary>
    internal sealed class ConfigurationModel : PostInstallStepModelBase
    {
        #region Private Fields

        ///////////////////////////////////////////////////////////////////////////////////
        ///
        /// PRIVATE FIELDS

        /// <summary>
        ///   Gets the configuration package result.
        /// </summary>
        private int m_ConfigurationPackageResult;

        /// <summary>
        ///   An <see cref="List{T}" /> instance of the collected error messages.
        /// </summary>
        private IList<string> m_ErrorMessages;

        #endregion
        #region Events/Operators

        ///////////////////////////////////////////////////////////////////////////////
        ///
        /// EVENTS

        /// <summary>
        ///   Raised when the configuration begins;
        /// </summary>
        public event EventHandler ConfigurationBegin;

        /// <summary>
        ///   Raised when the configuration completes.
        /// </summary>
        public event EventHandler<PostInstallStepCompleteEventArgs> ConfigurationComplete;

        #endregion
        #region Public Properties/Indexers

        ///////////////////////////////////////////////////////////////////////////////
        ///
        /// PUBLIC PROPERTIES

        /// <summary>
        /// Gets the configuration package result.
        /// </summary>
        /// <value>
        /// The configuration package result.
        /// </value>
        /// <remarks>
        /// If a configuration package reported an error (result is not a success code),
        /// this value is used as a return code for the bootstrapper application.
        /// </remarks>
        internal int ConfigurationPackageResult
        {
            get
            {
                return m_ConfigurationPackageResult;
            }

            set
            {
                // Only failing codes are stored, so once a package error is recorded, a later
                // success value cannot clear it. Each failing assignment rereads the results file,
                // and AddErrors drops any messages already collected.
                if (ChromeleonBa.Burn.Result.IsSuccessStatus(value) == false)
                {
                    m_ConfigurationPackageResult = value;
                    AddErrors(LoadConfigurationPackageErrorMessages());
                }
            }
        }

        /// <summary>
        ///   Gets an <see cref="IList{T}" /> of <see cref="string" /> instance
        ///   representing the collected error messages from configuration package execution.
        /// </summary>
        private IList<string> ErrorMessageList
        {
            get
            {
                // The list is created on first access, so ErrorMessages never returns null, even
                // before any error is added.
                return m_ErrorMessages ?? (m_ErrorMessages = new List<string>());
            }
        }

        /// <summary>
        ///   Gets a sequence of <see cref="string" /> instances representing the
        ///   collected error messages from configuration package execution.
        /// </summary>
        internal IEnumerable<string> ErrorMessages
        {
            get
            {
                return ErrorMessageList;
            }
        }

        /// <summary>
        ///   Gets the full <see cref="Uri" /> path to the log file containing
        ///   the configuration package parser debug messages.
        /// </summary>
        internal Uri LogFileUri { get; private set; }

        /// <summary>
        /// Gets the FrameworkElement this post install step provides.
        /// </summary>
        /// <returns>
        /// The UiElement for this step.
        /// </returns>
        internal FrameworkElement UiElement
        {
            get
            {
                try
                {
                    // An exception thrown by the plug-in while building its UI goes to
                    // OnRuntimeError, and the caller gets null instead.
                    return StepInstance != null ? StepInstance.UiElement : null;
                }
                catch (Exception exception)
                {
                    OnRuntimeError(exception);
                    return default(FrameworkElement);
                }
            }
        }

        #endregion Public Properties/Indexers

        /// <summary>
        ///   Adds any non-null and non-empty values to the <see cref="ErrorMessageList" />
        ///   if not present.
        /// </summary>
        /// <param name="values">Values to add.</param>
        private void AddErrors(IEnumerable<string> values)
        {
            // A null sequence is treated as empty, and null or whitespace entries are dropped. The
            // Contains check keeps one copy of each message, in first-seen order, and logs each
            // message only once.
            foreach (var value in (values ?? Enumerable.Empty<string>()).Where(item => !String.IsNullOrWhiteSpace(item)))
            {
                if (ErrorMessageList.Contains(value) == false)
                {
                    Logger.Log(LogLevel.Standard, String.Format("[Configuration] Error: {0}", value));
                    ErrorMessageList.Add(value);
                }
            }
        }

        /// <summary>
        /// Initializes the step.
        /// </summary>
        /// <returns>
        /// An instance of the step.
        /// </returns>
        protected override dynamic InitializeCore()
        {
            var assemblyPath = Burn.BundleConfiguration.ConfigurationAssembly;
            if (String.IsNullOrEmpty(assemblyPath))
            {
                Logger.Log(LogLevel.Standard, "[Configuration] Assembly is not set in the bundle configuration");
                // A missing assembly path or type name marks the step as skipped rather than
                // failed, and no instance is created.
                Skip = true;
                return null;
            }

            var typeName = Burn.BundleConfiguration.ConfigurationTypeName;
            if (String.IsNullOrEmpty(typeName))
            {
                Logger.Log(LogLevel.Standard, "[Configuration] Type name is not set in the bundle configuration");
                Skip = true;
                return null;
            }

            Logger.Log(LogLevel.Standard, String.Format("[Configuration] AssemblyPath: {0}", assemblyPath));
            Logger.Log(LogLevel.Standard, String.Format("[Configuration] TypeName: {0}", typeName));

            dynamic assemblyInstance = null;
            try
            {
                var tasks = Burn.AdditionalCommandLine.ConfigurationTasks;
                // A silent run in the bundle configuration overrides the display mode from the
                // command line.
                var display = Burn.BundleConfiguration.RunConfigurationSilent ? Display.None : Burn.Command.Display;
                Logger.Log(LogLevel.Standard, String.Format("[Configuration] Tasks: {0}",
                    (tasks.Any()) ? tasks.ToString() : String.Empty));
                assemblyInstance = CreateDynamicInstance(
                    assemblyPath,
                    typeName,
                    new object[] { display.ToString(), tasks.Any() ? tasks.ToString() : null }
                    );
                // This is a dynamic member lookup. If the plug-in type has no LogFileUri, the
                // binder throws here and the catch below reports the error.
                LogFileUri = assemblyInstance.LogFileUri;
            }
            catch (Exception exception)
            {
                Logger.LogError("[Configuration] Error creating configuration instance", exception);
                // Any failure to load, construct or bind the plug-in sets the fixed code 1603 with
                // the localized message, and null is returned.
                Result.SetError(
                    Constants.ERROR_INSTALL_FAILURE,
                    LocalizationHelper.FormatLocalized(Resources.ConfigurationInvocationError, new object[] { exception.Message })
                    );
                return null;
            }

            return assemblyInstance;
        }

        /// <summary>
        /// Load the messages from configuration package execution.
        /// </summary>
        /// <returns>A Sequence of collected messages.</returns>
        private static IEnumerable<string> LoadConfigurationPackageErrorMessages()
        {
            try
            {
                var folder = Burn.Variables.GetFormattedString("BaPostInstallationResultsFolder");
                var fileName = Burn.Variables.GetFormattedString("BaPostInstallationResultsFileName");

                // A missing results folder or file name is only a warning. Without a results file,
                // no package messages are added.
                if ((String.IsNullOrWhiteSpace(folder) == true) || (Directory.Exists(folder) == false))
                {
                    Logger.LogWarning(String.Format("[Configuration] Folder: {0} does not exist", folder));
                    return new List<string>();
                }

                if (String.IsNullOrWhiteSpace(fileName) == true)
                {
                    Logger.LogWarning("[Configuration] Configuration file is not defined");
                    return new List<string>();
                }

                var configurationFilePath = Path.Combine(folder, fileName);
                if (File.Exists(configurationFilePath) == false)
                {
                    Logger.LogWarning(String.Format("[Configuration] Configuration file: {0} does not exist",
                        configurationFilePath));
                    return Enumerable.Empty<string>();
                }

                Logger.Log(LogLevel.Standard,
                    String.Format("[Configuration] Loading configuration package messages from: {0}",
                        configurationFilePath));
                // FileShare.ReadWrite lets the file open even while another process still holds it
                // for writing. The buffer is 0xffff, that is 65535 bytes.
                using (var stream = new FileStream(
                    configurationFilePath,
                    FileMode.Open,
                    FileAccess.Read,
                    FileShare.ReadWrite,
                    0x0000ffff
                    )
                    )
                {
                    var serializer = new XmlSerializer(typeof(List<string>));
                    // If the root holds some other type, "as" yields null, and AddErrors accepts
                    // that. Malformed XML throws instead, and the catch below returns an empty
                    // sequence.
                    return serializer.Deserialize(stream) as List<string>;
                }
            }
            catch (Exception exception)
            {
                Logger.LogError("[Configuration] Error loading configuration package messages file", exception);
                return Enumerable.Empty<string>();
            }
        }

        /// <summary>
        /// Notifies the event management of the installation phase.
        /// </summary>
        protected override void NotifyBegin()
        {
            try
            {
                Logger.Log(LogLevel.Standard, "[Configuration] Begin");

                // The handler is copied to a local so that an unsubscribe between the null check
                // and the call cannot cause a null invocation.
                var eventHandler = ConfigurationBegin;
                if (eventHandler != null)
                {
                    eventHandler(this, EventArgs.Empty);
                }
            }
            catch (Exception exception)
            {
                Logger.LogError("[Configuration] Notify begin error", exception);
            }
        }

        /// <summary>
        /// Notifies the event management that the installation phase has completed.
        /// </summary>
        /// <param name="state">
        /// The <see cref="PostInstallStepCompleteState" /> of the installation phase.
        /// </param>
        protected override void NotifyComplete(PostInstallStepCompleteState state)
        {
            try
            {
                Logger.Log(LogLevel.Standard, String.Format("[Configuration] Complete, State: {0}", state));

                // A recorded package error takes precedence over the code derived from the step's
                // final state.
                Result.ReturnCode = (Burn.Result.IsSuccessStatus(ConfigurationPackageResult))
                    ? GetReturnCodeFromState(state)
                    : ConfigurationPackageResult;

                // The plug-in's final messages are merged before ConfigurationComplete is raised,
                // so subscribers see the complete list.
                AddErrors(StepInstance != null ? (IEnumerable<string>)StepInstance.ErrorMessages : Enumerable.Empty<string>());

                var eventHandler = ConfigurationComplete;
                if (eventHandler != null)
                {
                    eventHandler(this, new PostInstallStepCompleteEventArgs(state));
                }
            }
            catch (Exception exception)
            {
                Logger.LogError("[Configuration] Notify complete error", exception);
            }
        }

        /// <summary>
        /// Event raised when a step instance changes a property.
        /// </summary>
        /// <param name="sender">The sending object.</param>
        /// <param name="propertyChangedEventArgs">The event argument containing the name of the property that changed.</param>
        protected override void OnStepPropertyChanged(object sender, PropertyChangedEventArgs propertyChangedEventArgs)
        {
            try
            {
                // These names come from the plug-in's change notifications and must match exactly.
                // Any other name is only logged.
                switch (propertyChangedEventArgs.PropertyName)
                {
                    case "ErrorMessages":
                        // This assumes StepInstance is set, since the notification comes from it.
                        // Any failure is logged by the catch below.
                        AddErrors((IEnumerable<string>)StepInstance.ErrorMessages);
                        break;

                    case "LogFileUri":
                        LogFileUri = StepInstance.LogFileUri;
                        break;

                    case "State":
                        StateString = StepInstance.State;
                        break;

                    default:
                        Logger.Log(
                            LogLevel.Error,
                            String.Format("[Configuration] Unhandled configuration property '{0}'", propertyChangedEventArgs.PropertyName)
                            );
                        break;
                }
            }
            catch (Exception exception)
            {
                Logger.LogError("[Configuration] Property changed error", exception);
            }
        }

        /// <summary>
        /// Runs the post install step.
        /// </summary>
        internal override void Run()
        {
            if (Burn.BundleConfiguration.RunConfigurationSilent == true)
            {
                Logger.Log(LogLevel.Standard, "[Configuration] Bundle configuration requests silent run");
            }

            // Run checks ConfigurationPackageResult first. If a package already reported an error,
            // the plug-in is not run.
            if (Result.IsSuccessStatus(ConfigurationPackageResult))
            {
                base.Run();
            }
            else
            {
                Logger.Log(LogLevel.Standard, "[Configuration] A configuration package already reported an error, skipping this phase");
                // The phase is not marked as skipped, so it is reported as run with an error.
                Result.IsSkipped = false;
                // Begin is raised before Complete, so subscribers still receive the usual pair of
                // events, and the return code is set from the package result.
                NotifyBegin();
                NotifyComplete(PostInstallStepCompleteState.Error);
            }
        }
    }

    #endregion
}
