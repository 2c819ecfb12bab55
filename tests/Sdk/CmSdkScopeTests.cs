/*
 * Checks the lifetime of the process-wide SDK scope. Opening it makes the CmSdk factories
 * available, and disposing it makes them throw SdkException again. A second scope is refused while
 * one is open, and opening fails when sdklog.config is missing from the bin folder.
 */
using System.IO;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Xunit;

namespace Brimerel.Tests.Sdk
{
    /// <summary>The scope is one per process, so every test that opens it runs in this collection.</summary>
    [CollectionDefinition(Name, DisableParallelization = true)]
    public class SdkScopeCollection
    {
        public const string Name = "CmSdkScope";
    }

    [Collection(SdkScopeCollection.Name)]
    public class CmSdkScopeTests
    {
        [Fact]
        public void OpensFromTheRegistryAndClosesAgain()
        {
            using (new CmSdkScope())
            {
                Assert.True(File.Exists(Path.Combine(CmSdkScope.GetChromeleonBinPath(), "sdklog.config")));
                Assert.NotNull(CmSdk.GetTypeFactory());
            }

            Assert.Throws<SdkException>(() => CmSdk.GetTypeFactory());
        }

        [Fact]
        public void RefusesASecondScopeWhileOneIsOpen()
        {
            using (new CmSdkScope())
            {
                Assert.Throws<SdkException>(() => new CmSdkScope());
                Assert.NotNull(CmSdk.GetUnitConverter());
            }
        }

        [Fact]
        public void RefusesToOpenWithoutSdkLogConfig()
        {
            // A scope is opened and closed once before the file is moved, so the test starts from
            // a scope that opens normally.
            using (new CmSdkScope())
            {
            }
            var config = Path.Combine(CmSdkScope.GetChromeleonBinPath(), "sdklog.config");
            File.Move(config, config + ".away");
            try
            {
                Assert.Throws<SdkException>(() => new CmSdkScope());
            }
            finally
            {
                // Moving the file back in finally restores it for later tests even if the
                // assertion fails. The last scope then shows that opening works again.
                File.Move(config + ".away", config);
            }

            using (new CmSdkScope())
            {
            }
        }
    }
}
