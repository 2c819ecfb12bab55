namespace Brimerel.Chromeleon.Sdk.Interfaces.RawData
{
    /// <summary>
    /// Enumerates all known data source types. Do not confuse this enumetation with
    /// Instrument acquisition types which are more specific. For example, MS would be a valid
    /// ChromeleonDataSourceTypes wehereas Double Quad MS or SIM MS would be acquistion types.
    /// </summary>
    public enum DetectorType
    {
        /// <summary>Default value for this enumeration.</summary>
        UnknownEnumValue = 0,
        /// <summary>
        /// UV is 1 because 0 is UnknownEnumValue, the value of an unset field; keep the numbers
        /// explicit when adding detector types.
        /// </summary>
        UV = 1,
        
        /// <summary>Fluorescence detectors.</summary>
        Fluorescence = 2,
        
        /// <summary>Mass Spectrometry detectors.</summary>
        MS = 3,
        
        /// <summary>Electrochemical detectors.</summary>
        Amperometry = 4
    }
}
