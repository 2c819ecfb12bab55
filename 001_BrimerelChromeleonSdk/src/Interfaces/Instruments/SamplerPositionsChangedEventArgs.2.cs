using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments
{
    /// <summary>
    /// Provides information about pending changes for injection devices with positions table.
    /// </summary>
    public class SamplerPositionsChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the SamplerPositionsChangedEventArgs class.
        /// </summary>
        /// <param name="injectDevice">The device that requested the notification, i.e. an autosampler.</param>
        /// <param name="changeType">The change that has occurred.</param>
        public SamplerPositionsChangedEventArgs(string injectDevice, SamplerPositionsChangeType changeType)
        {
            // A null device is rejected here, so handlers can rely on InjectDevice being non-null.
            // An empty string is still accepted.
            if (injectDevice == null)
                throw new ArgumentNullException(nameof(injectDevice));

            // Both values are fixed at construction because the setters are private.
            InjectDevice = injectDevice;
            ChangeType = changeType;
        }

        /// <summary>
        /// Gets the device that is associated with the pending changes, i.e. an autosampler.
        /// </summary>
        public string InjectDevice { get; private set; }

        /// <summary>
        /// Gets the change notification.
        /// </summary>
        public SamplerPositionsChangeType ChangeType { get; private set; }
    }
}
