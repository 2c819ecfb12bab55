using System;
using System.Collections.Generic;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Collections
{
    /// <summary>
    /// Defines generic collection that provides notifications when elements add or removed.
    /// </summary>
    public interface INotifyCollection<T> : IEnumerable<T>
    {
        /// <summary>
        /// A plain EventHandler, so subscribers learn only that items changed, not which ones.
        /// </summary>
        event EventHandler CollectionModified;
    }
}
