namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// Specifies the format of the container file.
    /// </summary>
    public enum CmbxContainerFormat
    {
        /// <summary>
        /// The container format defined for CMBX archives
        /// </summary>
        V1 = 0,

        /// <summary>
        /// The container format defined for CMBZ archives
        /// </summary>
        V2
    }
}
