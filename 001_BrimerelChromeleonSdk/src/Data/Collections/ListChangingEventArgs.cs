using System;

using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;

namespace Brimerel.Chromeleon.Sdk.Data.Collections
{
    /// <summary>
    /// Represents event arguments when a item within a list is changing. This class has been
    /// created because .Net Framework 4.0 doesn't offer a comparable EventArgs class.
    /// </summary>
    internal class ListChangingEventArgs : EventArgs
    {
        /// <summary>
        /// Raised before the item at Index changes, so handlers can still see its old state.
        /// </summary>
        private readonly ListChangingType m_ListChangingType;
        // The index of the item changed.
        private readonly int m_Index;

        public ListChangingEventArgs(ListChangingType listChangingType, int index)
        {
            m_ListChangingType = listChangingType;
            m_Index = index;
        }

        public ListChangingType ListChangingType
        {
            get { return m_ListChangingType; }
        }

        public int Index
        {
            get { return m_Index; }
        }
    }

    /// <summary>
    /// Indicates a data item list change.
    /// </summary>
    internal class DataItemListChangingEventArgs : ListChangingEventArgs
    {
        /// <summary>
        /// Adds the affected item to the pending change so handlers need not look it up by index.
        /// </summary>
        public DataItemListChangingEventArgs(ListChangingType listChangingType, int index, IDataItem affectedItem)
            : base(listChangingType, index)
        {
            AffectedItem = affectedItem;
        }

        public IDataItem AffectedItem { get; private set; }
    }
}
