namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    using System;
    using Brimerel.Chromeleon.Sdk.Interfaces.UserManagement;

    /// <summary>
    /// Who did a change, when, and why.
    /// </summary>
    public interface ITransactionLogEntry
    {
        IIdentity User { get; }
        DateTime Time { get; }
        string Comment { get; }
    }
}
