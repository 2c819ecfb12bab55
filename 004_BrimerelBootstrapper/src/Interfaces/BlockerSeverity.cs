namespace Brimerel.Bootstrapper.Interfaces
{
    /// <summary>
    /// Blockers are listed in this order, the most severe first.
    /// </summary>
    public enum BlockerSeverity
    {
        Fatal,

        Critical,

        Error,

        Warning,

        Information
    }
}
