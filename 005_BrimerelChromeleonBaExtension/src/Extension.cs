/*
 * Hooks into Burn startup and detect events. On startup, base handling runs first; then the
 * account-name variables are set and the wait-time setting is logged. After each detection
 * completes, the blocker checks run.
 */
using System.Collections.Generic;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Brimerel.Bootstrapper.Interfaces;
using Brimerel.Chromeleon.BaExtension.Blocking;
using Brimerel.Chromeleon.BaExtension.Variables;

namespace Brimerel.Chromeleon.BaExtension
{
    public sealed class Extension : BootstrapperApplicationExtensionBase
    {
        #region Constructor

        public Extension(IBurnModel burnModel)
            : base(burnModel)
        {
        }

        #endregion

        #region Handle events

        public override void OnDetectComplete(DetectCompleteEventArgs eventArgs)
        {
            Logger.LogEvent("[BaExtension]");

            // Any failure inside Detect becomes a Critical blocker instead of propagating out of
            // this handler.
            BlockerDetector.Detect();
        }

        public override void OnStartup(StartupEventArgs eventArgs)
        {
            base.OnStartup(eventArgs);

            ExtensionVariables.Initialize();

            LogStatus();
        }

        #endregion

        #region Internal

        /// <summary>
        /// Logs this extension's status.
        /// </summary>
        private void LogStatus()
        {
            // A header line is followed by the wait-time variable and its current numeric value.
            var items = new List<BurnStatusLogItem>
            {
                BurnStatusLogItem.CreateHeaderItem("Bootstrapper application extension"),
                new BurnStatusLogItem(ExtensionVariables.WaitTimeMinutesForSequenceQueuesIdle,
                    Burn.Variables.GetNumber(ExtensionVariables.WaitTimeMinutesForSequenceQueuesIdle))
            };

            items.ForEach(item => Burn.Logger.Log(LogLevel.Standard, item.ToString()));
        }

        #endregion
    }
}
