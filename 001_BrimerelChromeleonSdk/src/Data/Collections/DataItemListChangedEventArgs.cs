/*
 * List change event arguments that also carry the data item affected by the change, alongside the
 * standard change type and index.
 */
using System.ComponentModel;

using Brimerel.Chromeleon.Sdk.Interfaces.Data;

namespace Brimerel.Chromeleon.Sdk.Data.Collections
{
    /// <summary>
    /// Indicates a data item list change.
    /// </summary>
    internal class DataItemListChangedEventArgs : ListChangedEventArgs
    {
        public DataItemListChangedEventArgs(ListChangedType listChangedType, int index, IDataItem affectedItem)
            : base(listChangedType, index)
        {
            AffectedItem = affectedItem;
        }

        public IDataItem AffectedItem { get; private set; }
    }
}
