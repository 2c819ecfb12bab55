using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Licensing
{
    /// <summary>
    /// Provides information about changes in license mode
    /// </summary>
    public class LicenseChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the LicenseChangedEventArgs class.
        /// </summary>
        /// <param name="licInfo">The new license mode</param>
        internal LicenseChangedEventArgs(ILicenseInfo licInfo)
        {
            // The constructor is internal, so only this assembly raises license changes. licInfo
            // is stored as given without a null check.
            LicenseInfo = licInfo;
        }

        /// <summary>
        /// Gets the current license status
        /// </summary>
        public ILicenseInfo LicenseInfo { get; private set; }
    }
}
