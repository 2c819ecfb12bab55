using System;
using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// Interface representing a single audit trail.
    /// </summary>
    public interface IAuditTrail : IDataItem
    {
        /// <summary>
        /// Gets the start time of the audit trail.
        /// </summary>
        DateTimeOffset StartDateTime { get; }

        /// <summary>
        /// Gets the instrument from which this audit trail was created.
        /// </summary>
        string Instrument { get; }

        /// <summary>
        /// Gets the highest severity of all messages in this audit trail.
        /// </summary>
        AuditLevel HighestSeverity { get; }

        /// <summary>
        /// Gets the list of all messages stored in this audit trail.
        /// </summary>
        IReadOnlyList<IAuditTrailMessage> Messages { get; }
    }
}
