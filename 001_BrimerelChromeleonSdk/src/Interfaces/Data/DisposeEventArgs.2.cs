using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// Represents the event arguments for data item dispose notifications.
    /// </summary>
    public class DisposeEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the DisposeEventArgs class.
        /// </summary>
        /// <param name="reason">The reason for why the data item is disposed.</param>
        public DisposeEventArgs(DisposeReason reason)
        {
            // Records why the item is being disposed, so that handlers can tell Reload, Rollback,
            // Revert and Shutdown apart.
            Reason = reason;
        }

        /// <summary>
        /// Gets a value indicating the reason for why the data item is disposed.
        /// </summary>
        public DisposeReason Reason { get; private set; }
    }
}
