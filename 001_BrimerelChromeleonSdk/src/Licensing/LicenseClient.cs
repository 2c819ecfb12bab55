/*
 * Requests a licence from the machine's licence server and keeps the grant and its info under one
 * lock. It raises LicenseChanged after each successful consume or release. ConsumeLicense logs a
 * server refusal and rethrows it as LicenseViolationException. TryReleaseLicense returns false and
 * leaves the state unchanged when nothing is held or the server declines the release.
 */
using System;
using System.Collections.Generic;
using Dionex.Chromeleon.Common.Licensing;
using log4net;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Licensing;
using Brimerel.Chromeleon.Sdk.Properties;

namespace Brimerel.Chromeleon.Sdk.Licensing
{
    /// <summary>
    /// Asks the licence server of this machine for licences and holds the one granted; a refusal
    /// reaches the caller as LicenseViolationException.
    /// </summary>
    internal class LicenseClient : ILicenseClient
    {
        private static readonly ILog s_Logger = LogManager.GetLogger(typeof(LicenseClient));

        /// <summary>
        /// Created with the local machine name, once per client.
        /// </summary>
        private readonly LicenseServer m_Server = new LicenseServer(Environment.MachineName);
        private readonly object m_Sync = new object();
        /// <summary>
        /// Raw grant kept for Release; set and cleared together with CurrentLicenseInfo under
        /// m_Sync.
        /// </summary>
        private LicenseGrant m_Grant;

        public event EventHandler<LicenseChangedEventArgs> LicenseChanged;

        /// <summary>
        /// The licence granted last, null while none is held.
        /// </summary>
        internal ILicenseInfo CurrentLicenseInfo { get; private set; }

        public ILicenseInfo ConsumeLicense(IList<string> licenseIdList)
        {
            LicenseInfo info;
            try
            {
                var grant = m_Server.Consume(licenseIdList);
                info = new LicenseInfo(grant);
                lock (m_Sync)
                {
                    m_Grant = grant;
                    CurrentLicenseInfo = info;
                }
            }
            catch (LicenseRefusedException ex)
            {
                s_Logger.Error(ex.Message, ex);
                throw new LicenseViolationException(string.Format(Resources.LicenseRefused, ex.Message), ex);
            }
            // Raised after the lock is released, so handlers do not run while it is held. Only a
            // refusal is caught, so other exceptions from Consume propagate without the event.
            OnLicenseChanged(info);
            return info;
        }

        public bool TryReleaseLicense()
        {
            lock (m_Sync)
            {
                if (m_Grant == null || !m_Server.Release(m_Grant))
                {
                    return false;
                }
                m_Grant = null;
                CurrentLicenseInfo = null;
            }
            OnLicenseChanged(null);
            return true;
        }

        private void OnLicenseChanged(ILicenseInfo info)
        {
            var handler = LicenseChanged;
            if (handler != null)
            {
                handler(this, new LicenseChangedEventArgs(info));
            }
        }
    }
}
