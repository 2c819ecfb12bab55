namespace Brimerel.Bootstrapper.Utilities
{
    using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;
    using Brimerel.Bootstrapper.Interfaces;
    using Brimerel.Bootstrapper.Models;

    /// <summary>
    /// Writes the status of each applied item to the log, under one header per execution.
    /// </summary>
    internal static class PackageStatusLogger
    {
        internal static void Initialize()
        {
            ChromeleonBa.Logger.Log(LogLevel.Standard, BurnStatusLogItem.CreateHeaderItem("Package status").ToString());
        }

        internal static void Update(IApplicableItem item)
        {
            ChromeleonBa.Logger.Log(LogLevel.Standard, new BurnStatusLogItem(item.DisplayName, BurnResult.GetResultDescription(item.Result.FinalReturnCode)).ToString());
        }
    }
}
