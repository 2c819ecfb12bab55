/*
 * Lists license IDs and returns an integer for each given ID.
 */
using System.Collections.Generic;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Licensing
{
    public interface IFeatureSet
    {
        IEnumerable<string> LicenseIds { get; }

        int this[string licenseId] { get; }
    }
}
