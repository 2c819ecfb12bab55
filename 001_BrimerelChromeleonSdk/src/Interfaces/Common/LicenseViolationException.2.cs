namespace Brimerel.Chromeleon.Sdk.Interfaces.Common
{
    using System;

    /// <summary>
    /// Exception class used in cases where an operation violations the current license of the application
    /// </summary>
    public class LicenseViolationException : SdkException
    {
        
        /// <summary>
        /// Initializes a new object of type LicenseViolationException.
        /// </summary>
        public LicenseViolationException()
        {
        }


        /// <summary>
        /// Initializes a new object of type LicenseViolationException using the specified message.
        /// </summary>
        /// <param name="message">The message describing what went wrong.</param>
        public LicenseViolationException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new object of type LicenseViolationException using the specified message and inner exception.
        /// </summary>
        /// <param name="message">The message describing what went wrong.</param>
        /// <param name="inner">The inner exception.</param>
        public LicenseViolationException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
