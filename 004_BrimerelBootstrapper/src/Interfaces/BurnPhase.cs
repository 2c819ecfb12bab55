namespace Brimerel.Bootstrapper.Interfaces
{
    /// <summary>
    /// The steps of one run, in the order they happen.
    /// </summary>
    public enum BurnPhase
    {
        Detect,

        Plan,

        Apply,

        Configure,

        InstallationQualify,

        Finished
    }
}
