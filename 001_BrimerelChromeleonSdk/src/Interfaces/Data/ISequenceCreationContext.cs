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
        IList<string> RackPositions { get; }
        string SequenceName { get; }
        string SequenceDescription { get; }
        Uri SequenceLocation { get; }
    }
}
