/*
 * Checks the blocker collection's rules on the application model: which severities count as
 * errors, how an uninstall plan makes ordinary errors ignorable while fatal ones still count, what
 * RemoveIgnorableBlockers keeps, and when a warning counts as user-resolvable. xUnit builds the
 * class once per test, so each constructor call gives that test a new model with an empty blocker
 * list and an install plan.
 */
using Brimerel.Bootstrapper.Interfaces;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
using Xunit;

namespace Brimerel.Tests.Bootstrapper
{
    /// <summary>
    /// Tests in one xUnit collection do not run in parallel. TestEngine.Start replaces static parts
    /// of ChromeleonBa, so tests sharing that state must not overlap.
    /// </summary>
    [Collection("Burn")]
    public class BlockerCollectionTests
    {
        private readonly IBlockerCollection m_Blockers;

        public BlockerCollectionTests()
        {
            TestEngine.Start();
            m_Blockers = ChromeleonBa.Burn.Blockers;
        }

        private void Add(BlockerSeverity severity, bool isUserResolvable = false)
        {
            // Each blocker's message is its severity's name.
            m_Blockers.Add(m_Blockers.Create(severity, severity.ToString(), isUserResolvable));
        }

        [Fact]
        public void ErrorsAreIgnoredWhenBlockersAreIgnorableButFatalErrorsAreNot()
        {
            Add(BlockerSeverity.Error);
            Assert.True(m_Blockers.HasErrors);

            // An uninstall makes blockers ignorable.
            ChromeleonBa.Burn.State.PlanAction = LaunchAction.Uninstall;
            Assert.False(m_Blockers.HasErrors);

            Add(BlockerSeverity.Fatal);
            Assert.True(m_Blockers.HasErrors);
        }

        [Fact]
        public void CriticalBlockerIsAddedAndCountsAsError()
        {
            Add(BlockerSeverity.Critical);

            Assert.True(m_Blockers.HasErrors);
            Assert.Equal(BlockerSeverity.Critical, Assert.Single(m_Blockers).Severity);
        }

        [Fact]
        public void RemovingIgnorableBlockersKeepsFatalOnes()
        {
            Add(BlockerSeverity.Fatal);
            Add(BlockerSeverity.Error);
            Add(BlockerSeverity.Warning);
            Add(BlockerSeverity.Information);

            m_Blockers.RemoveIgnorableBlockers();

            // Error, Warning and Information are all removed here, and only the Fatal blocker
            // stays.
            Assert.Equal(BlockerSeverity.Fatal, Assert.Single(m_Blockers).Severity);
        }

        [Fact]
        public void OnlyWarningsAreUserResolvableAndOnlyWithoutErrors()
        {
            Add(BlockerSeverity.Information, isUserResolvable: true);
            Assert.False(m_Blockers.HasUserResolvableBlockers);

            Add(BlockerSeverity.Warning, isUserResolvable: true);
            Assert.True(m_Blockers.HasUserResolvableBlockers);

            Add(BlockerSeverity.Error);
            // A single error means the collection no longer reports a user-resolvable blocker,
            // even with the resolvable warning still present.
            Assert.False(m_Blockers.HasUserResolvableBlockers);
        }
    }
}
