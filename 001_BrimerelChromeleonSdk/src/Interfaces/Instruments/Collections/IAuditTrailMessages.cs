using System;
using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Collections
{
    /// <summary>
    /// Defines methods to manipulate generic collection of audit trail messages.
    /// </summary>
    public interface IAuditTrailMessages : IReadOnlyList<IAuditTrailMessage>
    {
        /// <summary>
        /// Occurs when the collection was modified.
        /// </summary>
        event EventHandler Modified;
    }
}
