/*
 * Wraps the Burn bootstrapper engine behind one model that the rest of the application reads
 * bundle facts from and drives the install through. Most properties are thin reads of Burn
 * variables or the command, while the manifest, the additional command line, the payloads and the
 * start time are built lazily on first access and then cached. Initialize must run first: it
 * prepares the variables, builds packages and selectable items from the manifest and fixes the
 * plan action, which Plan later passes to the engine. Apply is guarded so it runs once, unless a
 * failed elevation resets that guard.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Brimerel.Bootstrapper.BootstrapperApplicationData;
using Brimerel.Bootstrapper.Blocking;
using Brimerel.Bootstrapper.CommandLineParsing;
using Brimerel.Bootstrapper.Interfaces;
using Brimerel.Bootstrapper.Properties;
using Brimerel.Bootstrapper.Utilities;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Command = Microsoft.Tools.WindowsInstallerXml.Bootstrapper.Command;

namespace Brimerel.Bootstrapper.Models
{
    internal sealed class BurnModel : IBurnModel
    {
        #region Fields

        /// <summary>
        /// Guards Apply so the engine's Apply is started once; ResetElevationFailed clears it to
        /// allow another attempt.
        /// </summary>
        private readonly ThreadSafeFlag m_ApplyGuard = new ThreadSafeFlag(false);
        private readonly BlockerCollection m_Blockers = new BlockerCollection();
        private readonly BurnVariables m_BurnVariables = new BurnVariables();
        /// <summary>
        /// Set by SetElevationFailed and cleared by ResetElevationFailed; only a successful clear
        /// also re-arms Apply.
        /// </summary>
        private readonly ThreadSafeFlag m_HasElevationFailed = new ThreadSafeFlag(false);
        /// <summary>
        /// Serializes SetFatalError so the error is recorded and forwarded by one caller at a time.
        /// </summary>
        private readonly Object m_InstanceLock = new Object();
        private readonly Packages m_Packages = new Packages();
        private readonly IList<RelatedBundle> m_RelatedBundles = new List<RelatedBundle>();
        private readonly SelectableItemList m_SelectableItems = new SelectableItemList();
        private readonly BundleState m_State = new BundleState();
        /// <summary>
        /// Filled on first read of AdditionalCommandLine and kept for the rest of the run.
        /// </summary>
        private CommandLine m_AdditionalCommandLine;
        /// <summary>
        /// Loaded on first read of Manifest; every bundle configuration property depends on it.
        /// </summary>
        private Manifest m_Manifest;
        private PayloadCollection m_PayloadCollection;
        /// <summary>
        /// Stays null until StartTime is first read, after which the same value is always returned.
        /// </summary>
        private DateTimeOffset? m_StartTime;

        #endregion

        #region Properties

        internal CommandLine AdditionalCommandLine
        {
            // Parses the raw arguments once; later reads, including HasResponseFile, reuse the
            // cached result.
            get
            {
                if (m_AdditionalCommandLine != null) return m_AdditionalCommandLine;

                m_AdditionalCommandLine = ParseAdditionalCommandLine();

                return m_AdditionalCommandLine;
            }
        }

        internal IEnumerable<IApplicableItem> ApplicableItems
        {
            get
            {
                // Packages and related bundles are exposed as one sequence of items to apply, with
                // null entries dropped.
                return Packages.Concat<IApplicableItem>(RelatedBundles).Where(value => value != null);
            }
        }

        public IBlockerCollection Blockers
        {
            get { return m_Blockers; }
        }

        internal Microsoft.Tools.WindowsInstallerXml.Bootstrapper.BootstrapperApplication Bootstrapper
        {
            get { return ChromeleonBa.Bootstrapper; }
        }

        public string BundleActionDescription
        {
            get
            {
                // Produces the numeric WixBundleAction followed by its LaunchAction name in
                // parentheses, or "UNDEFINED" when the number is not a defined member.
                return string.Format("{0} ({1})", BundleActionNumber,
                    Enum.IsDefined(typeof(LaunchAction), (int)BundleActionNumber)
                        ? Enum.GetName(typeof(LaunchAction), (int)BundleActionNumber)
                        : "UNDEFINED");
            }
        }

        public long BundleActionNumber
        {
            get { return Variables.GetNumber("WixBundleAction"); }
        }

        internal ManifestBundleConfiguration BundleConfiguration
        {
            get { return Manifest.BundleConfiguration; }
        }

        public string BundleForcedRestartPackage
        {
            get { return Variables.GetString("WixBundleForcedRestartPackage"); }
        }

        public string BundleMarketingName
        {
            get { return BundleConfiguration.BundleMarketingName; }
        }

        public string BundleName
        {
            get { return Variables.GetString("WixBundleName"); }
        }

        public string BundleOriginalSource
        {
            get { return Variables.GetString("WixBundleOriginalSource"); }
        }

        public string BundleOriginalSourceFolder
        {
            get { return Variables.GetString("WixBundleOriginalSourceFolder"); }
        }

        public string BundleShortMarketingName
        {
            get { return BundleConfiguration.BundleShortMarketingName; }
        }

        public string BundleShortVersionName
        {
            get { return BundleConfiguration.BundleShortVersionName; }
        }

        public string BundleSource
        {
            get
            {
                // The path of the running executable; reading MainModule can throw, so a failure
                // is logged and yields an empty string.
                try
                {
                    return Process.GetCurrentProcess().MainModule.FileName;
                }
                catch (Exception exception)
                {
                    Logger.LogError("[Engine] BundleSource", exception);
                    return string.Empty;
                }
            }
        }

        public string BundleSourceFolder
        {
            get
            {
                try
                {
                    // Empty when the executable path could not be read, so callers never get a
                    // folder built from a blank path.
                    return string.IsNullOrWhiteSpace(BundleSource) ? string.Empty : Path.GetDirectoryName(BundleSource);
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        public string BundleSourceProcess
        {
            get { return Variables.GetString("WixBundleSourceProcessPath"); }
        }

        public string BundleSourceProcessFolder
        {
            get { return Variables.GetString("WixBundleSourceProcessFolder"); }
        }

        public Version BundleVersion
        {
            get { return Variables.GetVersion("WixBundleVersion"); }
        }

        public string BundleVersionName
        {
            get { return BundleConfiguration.BundleVersionName; }
        }

        private BurnVariables BurnVariables
        {
            get { return m_BurnVariables; }
        }

        public bool CanInstallImmediately
        {
            get
            {
                // True only after a restart resume with an execution counter above 1; for Modify
                // or Repair the resume must also be expected. Example: counter 2, action Install,
                // resume type Reboot gives true whatever IsResumeUnexpected says.
                return IsResumingFromRestart && 1 < ExectionCounter && (Command.Action == LaunchAction.Modify || Command.Action == LaunchAction.Repair
                    ? !IsResumeUnexpected
                    : true);
            }
        }

        public Command Command
        {
            get { return Bootstrapper.Command; }
        }

        private Engine Engine
        {
            get { return Bootstrapper.Engine; }
        }

        public long ExectionCounter
        {
            get { return Variables.GetNumber("BaExecutionCounter"); }
        }

        public bool HasElevationFailed
        {
            get { return m_HasElevationFailed.IsSet; }
        }

        public bool HasPrerequisitePackageForcedRestart
        {
            get
            {
                // Reads the package that forced the restart and checks it against the prerequisite
                // package and the prerequisite support packages; a blank id means no forced
                // restart and returns false.
                var packageId = Variables.GetString("WixBundleForcedRestartPackage");

                return !string.IsNullOrWhiteSpace(packageId)
                    && ((Manifest.PrerequisiteInformation != null && packageId.IsMatch(Manifest.PrerequisiteInformation.PackageId))
                        || Manifest.PrerequisiteSupportPackages.Any(item => packageId.IsMatch(item.PackageId)));
            }
        }

        internal bool HasResponseFile
        {
            // Reading this triggers the lazy command line parse if it has not happened yet.
            get { return null != AdditionalCommandLine.ResponseFile; }
        }

        internal bool HasVisibleCustomizableItems
        {
            get
            {
                // True when at least one selection group that is not hidden contains at least one
                // selectable item.
                return
                    Manifest.SelectionGroups.Where(item => !item.IsHidden).Any(
                        itemGroup => SelectableItems.Any(item => item.SelectionGroupId.IsMatch(itemGroup.Id)));
            }
        }

        private Object InstanceLock
        {
            get { return m_InstanceLock; }
        }

        public string InstallFolder
        {
            get
            {
                // Returns the formatted value, so variable references inside InstallFolder are
                // resolved; empty when the folder is not defined.
                return IsInstallFolderDefined
                    ? Variables.GetFormattedString("InstallFolder")
                    : string.Empty;
            }
            set
            {
                // Writes are ignored when InstallFolder is not defined, so setting it cannot
                // create the variable.
                if (IsInstallFolderDefined)
                {
                    Variables.SetString("InstallFolder", value);
                }
            }
        }

        public bool IsBundlePresent
        {
            get { return !(0L == Variables.GetNumber("WixBundleInstalled")); }
        }

        public bool IsInstallFolderCustomizable
        {
            get
            {
                // An undefined install folder can never be customized.
                if (!IsInstallFolderDefined)
                {
                    return false;
                }

                // The folder is locked as soon as any package that uses the custom folder is
                // already present, related, or has its extended detect condition true.
                return !Packages.Where(item => item.ExtendedAttributes.UsesCustomInstallFolder).Any(
                    item => item.IsDetectedAsPresent || item.IsDetectedAsRelated || item.ExtendedAttributes.IsExtendedDetectConditionTrue);
            }
        }

        public bool IsInstallFolderDefined
        {
            get
            {
                // Requires both that the variable exists and that its formatted value is not
                // blank.
                return Variables.ContainsString("InstallFolder") && !string.IsNullOrWhiteSpace(Variables.GetFormattedString("InstallFolder"));
            }
        }

        public bool IsInstalling
        {
            // True only during the Apply phase for Install, Modify or Repair plans.
            get { return BurnPhase.Apply == Phase && (LaunchAction.Install == PlanAction || LaunchAction.Modify == PlanAction || LaunchAction.Repair == PlanAction); }
        }

        public bool IsPristineInstall
        {
            // Pristine means neither this bundle nor an upgradable related bundle was detected.
            get { return !IsBundlePresent && !IsRelatedBundleUpgrade; }
        }

        public bool IsRelatedBundleUpgrade
        {
            get { return RelatedBundles.Any(bundle => bundle.IsUpgradeDetected); }
        }

        public bool IsRestartAlwaysRequired
        {
            get
            {
                return Restart.Always == Command.Restart;
            }
        }

        public bool IsRestartPending
        {
            get
            {
                return ResumeType.RebootPending == Command.Resume;
            }
        }

        public bool IsRestartSuppressed
        {
            get
            {
                return Restart.Never == Command.Restart;
            }
        }

        public bool IsResumeUnexpected
        {
            // A resume after an interrupt or reboot counts as unexpected when no package recorded
            // a forced restart.
            get { return (IsResumingFromInterrupt || IsResumingFromRestart) && string.IsNullOrWhiteSpace(BundleForcedRestartPackage); }
        }

        public bool IsResumingFromInterrupt
        {
            get
            {
                return ResumeType.Interrupted == Command.Resume;
            }
        }

        public bool IsResumingFromRestart
        {
            get
            {
                return ResumeType.Reboot == Command.Resume;
            }
        }

        public bool IsResumingFromSuspend
        {
            get
            {
                return ResumeType.Suspend == Command.Resume;
            }
        }

        public bool IsRunAsRelatedBundle
        {
            // Treated as related when the engine reports any relation type or when the display
            // mode is embedded; embedded messages are only sent in this case.
            get { return Command.Relation != RelationType.None || Display.Embedded == Command.Display; }
        }

        public bool IsRunFromPackageCache
        {
            // A blank source process path is read as running from the package cache.
            get { return string.IsNullOrWhiteSpace(BundleSourceProcess); }
        }

        public bool IsUninstalling
        {
            get { return BurnPhase.Apply == Phase && LaunchAction.Uninstall == PlanAction; }
        }

        public IBurnLogger Logger
        {
            get { return ChromeleonBa.Logger; }
        }

        public string ManagedBootstrapperSource
        {
            get
            {
                try
                {
                    // Location of the managed bootstrapper assembly; an exception is logged and an
                    // empty string returned.
                    return Assembly.GetExecutingAssembly().Location;
                }
                catch (Exception exception)
                {
                    Logger.LogError("[Engine} ManagedBootstrapperSource", exception);
                    return string.Empty;
                }
            }
        }

        public string ManagedBootstrapperSourceFolder
        {
            get
            {
                try
                {
                    // Empty when the assembly location is unknown, so GetAbsoluteFilePath then
                    // combines with an empty folder.
                    return string.IsNullOrWhiteSpace(ManagedBootstrapperSource)
                        ? string.Empty
                        : Path.GetDirectoryName(ManagedBootstrapperSource);
                }
                catch
                {
                    return string.Empty;
                }
            }
        }

        internal Manifest Manifest
        {
            get
            {
                // The manifest is loaded from its data file on first access only.
                if (null != m_Manifest)
                {
                    return m_Manifest;
                }

                m_Manifest = ManifestLoader.LoadManifest("BootstrapperApplicationData.xml");

                return m_Manifest;
            }
        }

        public string MostRecentRelatedBundleName
        {
            get
            {
                // Picks the highest related bundle version and returns the tag of the first bundle
                // with that version, falling back to BundleName when there are no related bundles
                // or the tag is blank.
                var mostRecentVersion = RelatedBundles.Max(item => item.Version);

                var mostRecentRelatedBundleName = RelatedBundles.Where(item => item.Version.Equals(mostRecentVersion))
                    .Select(item => item.Tag).FirstOrDefault();

                return string.IsNullOrWhiteSpace(mostRecentRelatedBundleName) ? BundleName : mostRecentRelatedBundleName;
            }
        }

        internal Packages Packages
        {
            get
            {
                return m_Packages;
            }
        }

        public int PackageCount
        {
            get { return Engine.PackageCount; }
        }

        internal PayloadCollection Payloads
        {
            // The payload collection is created on first access and reused afterwards.
            get { return m_PayloadCollection ?? (m_PayloadCollection = new PayloadCollection()); }
        }

        public BurnPhase Phase
        {
            get { return State.Phase; }
        }

        public LaunchAction PlanAction
        {
            get { return State.PlanAction; }
        }

        internal IList<RelatedBundle> RelatedBundles
        {
            get
            {
                return m_RelatedBundles;
            }
        }

        public IBurnResult Result
        {
            get { return State.Result; }
        }

        internal SelectableItemList SelectableItems
        {
            get
            {
                return m_SelectableItems;
            }
        }

        public DateTimeOffset StartTime
        {
            get
            {
                // The cached value keeps the start time stable for every name built from it during
                // the run.
                if (m_StartTime != null)
                {
                    return m_StartTime.Value;
                }

                // Defaults to the current time, used when no earlier start time was stored.
                DateTimeOffset startTime = DateTimeOffset.Now;

                // A start time stored in BaStartTime is reused so all runs share the same
                // timestamp.
                string startTimeString = Variables.GetString("BaStartTime");

                if (!string.IsNullOrEmpty(startTimeString))
                {
                    try
                    {
                        const string MessageFormat = "[Engine] Deserializing start time";
                        Logger.Log(LogLevel.Standard, MessageFormat);

                        startTime = SerializationExtensionMethods.DeserializeFromString<DateTimeOffset>(startTimeString);

                        const string MessageFormatTime = "[Engine] Deserialized start time: {0}";
                        Logger.Log(LogLevel.Standard, string.Format(MessageFormatTime, startTime.ToString(CultureInfo.InvariantCulture)));
                    }
                    catch (Exception ex)
                    {
                        Logger.LogError("[Engine] Error deserializing start time", ex);
                        // A stored value that fails to deserialize is replaced by the current time
                        // rather than failing the read.
                        startTime = DateTimeOffset.Now;
                    }
                }

                m_StartTime = startTime;

                return m_StartTime.Value;
            }
        }

        public string StartTimeString
        {
            // Produces a sortable timestamp: year, month and day joined by dashes, an underscore,
            // then hours, minutes and seconds with no separators; it is used in file names such as
            // the post installation results file.
            get { return StartTime.ToString("yyyy-MM-dd_HHmmss"); }
        }

        internal BundleState State
        {
            get
            {
                return m_State;
            }
        }

        public IBurnVariables Variables
        {
            get { return BurnVariables; }
        }

        public string WindowTitle
        {
            get { return LocalizationHelper.FormatLocalized(Resources.WindowTitle, BundleName); }
        }

        #endregion

        #region Methods

        internal void Apply(IntPtr windowHandle)
        {
            #region Log

            Logger.Log(LogLevel.Standard, Logger.BoldSectionSeparator);

            #endregion

            // Only the call that succeeds in setting the guard reaches the engine; later calls are
            // logged as errors and do nothing.
            if (m_ApplyGuard.Set())
            {
                #region Log

                const string MessageFormat = "[Engine] Apply, Action: {0}";
                Logger.Log(LogLevel.Standard, string.Format(MessageFormat, PlanAction));

                #endregion

                // Uses the plan action stored in State, so Plan must have run before this.
                Engine.Apply(windowHandle);
            }
            else
            {
                #region Log

                const string ErrorMessage = "[Engine] Error: Attempt to call Apply multiple times";
                Logger.Log(LogLevel.Error, ErrorMessage);

                #endregion
            }
        }

        internal void CloseSplashScreen()
        {
            Engine.CloseSplashScreen();
        }

        internal void Detect()
        {
            #region Log

            Logger.Log(LogLevel.Standard, Logger.BoldSectionSeparator);
            const string Message = "[Engine] Detect";
            Logger.Log(LogLevel.Standard, Message);

            #endregion

            // Starts the engine's detection; the detected packages and related bundles are
            // recorded outside this method.
            Engine.Detect();
        }

        private LaunchAction DeterminePlanAction()
        {
            // Read once at the start because it may trigger the lazy command line parse.
            bool hasResponseFile = HasResponseFile;

            // A related or embedded run keeps the action it was launched with.
            if (IsRunAsRelatedBundle)
            {
                return Command.Action;
            }
            else if (IsResumingFromRestart)
            {
                // After a restart, a Repair becomes Modify only when the resume is unexpected and
                // the full UI is shown, so the user can review the selection again.
                return LaunchAction.Repair == Command.Action
                    ? (IsResumeUnexpected && Display.Full == Command.Display ? LaunchAction.Modify : Command.Action)
                    : Command.Action;
            }
            else if (IsBundlePresent)
            {
                switch (Command.Action)
                {
                    case LaunchAction.Install:
                        // With the bundle present, Install becomes Repair when there is no
                        // response file and the full UI is not shown, otherwise Modify. Example: a
                        // passive run with no response file gives Repair.
                        return (!hasResponseFile && Display.Full != Command.Display) ? LaunchAction.Repair : LaunchAction.Modify;
                    case LaunchAction.Repair:
                        // A response file turns Repair into Modify so its selections can be
                        // applied.
                        return hasResponseFile ? LaunchAction.Modify : LaunchAction.Repair;
                    case LaunchAction.Modify:
                    default:
                        return Command.Action;
                }
            }
            else
            {
                // With no bundle present, Install, Modify and Repair all fall back to Install and
                // Uninstall stays Uninstall.
                switch (Command.Action)
                {
                    case LaunchAction.Install:
                    case LaunchAction.Modify:
                    case LaunchAction.Repair:
                        return LaunchAction.Install;
                    case LaunchAction.Uninstall:
                        return LaunchAction.Uninstall;
                    case LaunchAction.Cache:
                    default:
                        // Cache and other actions become Install only when a response file is
                        // supplied.
                        return hasResponseFile ? LaunchAction.Install : Command.Action;
                }
            }
        }

        public bool EvaluateCondition(string condition)
        {
            return Engine.EvaluateCondition(condition);
        }

        internal string GetAbsoluteFilePath(string fileName)
        {
            // A blank name returns null, while a name that is found nowhere returns an empty
            // string.
            if (string.IsNullOrWhiteSpace(fileName))
            {
                return null;
            }

            // Looks for the file as given, then beside the managed bootstrapper assembly, then
            // beside the bundle executable; the first existing path wins.
            try
            {
                var filePath = fileName;

                // Maybe it can be found as an absolute path.
                if (!File.Exists(filePath))
                {
                    // Maybe it's stored next to the Bootstrapper Application dll.
                    filePath = Path.Combine(ManagedBootstrapperSourceFolder, fileName);
                }

                if (!File.Exists(filePath))
                {
                    // Perhaps it's located next to the executable bundle.
                    filePath = Path.Combine(BundleSourceFolder, fileName);
                }

                return File.Exists(filePath) ? filePath : string.Empty;
            }
            catch (Exception exception)
            {
                Logger.LogError("[Engine] Error while retrieving module paths", exception);
                // Any exception while building or checking the paths is logged and returns null,
                // like a blank name.
                return null;
            }
        }

        internal void Initialize()
        {
            #region Log

            Logger.Log(LogLevel.Standard, Logger.BoldSectionSeparator);
            Logger.Log(LogLevel.Standard, MethodBase.GetCurrentMethod().Name);

            #endregion

            // Variables are prepared first because the rest of this method and StartTime read
            // them.
            BurnVariables.Initialize();

            foreach(var p in Manifest.Packages)
            {
                // Each manifest package is paired with its matching extension, or with an empty
                // extension when none matches, and stored by id.
                var package = new Package(p, Manifest.PackageExtensions.FirstOrDefault(item => p.Package.IsMatch(item.PackageId)) ?? new ManifestPackageExtension());
                Packages[package.Id] = package;
            }

            foreach (var item in Manifest.SelectableItems.Select(value => new SelectableItem(value)))
            {
                SelectableItems.Add(item);
            }

            // Links each selectable item back into the packages it contains, so a package can find
            // the items that select it.
            foreach (var item in SelectableItems)
            {
                foreach (var package in item.Packages)
                {
                    package.SelectableItems.Add(item);
                }
            }

            // The results file name embeds StartTimeString, which reads and caches BaStartTime at
            // this point.
            Variables.SetString("BaPostInstallationResultsFileName", string.Format("BaPostInstallationResultsFile_{0}.xml", StartTimeString));

            // The plan action is fixed here from the command, the detected state and the response
            // file, and Plan later reads it back.
            State.PlanAction = DeterminePlanAction();

            #region Log

            const string ActionMessageFormat = "[Engine] Command line action: {0}, Plan action: {1}";
            Logger.Log(LogLevel.Standard, string.Format(ActionMessageFormat, Command.Action, PlanAction));

            #endregion
        }

        private CommandLine ParseAdditionalCommandLine()
        {
            string[] args;

            try
            {
                // Failing to get the arguments yields a command line carrying one error instead of
                // throwing.
                args = Command.GetCommandLineArgs();
            }
            catch (Exception exception)
            {
                Logger.LogError("[Engine] Error getting additional command line args", exception);

                var result = new CommandLine();
                result.Errors.Add(new ArgumentException(Resources.UnexpectedErrorParsingCommandLine));

                return result;
            }

            var commandLineParser = new CommandLineParser();

            CommandLine parsedArgs;
            // The value returned by TryParse is not checked; whatever TryParse places in
            // parsedArgs is returned.
            commandLineParser.TryParse(args, out parsedArgs);

            return parsedArgs;
        }

        internal void Plan()
        {
            LaunchAction planAction = PlanAction;

            #region Log

            Logger.Log(LogLevel.Standard, Logger.BoldSectionSeparator);

            const string Message = "[Engine] Plan, PlanAction: {0}";
            Logger.Log(LogLevel.Standard, string.Format(Message, planAction));

            #endregion

            // Stores the planned action as text in BaBundleAction before the engine starts
            // planning.
            Variables.SetString("BaBundleAction", planAction.ToString());

            Engine.Plan(planAction);
        }

        internal void ResetElevationFailed()
        {
            // Only a flag that was actually set leads to the log entry and to re-arming Apply.
            if (!m_HasElevationFailed.Reset())
            {
                return;
            }

            #region Log

            const string MessageFormat = "[Engine] Resetting elevation failed flag";
            Logger.Log(LogLevel.Standard, MessageFormat);

            #endregion

            // Clearing the guard lets Apply run again after elevation failed.
            m_ApplyGuard.Reset();
        }

        internal int SendEmbeddedError(int errorCode, string message, int uiHint)
        {
            // Embedded messages are sent only when running as a related bundle; otherwise -1 is
            // returned without calling the engine.
            return IsRunAsRelatedBundle ? Engine.SendEmbeddedError(errorCode, message, uiHint) : -1;
        }

        internal int SendEmbeddedProgress(int progressPercentage, int overallPercentage)
        {
            return IsRunAsRelatedBundle ? Engine.SendEmbeddedProgress(progressPercentage, overallPercentage) : -1;
        }

        internal void SetDownloadSource(string packageOrContainerId, string payloadId, string url, string user, string password)
        {
            Engine.SetDownloadSource(packageOrContainerId, payloadId, url, user, password);
        }

        internal void SetElevationFailed()
        {
            m_HasElevationFailed.Set();

            #region Log

            Logger.Log(LogLevel.Standard, "[Engine] Elevation failed, resetting Phase to 'Plan'");

            #endregion

            // Moving the phase back to Plan lets the install be planned and applied again.
            State.Phase = BurnPhase.Plan;
        }

        public void SetFatalError(int result, string message)
        {
            lock (InstanceLock)
            {
                // A blank message is replaced by the description of the HRESULT, and the error is
                // forwarded only when SetError reports that it was recorded.
                if (State.Result.SetError(result, string.IsNullOrWhiteSpace(message) ? BurnResult.GetHResultDescription(result) : message))
                {
                    try
                    {
                        // Forwards the final return code and message to a parent bundle; outside a
                        // related run this returns -1 and sends nothing.
                        SendEmbeddedError(State.Result.FinalReturnCode, State.Result.ErrorMessage, 0);
                    }
                    catch (Exception exception)
                    {
                        // A failure while forwarding is logged so that recording the fatal error
                        // still completes.
                        Logger.LogError("[Engine]", exception);
                    }
                }
            }
        }

        internal void SetLocalSource(string packageOrContainerId, string payloadId, string path)
        {
            Engine.SetLocalSource(packageOrContainerId, payloadId, path);
        }

        #endregion
    }
}
