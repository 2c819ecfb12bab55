namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    using System;
    using Brimerel.Chromeleon.Sdk.Interfaces.UserManagement;

    /// <summary>
    /// Where a data item was redirected from and to.
    /// </summary>
    public interface IRedirectInfo
    {
        Uri RedirectUrl { get; }
        Uri OriginalUrl { get; }
        IIdentity User { get; }
        Version OriginalDataVaultSchemaVersion { get; }
    }
}
