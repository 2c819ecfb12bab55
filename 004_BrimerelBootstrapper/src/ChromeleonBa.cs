using Brimerel.Bootstrapper.Interfaces;
using Brimerel.Bootstrapper.Models;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

/// <summary>
/// The bootstrapper application's shared parts, filled once by the application's Run().
/// </summary>
internal static class ChromeleonBa
{
    internal static BootstrapperApplication Bootstrapper { get; set; }

    internal static BurnModel Burn { get; set; }

    internal static ConfigurationModel ConfigurationModel { get; set; }

    internal static InstallationQualificationModel InstallationQualificationModel { get; set; }

    internal static IBurnLogger Logger { get; set; }
}
