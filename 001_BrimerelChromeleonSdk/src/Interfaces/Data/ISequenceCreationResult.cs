namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    using System.Collections.Generic;

    /// <summary>
    /// The outcome of creating a sequence from a workflow.
    /// </summary>
    public interface ISequenceCreationResult
    {
        bool Successful { get; }
        IEnumerable<ILogItem> CreationInfo { get; }
    }
}
