namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// A spectrum of a spectra library.
    /// </summary>
    public interface ILibrarySpectrum : IDataItem, ISelfContainedSpectrum
    {
        string Title { get; set; }
    }
}
