namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// A data item that holds child items.
    /// </summary>
    public interface IParentItem : IDataItem
    {
        IChildCollection Children { get; }
    }
}
