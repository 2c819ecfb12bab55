using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Common
{
    /// <summary>
    /// Exception class that represents a problem while using license-protected parts of Chromeleon
    /// </summary>
    public class LicenseViolationException : SdkException
    {
        /// <summary>
        /// Derives directly from SdkException, so a catch for SdkException also handles licence
        /// violations.
        /// </summary>
        public LicenseViolationException()
        {
        }

        public LicenseViolationException(string message)
            : base(message)
        {
        }

        public LicenseViolationException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
