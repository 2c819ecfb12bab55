using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// Represents an entry in the item audit trail log
    /// </summary>
    public interface IItemAuditTrailEntry
    {
        /// <summary>
        /// Gets the sequence number of the entry. Combined with the item URL it gives a globally unique id. The number is unique per item in the scope of a data vault and may appear in more than one transaction.
        /// </summary>
        /// <value>The number.</value>
        int Number { get; }

        /// <summary>
        /// Gets the transaction log entry to which this item audit trail entry belongs.
        /// </summary>
        ITransactionLogEntry TransactionLogEntry { get; }

        /// <summary>
        /// Gets the item operation.
        /// </summary>
        ItemOperation Operation { get; }

        /// <summary>
        /// Gets the description of the item. This is typically empty in CC 7.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// Gets the type of the item for which this audit trail entry was logged.
        /// </summary>
        Type ItemType { get; }

        /// <summary>
        /// Gets the relative path of the item; only valid in the time span for which the affected item is in the log entry, but updated when the parent is renamed
        /// /// completes in CC 7
        /// </summary>
        /// <value>The relative path.</value>
        string RelativePath { get; }
    }
}
