namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments
{
    /// <summary>
    /// Represents a change event for sampler positions.
    /// </summary>
    public enum SamplerPositionsChangeType
    {
        /// <summary>
        /// Sampler positions have been removed.
        /// </summary>
        Removed,

        /// <summary>
        /// Sampler positions have been added.
        /// </summary>
        Added,

        /// <summary>
        /// Sampler positions have been changed.
        /// </summary>
        Changed
    }
}
