using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Licensing
{
    /// <summary>
    /// Provides license information
    /// </summary>
    public class LicenseChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Only SDK code can create these args; LicenseInfo is stored as given, without a null
        /// check.
        /// </summary>
        internal LicenseChangedEventArgs(ILicenseInfo licInfo)
        {
            LicenseInfo = licInfo;
        }

        /// <summary>
        /// Gets the changed license information
        /// </summary>
        public ILicenseInfo LicenseInfo { get; private set; }
    }
}
