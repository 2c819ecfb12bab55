namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// The expected retention time of a component and its windows.
    /// </summary>
    public interface IRetentionTimeSettings
    {
        double? RetentionTime { get; set; }
        double? WindowWidth { get; set; }
    }
}
