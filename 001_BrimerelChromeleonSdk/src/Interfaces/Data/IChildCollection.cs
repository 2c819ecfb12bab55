namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    using System.Collections.Generic;

    /// <summary>
    /// The child items of a parent item.
    /// </summary>
    public interface IChildCollection : IList<IDataItem>
    {
        void Add(IDataItem item, AddOperation operation);
        void Add(IDataItem item, string name, AddOperation operation);
    }
}
