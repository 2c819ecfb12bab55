/*
 * Declares a workflow as a parent item with associated instruments, description, state, type and
 * tags. Sequences are created from it, and it lists the available positions for an instrument,
 * optionally for one inject device.
 */
namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    using System.Collections.Generic;
    using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;

    /// <summary>
    /// A workflow (procedure) that sequences are created from.
    /// </summary>
    public interface IWorkflow : IParentItem
    {
        IEnumerable<IInstrument> AssociatedInstruments { get; }
        string Description { get; set; }
        bool ShowDescriptionAtLaunch { get; set; }
        ProcedureState State { get; set; }
        string Type { get; set; }
        IList<string> Tags { get; }
        /// <summary>
        /// Returns a result with a success flag and log items. The created sequence comes back
        /// through the out parameter.
        /// </summary>
        ISequenceCreationResult TryCreateSequence(ISequenceCreationContext creationContext, out ISequence sequence);
        IList<string> GetAvailablePositions(IInstrument instrument);
        IList<string> GetAvailablePositions(IInstrument instrument, string injectDeviceName);
    }
}
