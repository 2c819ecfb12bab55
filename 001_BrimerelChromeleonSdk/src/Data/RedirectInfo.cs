using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.UserManagement;
using Brimerel.Chromeleon.Sdk.UserManagement;
using System;
using System.Runtime.CompilerServices;
using chromPort = Dionex.Chromeleon.Data;

namespace Brimerel.Chromeleon.Sdk.Data
{
  /// <summary>
  /// The internally declared <see cref="IRedirectInfo"/> adapter class.
  /// </summary>
  /// <seealso cref="Brimerel.Chromeleon.Sdk.Interfaces.Data.IRedirectInfo"/>
  /// <seealso cref="Dionex.Chromeleon.Data.IDataItem"/>
  /// <seealso cref="Brimerel.Chromeleon.Sdk.Common.AdapterItem{T}"/>
  internal class RedirectInfo : AdapterItem<chromPort.IRedirectInfo>, IRedirectInfo
  {
    /// <summary>
    /// Created on the first read of User that finds a non-null adaptee user, then reused; while the
    /// adaptee user is null, every read returns null and nothing is cached.
    /// </summary>
    private IIdentity m_IdentitiyAdapter;

    /// <summary>
    /// Initializes a new instance of the <see cref="RedirectInfo"/> class.
    /// </summary>
    /// <param name="adaptee">The adaptee.</param>
    public RedirectInfo(chromPort.IRedirectInfo adaptee)
      : base(adaptee)
    {
    }

    #region Implementation of Interfaces.Data.IRedirectInfo

    /// <summary>
    /// Gets the URL to the directory where the redirect information is stored.
    /// </summary>
    public Uri RedirectUrl
    {
      // Synchronized on a property getter locks this instance, so RedirectUrl and OriginalUrl
      // reads are serialized against each other and any other synchronized member.
      [MethodImpl(MethodImplOptions.Synchronized)]
      get
      {
        return Adaptee.RedirectUrl;
      }
    }

    /// <summary>
    /// Gets the URL to the directory which originally contained the data.
    /// </summary>
    public Uri OriginalUrl
    {
      [MethodImpl(MethodImplOptions.Synchronized)]
      get
      {
        return Adaptee.OriginalUrl;
      }
    }
    /// <summary>
    /// Gets the user who last changed the redirect.
    /// </summary>
    /// <value>
    /// The user who made the change or <c>null</c>.
    /// </value>
    public IIdentity User
    {
      get
      {
        // The getter is not synchronized, so two threads reading at once can each build an
        // Identitiy; either result may end up stored.
        if (m_IdentitiyAdapter == null && Adaptee.User != null)
        {
          m_IdentitiyAdapter = new Identitiy(Adaptee.User);
        }
        return m_IdentitiyAdapter;
      }
    }

    /// <summary>
    /// Gets the schema version of the data vault from which the redirect was exported.
    /// </summary>
    public Version OriginalDataVaultSchemaVersion
    {
      get
      {
        return Adaptee.OriginalDataVaultSchemaVersion;
      }
    }

    #endregion
  }
}
