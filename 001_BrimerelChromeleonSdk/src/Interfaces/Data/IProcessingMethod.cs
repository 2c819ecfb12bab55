namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// A processing method with its components.
    /// </summary>
    public interface IProcessingMethod : IDataItem
    {
        IComponentList Components { get; }
    }
}
