/*
 * Runs environment checks once detection completes and turns each problem found into a Burn
 * blocker. Detect runs the Checks array in order: the firewall check first, then the
 * sequence-queue check. If either throws, the rest is skipped and a single Critical blocker
 * carries the exception message. The queue check branches on mode: when blockers are ignorable or
 * the UI is full, it adds an Error blocker at once; otherwise it polls minute by minute and adds
 * only a Warning if queues stay active.
 */
using System;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Brimerel.Bootstrapper.Interfaces;
using Brimerel.Chromeleon.BaExtension.Helper;
using Brimerel.Chromeleon.BaExtension.Instrument;
using Brimerel.Chromeleon.BaExtension.Properties;
using Brimerel.Chromeleon.BaExtension.Variables;

namespace Brimerel.Chromeleon.BaExtension.Blocking
{
    /// <summary>
    /// Bundles all blockers for this extension.
    /// </summary>
    internal static class BlockerDetector
    {
        #region Detection data

        /// <summary>
        /// Checks to run on detection.
        /// </summary>
        private static readonly Action[] Checks =
        {
            CheckFirewallService, CheckForActiveSequenceQueues
        };

        #endregion

        #region Detect firewall service overlapping

        /// <summary>
        /// Checks if the firewall service is running. Adds a blocker if the firewall service is not running.
        /// </summary>
        private static void CheckFirewallService()
        {
            // The name comes from the VersionNT major number, and is null when that variable is
            // missing.
            var firewallServiceName = ServiceStatusChecker.FirewallServiceName;

            // An unknown OS version means no service name to query, so this counts as a blocker
            // rather than a pass.
            if (string.IsNullOrEmpty(firewallServiceName))
            {
                BootstrapperApplicationExtensionBase.Burn.Blockers.Add(
                    BootstrapperApplicationExtensionBase.Burn.Blockers.Create(
                        BlockerSeverity.Error, Resources.BlockerFirewallCannotDetermineStatus, true));

                // Returning here stops a null name from reaching IsServiceRunning.
                return;
            }

            // IsServiceRunning returns false when the status query throws, so a missing or
            // inaccessible service also ends up as this blocker.
            if (!ServiceStatusChecker.IsServiceRunning(firewallServiceName))
            {
                BootstrapperApplicationExtensionBase.Burn.Blockers.Add(
                    BootstrapperApplicationExtensionBase.Burn.Blockers.Create(
                        BlockerSeverity.Error, Resources.BlockerFirewallServiceNotRunning, true));
            }
        }

        #endregion

        #region Detect active queue items

        /// <summary>
        /// Checks if any sequence queues are active.
        /// </summary>
        private static void CheckForActiveSequenceQueues()
        {
            // When blockers can be ignored or the UI is shown, an Error blocker is reported
            // immediately; only silent or passive runs without ignorable blockers wait for the
            // queues.
            if (BootstrapperApplicationExtensionBase.Burn.Blockers.AreBlockersIgnorable ||
                BootstrapperApplicationExtensionBase.Burn.Command.Display == Display.Full)
            {
                CheckForActiveSequenceQueuesWhenInteractive();
            }
            else
            {
                CheckForActiveSequenceQueuesWhenUnattended();
            }
        }

        /// <summary>
        /// Detects any sequence queues that are active (i.e., "Waiting" or "Running").
        /// </summary>
        /// <remarks>
        /// Instrument is adding/updating blockers.
        /// </remarks>
        private static void CheckForActiveSequenceQueuesWhenInteractive()
        {
            // HasActiveItems returns false on a missing or unreadable status file, so read
            // failures never produce this blocker.
            if (SequenceQueue.HasActiveItems())
            {
                BootstrapperApplicationExtensionBase.Logger.Log(LogLevel.Standard,
                    "[BaExtension] [Blocker] [SequenceQueues] Active queues detected");

                BootstrapperApplicationExtensionBase.Burn.Blockers.Add(
                    BootstrapperApplicationExtensionBase.Burn.Blockers.Create(
                        BlockerSeverity.Error, Resources.BlockerSequenceQueuesActive, true));
            }
            else
            {
                BootstrapperApplicationExtensionBase.Logger.Log(LogLevel.Standard,
                    "[BaExtension] [Blocker] [SequenceQueues] No active queues detected");
            }
        }

