namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    using System;
    using System.Collections.Generic;
    using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;

    /// <summary>
    /// What a workflow needs to create a sequence.
    /// </summary>
    public interface ISequenceCreationContext
    {
        IInstrument Instrument { get; }
        string InjectDeviceName { get; }
        /// <summary>The positions the injections take; null: all positions of the inject device (set by the workflow).</summary>
        IList<IRackPosition> RackPositions { get; set; }
        string StartPosition { get; }
        int NumberOfSamples { get; }
        IInstrumentMethod InstrumentMethod { get; }
        IProcessingMethod ProcessingMethod { get; }
        IReportTemplate ReportTemplate { get; }
        IDataPresentationLayout DataPresentationLayout { get; }
        string SequenceName { get; }
        string SequenceDescription { get; }
        Uri SequenceLocation { get; }
    }
}
