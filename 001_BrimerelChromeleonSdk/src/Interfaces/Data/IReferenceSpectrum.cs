namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// A reference spectrum.
    /// </summary>
    public interface IReferenceSpectrum : IDataItem, ISelfContainedSpectrum
    {
    }
}
