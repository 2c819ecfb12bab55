namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    using System.Collections.Generic;
    using Brimerel.Chromeleon.Sdk.Interfaces.RawData;

    /// <summary>
    /// A spectrum that carries its own metadata.
    /// </summary>
    public interface ISelfContainedSpectrum : ISpectrum
    {
        string DetectorDevice { get; }
        double StepMax { get; }
        double StepMin { get; }
        string TimeUnit { get; }
    }
}
