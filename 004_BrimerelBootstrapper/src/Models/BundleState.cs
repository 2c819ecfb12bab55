namespace Brimerel.Bootstrapper.Models
{
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
    using Brimerel.Bootstrapper.Interfaces;

    /// <summary>
    /// Where the run stands: its phase, the action it plans and the bundle's result.
    /// </summary>
    internal sealed class BundleState
    {
        private readonly BundleResult m_Result = new BundleResult();

        internal BurnPhase Phase { get; set; }

        internal LaunchAction PlanAction { get; set; }

        internal BurnResult Result
        {
            get { return m_Result; }
        }

        /// <summary>
        /// The bundle's result. Error blockers count unless the user chose to ignore them; the
        /// bundle is always vital.
        /// </summary>
        private sealed class BundleResult : BurnResult
        {
            public override bool HasErrorBlockers
            {
                get { return !IgnoreErrorBlockers && ChromeleonBa.Burn.Blockers.HasErrors; }
            }

            public override bool IgnoreErrorBlockers { get; set; }

            public override bool IsCanceledByUser { get; set; }

            public override bool IsRestartInTheMiddle { get; set; }

            public override bool IsRestartRequested { get; set; }

            public override bool IsSkipped { get; set; }

            public override bool IsVital
            {
                get { return true; }
                set { }
            }
        }
    }
}
