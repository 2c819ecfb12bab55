namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    using System;
    using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
    using Brimerel.Chromeleon.Sdk.Interfaces.Evaluation;
    using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;

    /// <summary>
    /// Finds data items by their URL and creates new, not yet stored items.
    /// </summary>
    public interface IItemFactory
    {
        /// <summary>
        /// Gets the item stored under the URL; false if there is none or it is of another type.
        /// </summary>
        bool TryGetItem<T>(Uri url, out T item) where T : IDataItem;

        /// <summary>
        /// Creates a folder; it is stored when it is added to a data vault or folder.
        /// </summary>
        IFolder CreateFolder(string name);

        /// <summary>
        /// Creates a sequence; it is stored when it is added to a data vault or folder.
        /// </summary>
        ISequence CreateSequence(string name);

        /// <summary>
        /// Creates an injection; it is stored when it is added to a sequence.
        /// </summary>
        IInjection CreateInjection(string name);

        /// <summary>
        /// Creates an injection with the defaults of the sequence it is meant for.
        /// </summary>
        IInjection CreateInjection(string name, ISequence sequence);

        /// <summary>
        /// Creates an instrument method for the instrument, with an empty script of the type.
        /// </summary>
        IInstrumentMethod CreateInstrumentMethod(string name, IInstrument instrument, ScriptType scriptType);

        /// <summary>
        /// Creates an evaluation context without channel or peak.
        /// </summary>
        IEvaluationContext CreateEvaluationContext();

        /// <summary>
        /// Creates an evaluation context for the channel.
        /// </summary>
        IEvaluationContext CreateEvaluationContext(string channelName);

        /// <summary>
        /// Creates an evaluation context for the peak of the channel with that name.
        /// </summary>
        IEvaluationContext CreateEvaluationContext(string channelName, string peakName);

        /// <summary>
        /// Creates an evaluation context for the peak of the channel with that index.
        /// </summary>
        IEvaluationContext CreateEvaluationContext(string channelName, int peakIndex);
    }
}
