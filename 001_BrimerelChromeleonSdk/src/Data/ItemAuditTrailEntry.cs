using System;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Utilities;
using IDataItemAuditTrailEntry = Dionex.Chromeleon.Data.IItemAuditTrailEntry;

namespace Brimerel.Chromeleon.Sdk.Data
{
    /// <summary>
    /// Represents an entry in a data item's audit trail.
    /// </summary>
    internal class ItemAuditTrailEntry : AdapterItem<IDataItemAuditTrailEntry>, IItemAuditTrailEntry
    {
        /// <summary>
        /// Thin wrapper that forwards each property to the data layer's audit trail entry.
        /// </summary>
        public ItemAuditTrailEntry(IDataItemAuditTrailEntry adaptee)
            : base(adaptee)
        {
        }

        /// <summary>
        /// Gets the index position of this entry within the audit trail entry collection.
        /// </summary>
        public int Number
        {
            // Taken as it stands from the underlying entry; this wrapper does no counting of its
            // own.
            get { return Adaptee.Number; }
        }

        private TransactionLogEntry m_TransactionLogEntryAdapter;

        /// <summary>
        /// Gets the transaction log entry for this data item audit trail entry.
        /// </summary>
        public ITransactionLogEntry TransactionLogEntry
        {
            get {
                // The transaction log wrapper is created on first access and cached, so repeated
                // reads return the same object.
                if (m_TransactionLogEntryAdapter == null)
                {
                    m_TransactionLogEntryAdapter = new TransactionLogEntry(Adaptee.TransactionLogEntry);
                }
                return m_TransactionLogEntryAdapter;
            }
        }

        /// <summary>
        /// Gets the operation (e.g. create, delete, rename, move)
        /// that this entry describes.
        /// </summary>
        public ItemOperation Operation
        {
            // Translates the data layer's operation value into the SDK's ItemOperation enum.
            get { return Adaptee.Operation.GetSdkWrapper(); }
        }

        /// <summary>
        /// Gets a textual description of the operation.
        /// </summary>
        public string Description
        {
            get { return Adaptee.Description; }
        }

        /// <summary>
        /// Gets the type of the data item to which this entry applies, or null.
        /// </summary>
        public Type ItemType
        {
            // Returned as the underlying entry gives it, so this can be null.
            get { return Adaptee.ItemType; }
        }

        /// <summary>
        /// Gets the relative data item path to which this entry applies.
        /// </summary>
        public string RelativePath
        {
            get { return Adaptee.RelativePath; }
        }
    }
}
