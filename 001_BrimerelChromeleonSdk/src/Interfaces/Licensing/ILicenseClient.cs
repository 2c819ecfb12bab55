/*
 * Consumes a license for a list of license IDs, tries to release it, and raises LicenseChanged.
 */
using System;
using System.Collections.Generic;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Licensing
{
    public interface ILicenseClient
    {
        ILicenseInfo ConsumeLicense(IList<string> licenseIdList);

        bool TryReleaseLicense();

        event EventHandler<LicenseChangedEventArgs> LicenseChanged;
    }
}
