/*
 * Snapshots a licence grant into read-only properties. Its floating and fixed feature counts are
 * wrapped in FeatureSet lookups that answer 0 for unknown ids, and the combined set sums both
 * counts per id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dionex.Chromeleon.Common.Licensing;
using Brimerel.Chromeleon.Sdk.Interfaces.Licensing;

namespace Brimerel.Chromeleon.Sdk.Licensing
{
    /// <summary>
    /// A licence granted by the licence server: floating and fixed features, and both together.
    /// </summary>
    internal class LicenseInfo : ILicenseInfo
    {
        public LicenseInfo(LicenseGrant grant)
        {
            LicenseServer = grant.Server;
            SerialNumber = grant.SerialNumber;
            ExpirationDate = grant.ExpirationDate;
            GrantedFloatingLicense = new FeatureSet(grant.FloatingFeatures);
            GrantedFixedLicense = new FeatureSet(grant.FixedFeatures);
            // Takes the union of ids from both sets and sums each: floating {A:2} and fixed {A:1,
            // B:3} give {A:3, B:3}, because a missing side counts 0 through the indexer.
            GrantedLicense = new FeatureSet(GrantedFloatingLicense.LicenseIds.Union(GrantedFixedLicense.LicenseIds)
                .ToDictionary(id => id, id => GrantedFloatingLicense[id] + GrantedFixedLicense[id]));
        }

        public string LicenseServer { get; private set; }

        public long SerialNumber { get; private set; }

        public string SerialNumbers
        {
            // Only one serial number is held, so the plural form is its decimal text.
            get { return SerialNumber.ToString(); }
        }

        public DateTimeOffset? ExpirationDate { get; private set; }

        public bool CanExpire
        {
            get { return ExpirationDate.HasValue; }
        }

        public bool Expired
        {
            // No expiration date means never expired. Otherwise the date is compared with the
            // current time on each read, so the value can change over the object's life.
            get { return CanExpire && ExpirationDate.Value < DateTimeOffset.Now; }
        }

        public IFeatureSet GrantedLicense { get; private set; }

        public IFeatureSet GrantedFloatingLicense { get; private set; }

        public IFeatureSet GrantedFixedLicense { get; private set; }

        /// <summary>
        /// Feature counts by licence id; an id not granted counts 0.
        /// </summary>
        private class FeatureSet : IFeatureSet
        {
            private readonly IDictionary<string, int> m_Features;

            public FeatureSet(IDictionary<string, int> features)
            {
                // A null dictionary from the grant becomes an empty set with no ids.
                m_Features = features ?? new Dictionary<string, int>();
            }

            public IEnumerable<string> LicenseIds
            {
                get { return m_Features.Keys; }
            }

            public int this[string licenseId]
            {
                get
                {
                    int count;
                    return m_Features.TryGetValue(licenseId, out count) ? count : 0;
                }
            }
        }
    }
}
