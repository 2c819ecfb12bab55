namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// Indicates the reason why a data item is disposed.
    /// </summary>
    public enum DisposeReason
    {
        /// <summary>
        /// The data item is reloaded from its data vault.
        /// </summary>
        Reload,

        /// <summary>
        /// The transaction context is rolled back.
        /// </summary>
        Rollback,

        /// <summary>
        /// The transaction context is reverted. The transaction context may stay alive.
        /// </summary>
        Revert,

        /// <summary>
        /// The application connected to the data vault is shut down.
        /// </summary>
        Shutdown,
    }
}
