namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// A layout of the data presentation.
    /// </summary>
    public interface IDataPresentationLayout : IDataItem
    {
    }
}
