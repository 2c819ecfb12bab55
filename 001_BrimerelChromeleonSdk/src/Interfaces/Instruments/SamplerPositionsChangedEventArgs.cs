using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments
{
    /// <summary>
    /// Provides information about changed SamplerPositions
    /// </summary>
    public class SamplerPositionsChangedEventArgs : EventArgs
    {
		/// <summary>
		/// The constructor
		/// </summary>
		/// <param name="injectDevice">The sampler the info are read from</param>
		/// <param name="changeType">The reason the list was changed</param>
        public SamplerPositionsChangedEventArgs(string injectDevice, SamplerPositionsChangeType changeType)
        {
            // Only null is rejected; an empty device name is accepted.
            if (injectDevice == null)
            {
                throw new ArgumentNullException("injectDevice");
            }
            InjectDevice = injectDevice;
            // Not range-checked, so any value of the enum type is stored, including undefined
            // ones.
            ChangeType = changeType;
        }

        /// <summary>
        /// The sampler the info are read from
        /// </summary>
        public string InjectDevice { get; private set; }
        /// <summary>
        /// The reason the list was changed
        /// </summary>
        public SamplerPositionsChangeType ChangeType { get; private set; }
    }
}
