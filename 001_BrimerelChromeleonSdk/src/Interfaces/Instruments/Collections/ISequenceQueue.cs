using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Queue;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Collections
{
    /// <summary>
    /// Represents a strongly typed list of sequence queue items that can be accessed by index and provides
    /// notifications when items get added or removed.
    /// </summary>
    public interface ISequenceQueue : INotifyCollection<ISequenceQueueItem>
    {
        /// <summary>
        /// Gets the sequence queue item at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the sequence queue item to get.</param>
        /// <returns>The sequence queue item at the specified index.</returns>
        ISequenceQueueItem this[int index] { get; }

        /// <summary>
        /// Gets the number of elements actually contained in the <see cref="ISequenceQueue"/>.
        /// </summary>
        int Count { get; }
    }
}
