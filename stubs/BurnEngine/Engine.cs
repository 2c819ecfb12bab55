// Stand-in for the WiX v3 Burn engine: implements BootstrapperCore's IBootstrapperEngine for the
// bootstrapper application and runs detect, plan and apply over the bundle's packages, sending
// the application's IBootstrapperApplication events with the values it computes from the state
// file. Requests from the application (Detect, Plan, Apply, Quit) are queued and run on the
// engine's own thread, as Burn does.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace BurnEngine
{
    internal static class Burn
    {
        internal const int S_OK = 0;
        internal const int E_NOTFOUND = unchecked((int)0x80070490);
        internal const int E_MOREDATA = unchecked((int)0x800700EA);
        internal const int E_INVALIDARG = unchecked((int)0x80070057);
        internal const int ERROR_INSTALL_USEREXIT = unchecked((int)0x80070642);
        internal const int ERROR_INSTALL_FAILURE = unchecked((int)0x80070643);

        internal static Version ParseVersionOrZero(string text)
        {
            return Variables.ParseVersion(text) ?? new Version(0, 0, 0, 0);
        }

        internal static bool IsCancel(Result result)
        {
            return result == Result.Cancel || result == Result.Abort;
        }
    }

    internal sealed class Engine : IBootstrapperEngine
    {
        private sealed class PlannedPackage
        {
            internal BundlePackage Package;
            internal PackageStateValue Detected;
            internal RequestState Requested;
            internal ActionState Execute;
        }

        private sealed class PlannedBundle
        {
            internal InstalledBundle Bundle;
            internal RelatedOperation Operation;
            internal RequestState Requested;
        }

        private readonly BlockingCollection<Action> m_Queue = new BlockingCollection<Action>();
        private readonly Bundle m_Bundle;
        private readonly State m_State;
        private readonly string m_LogPath;
        private readonly object m_LogLock = new object();
        private readonly List<PlannedPackage> m_Plan = new List<PlannedPackage>();
        private readonly List<PlannedBundle> m_RelatedBundles = new List<PlannedBundle>();
        private LaunchAction m_PlannedAction;
        private int? m_ExitCode;

        internal Variables Variables { get; } = new Variables();

        internal IBootstrapperApplication Application { get; set; }

        internal Engine(Bundle bundle, State state, string logPath)
        {
            m_Bundle = bundle;
            m_State = state;
            m_LogPath = logPath;
        }

        #region Engine thread

        /// <summary>Runs the queued requests until the application quits; returns its exit code.</summary>
        internal int RunLoop()
        {
            foreach (var request in m_Queue.GetConsumingEnumerable())
            {
                try { request(); }
                catch (Exception exception) { WriteLog("e000", "Engine request failed: " + exception); }
                if (m_ExitCode.HasValue) break;
            }
            return m_ExitCode ?? 0;
        }

        /// <summary>An exception from the application's handler counts as an error answer, as it would crossing COM.</summary>
        private Result Ask(string name, Func<Result> call)
        {
            try { return call(); }
            catch (Exception exception)
            {
                WriteLog("e000", $"{name} failed in the bootstrapper application: {exception}");
                return Result.Error;
            }
        }

        private void Tell(string name, Action call)
        {
            try { call(); }
            catch (Exception exception) { WriteLog("e000", $"{name} failed in the bootstrapper application: {exception}"); }
        }

        #endregion

        #region Detect

        private void RunDetect()
        {
            WriteLog("i100", "Detect begin, " + m_Bundle.Packages.Count + " packages");
            bool installed = m_State.IsRegistered(m_Bundle.Id);
            Variables.Set("WixBundleInstalled", installed ? 1L : 0L);
            int status = Burn.S_OK;
            m_RelatedBundles.Clear();
            if (Burn.IsCancel(Ask("OnDetectBegin", () => Application.OnDetectBegin(installed, m_Bundle.Packages.Count))))
            {
                status = Burn.ERROR_INSTALL_USEREXIT;
            }
            else
            {
                foreach (var related in m_State.BundlesWithUpgradeCode(m_Bundle.UpgradeCode).Where(item => !State.SameId(item.Id, m_Bundle.Id)))
                {
                    int order = related.Version.CompareTo(m_Bundle.Version);
                    var operation = order > 0 ? RelatedOperation.Downgrade : order < 0 ? RelatedOperation.MajorUpgrade : RelatedOperation.None;
                    WriteLog("i102", $"Detected related bundle: {related.Id}, type: Upgrade, scope: {(related.PerMachine ? "PerMachine" : "PerUser")}, version: {related.Version}, operation: {operation}");
                    m_RelatedBundles.Add(new PlannedBundle { Bundle = related, Operation = operation });
                    if (Burn.IsCancel(Ask("OnDetectRelatedBundle", () => Application.OnDetectRelatedBundle(related.Id, RelationType.Upgrade, related.Tag, related.PerMachine, Variables.VersionToLong(related.Version), operation))))
                    {
                        status = Burn.ERROR_INSTALL_USEREXIT;
                        break;
                    }
                }
                foreach (var package in m_Bundle.Packages)
                {
                    if (status != Burn.S_OK) break;
                    if (Burn.IsCancel(Ask("OnDetectPackageBegin", () => Application.OnDetectPackageBegin(package.Id))))
                    {
                        status = Burn.ERROR_INSTALL_USEREXIT;
                        break;
                    }
                    var detected = m_State.DetectPackage(package.Id, package.Version);
                    WriteLog("i101", $"Detected package: {package.Id}, state: {detected}");
                    Tell("OnDetectPackageComplete", () => Application.OnDetectPackageComplete(package.Id, Burn.S_OK, ToPackageState(detected)));
                }
            }
            WriteLog("i199", $"Detect complete, result: 0x{status:x}");
            Tell("OnDetectComplete", () => Application.OnDetectComplete(status));
        }

        private static PackageState ToPackageState(PackageStateValue value)
        {
            return value == PackageStateValue.Present ? PackageState.Present : value == PackageStateValue.Obsolete ? PackageState.Obsolete : PackageState.Absent;
        }

        #endregion

        #region Plan

        private void RunPlan(LaunchAction action)
        {
            WriteLog("i200", "Plan begin, " + m_Bundle.Packages.Count + " packages, action: " + action);
            m_PlannedAction = action;
            m_Plan.Clear();
            Variables.Set("WixBundleAction", (long)action);
            int status = Burn.S_OK;
            if (Burn.IsCancel(Ask("OnPlanBegin", () => Application.OnPlanBegin(m_Bundle.Packages.Count))))
            {
                status = Burn.ERROR_INSTALL_USEREXIT;
            }
            foreach (var related in m_RelatedBundles)
            {
                if (status != Burn.S_OK) break;
                var requested = related.Operation == RelatedOperation.MajorUpgrade && (action == LaunchAction.Install || action == LaunchAction.Modify || action == LaunchAction.Repair)
                    ? RequestState.Absent : RequestState.None;
                var result = Ask("OnPlanRelatedBundle", () => Application.OnPlanRelatedBundle(related.Bundle.Id, ref requested));
                if (Burn.IsCancel(result)) status = Burn.ERROR_INSTALL_USEREXIT;
                related.Requested = requested;
                WriteLog("i201", $"Planned related bundle: {related.Bundle.Id}, type: Upgrade, default requested: {requested}");
            }
            var packages = action == LaunchAction.Uninstall ? m_Bundle.Packages.AsEnumerable().Reverse() : m_Bundle.Packages;
            foreach (var package in packages)
            {
                if (status != Burn.S_OK) break;
                var planned = new PlannedPackage { Package = package, Detected = m_State.DetectPackage(package.Id, package.Version) };
                var requested = DefaultRequest(action, planned);
                var result = Ask("OnPlanPackageBegin", () => Application.OnPlanPackageBegin(package.Id, ref requested));
                if (Burn.IsCancel(result))
                {
                    status = Burn.ERROR_INSTALL_USEREXIT;
                    break;
                }
                planned.Requested = requested;
                planned.Execute = ExecuteAction(planned);
                var rollback = planned.Execute == ActionState.Install ? ActionState.Uninstall : planned.Execute == ActionState.Uninstall ? ActionState.Install : ActionState.None;
                m_Plan.Add(planned);
                WriteLog("i202", $"Planned package: {package.Id}, state: {planned.Detected}, requested: {requested}, execute: {planned.Execute}, rollback: {rollback}");
                Tell("OnPlanPackageComplete", () => Application.OnPlanPackageComplete(package.Id, Burn.S_OK, ToPackageState(planned.Detected), requested, planned.Execute, rollback));
            }
            WriteLog("i299", $"Plan complete, result: 0x{status:x}");
            Tell("OnPlanComplete", () => Application.OnPlanComplete(status));
        }

        /// <summary>What Burn asks for before the application has its say.</summary>
        private RequestState DefaultRequest(LaunchAction action, PlannedPackage planned)
        {
            bool condition = EvaluateConditionSafe(planned.Package.InstallCondition);
            switch (action)
            {
                case LaunchAction.Install:
                case LaunchAction.Modify:
                    return condition ? RequestState.Present : RequestState.Absent;
                case LaunchAction.Repair:
                    return condition ? RequestState.Repair : RequestState.Absent;
                case LaunchAction.Uninstall:
                    return planned.Package.Permanent ? RequestState.None : RequestState.Absent;
                case LaunchAction.Cache:
                    return RequestState.Cache;
                default:
                    return RequestState.None;
            }
        }

        private ActionState ExecuteAction(PlannedPackage planned)
        {
            bool present = planned.Detected == PackageStateValue.Present;
            switch (planned.Requested)
            {
                case RequestState.Present:
                    return present || planned.Detected == PackageStateValue.Obsolete ? ActionState.None : ActionState.Install;
                case RequestState.Repair:
                    return present ? ActionState.Repair : ActionState.Install;
                case RequestState.Absent:
                case RequestState.ForceAbsent:
                    if (!present || planned.Package.Permanent && planned.Requested != RequestState.ForceAbsent) return ActionState.None;
                    // Another bundle still needs the package: only this bundle's dependency goes.
                    return m_State.Dependents(planned.Package.Id).Any(id => !State.SameId(id, m_Bundle.Id)) ? ActionState.None : ActionState.Uninstall;
                default:
                    return ActionState.None;
            }
        }

        private bool EvaluateConditionSafe(string condition)
        {
            try { return Variables.Evaluate(condition); }
            catch (FormatException exception)
            {
                WriteLog("e200", exception.Message);
                return false;
            }
        }

        #endregion

        #region Apply

        private void RunApply()
        {
            WriteLog("i300", "Apply begin, action: " + m_PlannedAction);
            int status = Burn.S_OK;
            bool restart = false;
            var begin = Ask("OnApplyBegin", () => Application.OnApplyBegin());
            if (Burn.IsCancel(begin) || begin == Result.Error)
            {
                status = begin == Result.Error ? Burn.ERROR_INSTALL_FAILURE : Burn.ERROR_INSTALL_USEREXIT;
                Finish(status, false);
                return;
            }
            Tell("OnApplyPhaseCount", () => Application.OnApplyPhaseCount(2));
            var snapshot = m_State.Snapshot();
            bool uninstalling = m_PlannedAction == LaunchAction.Uninstall;

            if (!uninstalling)
            {
                if (Burn.IsCancel(Ask("OnRegisterBegin", () => Application.OnRegisterBegin()))) status = Burn.ERROR_INSTALL_USEREXIT;
                else
                {
                    m_State.Register(m_Bundle);
                    WriteLog("i301", "Registered bundle " + m_Bundle.Id);
                }
                Tell("OnRegisterComplete", () => Application.OnRegisterComplete(status));
            }

            var executing = m_Plan.Where(item => item.Execute != ActionState.None).ToList();
            var removing = m_RelatedBundles.Where(item => item.Requested == RequestState.Absent).ToList();
            if (status == Burn.S_OK) status = Cache(executing);
            if (status == Burn.S_OK) status = Execute(executing, removing, ref restart);

            if (status != Burn.S_OK)
            {
                WriteLog("e300", $"Apply failed, 0x{status:x}, rolling back the machine state");
                // The failure is undone here by putting back the snapshot in one step. The real
                // Burn engine instead runs the rollback of each executed package and reports it to
                // the application as a rollback, with false as the execute flag.
                m_State.Restore(snapshot);
            }
            else if (uninstalling)
            {
                Tell("OnUnregisterBegin", () => Application.OnUnregisterBegin());
                m_State.Unregister(m_Bundle.Id, new HashSet<string>(m_Bundle.Packages.Where(item => item.Permanent).Select(item => item.Id)));
                Variables.Set("WixBundleInstalled", 0L);
                WriteLog("i302", "Unregistered bundle " + m_Bundle.Id);
                Tell("OnUnregisterComplete", () => Application.OnUnregisterComplete(Burn.S_OK));
            }
            else
            {
                // Every package the bundle keeps on the machine now depends on it.
                foreach (var planned in m_Plan.Where(item => m_State.DetectPackage(item.Package.Id, item.Package.Version) == PackageStateValue.Present))
                    m_State.AddDependent(planned.Package.Id, m_Bundle.Id);
                m_State.SavePersistedVariables(m_Bundle.Id, m_Bundle.Variables.Where(item => item.Persisted).Select(item => new KeyValuePair<string, string>(item.Id, Variables.ToText(Variables.Get(item.Id)))));
                Variables.Set("WixBundleInstalled", 1L);
            }
            Finish(status, restart);
        }

        private void Finish(int status, bool restart)
        {
            WriteLog("i399", $"Apply complete, result: 0x{status:x}, restart: {(restart ? "Required" : "None")}");
            var result = Ask("OnApplyComplete", () => Application.OnApplyComplete(status, restart ? ApplyRestart.RestartRequired : ApplyRestart.None));
            if (result == Result.Restart) WriteLog("i398", "The application asks for a restart; the stand-in does not restart the machine.");
        }

        /// <summary>
        /// Here a package is only logged as cached. The real Burn engine acquires each package's
        /// payloads, verifies them and copies them into the package cache, with per-payload
        /// progress and possible errors along the way.
        /// </summary>
        private int Cache(List<PlannedPackage> executing)
        {
            var caching = executing.Where(item => item.Execute == ActionState.Install || item.Execute == ActionState.Repair).ToList();
            if (Burn.IsCancel(Ask("OnCacheBegin", () => Application.OnCacheBegin()))) return Burn.ERROR_INSTALL_USEREXIT;
            int status = Burn.S_OK;
            foreach (var planned in caching)
            {
                var id = planned.Package.Id;
                if (Burn.IsCancel(Ask("OnCachePackageBegin", () => Application.OnCachePackageBegin(id, 1, planned.Package.Size))))
                {
                    status = Burn.ERROR_INSTALL_USEREXIT;
                    break;
                }
                WriteLog("i310", "Cached package " + id);
                Ask("OnCachePackageComplete", () => Application.OnCachePackageComplete(id, Burn.S_OK, 0));
            }
            Tell("OnCacheComplete", () => Application.OnCacheComplete(status));
            return status;
        }

        private int Execute(List<PlannedPackage> executing, List<PlannedBundle> removing, ref bool restart)
        {
            int total = executing.Count + removing.Count, done = 0;
            if (Burn.IsCancel(Ask("OnExecuteBegin", () => Application.OnExecuteBegin(total)))) return Burn.ERROR_INSTALL_USEREXIT;
            int status = Burn.S_OK;
            foreach (var planned in executing)
            {
                var id = planned.Package.Id;
                if (Burn.IsCancel(Ask("OnExecutePackageBegin", () => Application.OnExecutePackageBegin(id, true))))
                {
                    status = Burn.ERROR_INSTALL_USEREXIT;
                    break;
                }
                switch (planned.Execute)
                {
                    case ActionState.Install:
                    case ActionState.Repair:
                        // Here only the state file records the change. The real Burn engine runs
                        // the package itself, for example an MSI through Windows Installer, and
                        // reports that package's own progress and any restart it needs.
                        m_State.InstallPackage(id, planned.Package.Version, m_Bundle.Id);
                        break;
                    case ActionState.Uninstall:
                        m_State.UninstallPackage(id);
                        break;
                }
                WriteLog("i320", $"Applied execute package: {id}, action: {planned.Execute}");
                int overall = ++done * 100 / Math.Max(total, 1);
                var progress = Ask("OnExecuteProgress", () => Application.OnExecuteProgress(id, 100, overall));
                Ask("OnProgress", () => Application.OnProgress(100, overall));
                var complete = Ask("OnExecutePackageComplete", () => Application.OnExecutePackageComplete(id, Burn.S_OK, ApplyRestart.None, 0));
                if (complete == Result.Restart) restart = true;
                if (Burn.IsCancel(progress) || Burn.IsCancel(complete))
                {
                    status = Burn.ERROR_INSTALL_USEREXIT;
                    break;
                }
            }
            foreach (var related in removing)
            {
                if (status != Burn.S_OK) break;
                var id = related.Bundle.Id;
                if (Burn.IsCancel(Ask("OnExecutePackageBegin", () => Application.OnExecutePackageBegin(id, true))))
                {
                    status = Burn.ERROR_INSTALL_USEREXIT;
                    break;
                }
                // The older bundle's own uninstall: its registration goes, and the packages only it needed.
                m_State.Unregister(id, new HashSet<string>());
                WriteLog("i321", "Removed related bundle " + id);
                int overall = ++done * 100 / Math.Max(total, 1);
                Ask("OnExecuteProgress", () => Application.OnExecuteProgress(id, 100, overall));
                Ask("OnExecutePackageComplete", () => Application.OnExecutePackageComplete(id, Burn.S_OK, ApplyRestart.None, 0));
            }
            Tell("OnExecuteComplete", () => Application.OnExecuteComplete(status));
            return status;
        }

        #endregion

        #region Log

        internal void WriteLog(string id, string message)
        {
            lock (m_LogLock)
                File.AppendAllText(m_LogPath, $"[{DateTime.Now:yyyy-MM-ddTHH:mm:ss}]{id}: {message}{Environment.NewLine}");
        }

        #endregion

        #region IBootstrapperEngine

        public void GetPackageCount(out int pcPackages)
        {
            pcPackages = m_Bundle.Packages.Count;
        }

        public int GetVariableNumeric(string wzVariable, out long pllValue)
        {
            pllValue = 0;
            object value = Variables.Get(wzVariable);
            if (value == null) return Burn.E_NOTFOUND;
            if (value is long number) { pllValue = number; return Burn.S_OK; }
            if (value is Version) return Burn.E_INVALIDARG;
            return long.TryParse((string)value, out pllValue) ? Burn.S_OK : Burn.E_INVALIDARG;
        }

        /// <summary>UTF-16 into the caller's buffer of pcchValue characters; E_MOREDATA and the length needed when it is too small.</summary>
        public int GetVariableString(string wzVariable, IntPtr wzValue, ref int pcchValue)
        {
            object value = Variables.Get(wzVariable);
            if (value == null) return Burn.E_NOTFOUND;
            return CopyOut(Variables.ToText(value), wzValue, ref pcchValue);
        }

        private static int CopyOut(string text, IntPtr buffer, ref int pcch)
        {
            if (buffer == IntPtr.Zero || pcch < text.Length + 1)
            {
                pcch = text.Length + 1;
                return Burn.E_MOREDATA;
            }
            var chars = (text + "\0").ToCharArray();
            Marshal.Copy(chars, 0, buffer, chars.Length);
            pcch = text.Length;
            return Burn.S_OK;
        }

        public int GetVariableVersion(string wzVariable, out long pqwValue)
        {
            pqwValue = 0;
            object value = Variables.Get(wzVariable);
            if (value == null) return Burn.E_NOTFOUND;
            var version = value as Version ?? Variables.ParseVersion(Variables.ToText(value));
            if (version == null) return Burn.E_INVALIDARG;
            pqwValue = Variables.VersionToLong(version);
            return Burn.S_OK;
        }

        public int FormatString(string wzIn, StringBuilder wzOut, ref int pcchOut)
        {
            return Fill(Variables.Format(wzIn ?? string.Empty), wzOut, ref pcchOut);
        }

        public int EscapeString(string wzIn, StringBuilder wzOut, ref int pcchOut)
        {
            return Fill(Variables.Escape(wzIn), wzOut, ref pcchOut);
        }

        private static int Fill(string text, StringBuilder builder, ref int pcch)
        {
            if (builder == null || pcch < text.Length + 1)
            {
                pcch = text.Length + 1;
                return Burn.E_MOREDATA;
            }
            builder.Clear().Append(text);
            pcch = text.Length;
            return Burn.S_OK;
        }

        public void EvaluateCondition(string wzCondition, out bool pf)
        {
            pf = EvaluateConditionSafe(wzCondition);
            WriteLog("i052", $"Condition '{wzCondition}' evaluates to {(pf ? "true" : "false")}.");
        }

        public void Log(LogLevel level, string wzMessage)
        {
            WriteLog(level == LogLevel.Error ? "e000" : "i000", wzMessage);
        }

        public void SendEmbeddedError(int dwErrorCode, string wzMessage, int dwUIHint, out int pnResult)
        {
            // No parent bundle runs this one, so nobody answers.
            pnResult = 0;
        }

        public void SendEmbeddedProgress(int dwProgressPercentage, int dwOverallProgressPercentage, out int pnResult)
        {
            pnResult = 0;
        }

        /// <summary>
        /// This method and the two below only write a log line. In the real Burn engine, these
        /// calls change where the update or the named payload is acquired from.
        /// </summary>
        public void SetUpdate(string wzLocalSource, string wzDownloadSource, long qwValue, UpdateHashType hashType, byte[] rgbHash, int cbHash)
        {
            WriteLog("i050", $"Update source set: {wzLocalSource ?? wzDownloadSource}");
        }

        public void SetLocalSource(string wzPackageOrContainerId, string wzPayloadId, string wzPath)
        {
            WriteLog("i050", $"Local source of {wzPackageOrContainerId}/{wzPayloadId}: {wzPath}");
        }

        public void SetDownloadSource(string wzPackageOrContainerId, string wzPayloadId, string wzUrl, string wzUser, string wzPassword)
        {
            WriteLog("i050", $"Download source of {wzPackageOrContainerId}/{wzPayloadId}: {wzUrl}");
        }

        public void SetVariableNumeric(string wzVariable, long llValue)
        {
            Variables.Set(wzVariable, llValue);
        }

        public void SetVariableString(string wzVariable, IntPtr wzValue)
        {
            Variables.Set(wzVariable, wzValue == IntPtr.Zero ? null : Marshal.PtrToStringUni(wzValue));
        }

        public void SetVariableVersion(string wzVariable, long qwValue)
        {
            Variables.Set(wzVariable, Variables.LongToVersion(qwValue));
        }

        /// <summary>
        /// Does nothing here. The real Burn engine closes the bundle's splash screen window when
        /// one is shown.
        /// </summary>
        public void CloseSplashScreen()
        {
        }

        public void Detect(IntPtr hwndParent)
        {
            m_Queue.Add(RunDetect);
        }

        public void Plan(LaunchAction action)
        {
            m_Queue.Add(() => RunPlan(action));
        }

        public int Elevate(IntPtr hwndParent)
        {
            // The stand-in runs with the rights it was started with; there is no second process to start.
            var result = Ask("OnElevate", () => Application.OnElevate());
            return Burn.IsCancel(result) ? Burn.ERROR_INSTALL_USEREXIT : Burn.S_OK;
        }

        public void Apply(IntPtr hwndParent)
        {
            m_Queue.Add(RunApply);
        }

        public void Quit(int dwExitCode)
        {
            m_Queue.Add(() => m_ExitCode = dwExitCode);
        }

        public void LaunchApprovedExe(IntPtr hwndParent, string wzApprovedExeForElevationId, string wzArguments, int dwWaitForInputIdleTimeout)
        {
            m_Queue.Add(() =>
            {
                Ask("OnLaunchApprovedExeBegin", () => Application.OnLaunchApprovedExeBegin());
                // The bundle declares no approved executables.
                Tell("OnLaunchApprovedExeComplete", () => Application.OnLaunchApprovedExeComplete(Burn.E_NOTFOUND, 0));
            });
        }

        #endregion
    }
}
