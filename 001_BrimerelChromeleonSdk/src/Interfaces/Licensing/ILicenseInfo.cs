/*
 * Describes a granted license: its server, serial numbers, optional expiration date with expiry
 * flags, and the granted features as overall, floating and fixed sets.
 */
using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Licensing
{
    public interface ILicenseInfo
    {
        string LicenseServer { get; }

        long SerialNumber { get; }

        string SerialNumbers { get; }

        DateTimeOffset? ExpirationDate { get; }

        bool CanExpire { get; }

        bool Expired { get; }

        IFeatureSet GrantedLicense { get; }

        IFeatureSet GrantedFloatingLicense { get; }

        IFeatureSet GrantedFixedLicense { get; }
    }
}
