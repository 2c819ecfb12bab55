namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    using System.Collections.Generic;

    /// <summary>
    /// A library of spectra.
    /// </summary>
    public interface ISpectraLibrary : IParentItem
    {
        string Title { get; set; }
        IList<ILibrarySpectrum> Spectra { get; }
    }
}
