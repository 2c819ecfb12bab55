// Stand-in for the host's licence server client (Dionex.Chromeleon.Common.Licensing). No licence can be
// had on this machine: every request is refused, so licensed features stay closed.
namespace Dionex.Chromeleon.Common.Licensing
{
    using System;
    using System.Collections.Generic;

    public class LicenseRefusedException : Exception
    {
        public LicenseRefusedException(string message) : base(message) { }
    }

    /// <summary>What a server grants: the feature counts per licence id, and the licence's serial and expiry.</summary>
    public class LicenseGrant
    {
        public string Server { get; set; }

        public long SerialNumber { get; set; }

        public DateTimeOffset? ExpirationDate { get; set; }

        public IDictionary<string, int> FloatingFeatures { get; set; }

        public IDictionary<string, int> FixedFeatures { get; set; }
    }

    public class LicenseServer
    {
        public LicenseServer(string serverName)
        {
            ServerName = serverName;
        }

        public string ServerName { get; private set; }

        /// <summary>Always refuses: this machine has no licence.</summary>
        public LicenseGrant Consume(IList<string> licenseIds)
        {
            throw new LicenseRefusedException(string.Format(
                "The licence server {0} has no licence for {1}.", ServerName, string.Join(", ", licenseIds)));
        }

        /// <summary>Nothing was granted, so there is nothing to give back.</summary>
        public bool Release(LicenseGrant grant)
        {
            return false;
        }
    }
}