        /// <summary>
        /// Detects any sequence queues that are active (i.e., "Waiting" or "Running").
        /// </summary>
        /// <remarks>
        /// Instrument is not adding/updating blockers in unattended mode. We have to wait for queues to finish.
        /// </remarks>
        private static void CheckForActiveSequenceQueuesWhenUnattended()
        {
            // This is the limit in minutes; each loop pass sleeps one minute.
            var maxMinutesToWaitForQueuesIdle =
                BootstrapperApplicationExtensionBase.Burn.Variables.GetNumber(
                    ExtensionVariables.WaitTimeMinutesForSequenceQueuesIdle);

            BootstrapperApplicationExtensionBase.Logger.Log(
                LogLevel.Standard,
                string.Format(
                    "[BaExtension] [Blocker] [SequenceQueues] {0}: {1} minute(s)", ExtensionVariables.WaitTimeMinutesForSequenceQueuesIdle,
                    maxMinutesToWaitForQueuesIdle));

            // With a value of 3 and queues that stay busy, there are checks at i = 0, 1 and 2,
            // each followed by a one-minute sleep. After three minutes the final check runs. A
            // value of 0 or less skips the loop and goes straight to that check.
            for (var i = 0L; maxMinutesToWaitForQueuesIdle > i; i++)
            {
                // This returns as soon as the queues go idle, without waiting out the remaining
                // minutes.
                if (!SequenceQueue.HasActiveItems())
                {
                    BootstrapperApplicationExtensionBase.Logger.Log(LogLevel.Standard,
                        "[BaExtension] [Blocker] [SequenceQueues] No active queues detected");
                    return;
                }

                BootstrapperApplicationExtensionBase.Logger.Log(LogLevel.Standard,
                    "[BaExtension] [Blocker] [SequenceQueues] Active queues detected, waiting for queues to finish");

                // This blocks the detecting thread for the whole wait.
                Thread.Sleep(TimeSpan.FromMinutes(1));

                BootstrapperApplicationExtensionBase.Logger.Log(LogLevel.Standard,
                    string.Format(
                        "[BaExtension] [Blocker] [SequenceQueues] Elapsed: {0} of {1} minute(s)", i + 1,
                        maxMinutesToWaitForQueuesIdle));
            }

            // One more check catches queues that finished during the last sleep.
            if (!SequenceQueue.HasActiveItems())
            {
                BootstrapperApplicationExtensionBase.Logger.Log(LogLevel.Standard,
                    "[BaExtension] [Blocker] [SequenceQueues] No active queues detected");
            }
            else
            {
                BootstrapperApplicationExtensionBase.Logger.Log(LogLevel.Standard,
                    "[BaExtension] [Blocker] [SequenceQueues] Active queues detected");

                // Only a Warning is raised here, not the Error used in interactive mode.
                BootstrapperApplicationExtensionBase.Burn.Blockers.Add(
                    BootstrapperApplicationExtensionBase.Burn.Blockers.Create(
                        BlockerSeverity.Warning, Resources.BlockerSequenceQueuesActive, false));
            }
        }

        #endregion

        /// <summary>
        /// Runs all checks.
        /// </summary>
        internal static void Detect()
        {
            try
            {
                // Checks run in array order, and an exception ends the loop, so a failing firewall
                // check skips the queue check.
                Checks.ToList().ForEach(check => check());
            }
            catch (Exception problem)
            {
                BootstrapperApplicationExtensionBase.Logger.LogError("[BaExtension] [Blocker]", problem);

                // The message formatting falls back to the raw resource text if formatting fails,
                // so building this blocker cannot throw for that reason.
                BootstrapperApplicationExtensionBase.Burn.Blockers.Add(
                    BootstrapperApplicationExtensionBase.Burn.Blockers.Create(
                        BlockerSeverity.Critical, LocalizationHelper.FormatLocalized(
                            Resources.DetectFailedMessage, problem.Message), false));
            }
        }
    }
}
