using System;
using System.Collections.Generic;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Common
{
    /// <summary>
    /// Defines methods to manipulate generic collection of <see cref="IReadyCheckResultItem"/> items
    /// </summary>
    public interface IReadyCheckResultItem
    {
        /// <summary>
        /// The message of the item.
        /// </summary>
        string Message { get; }

        /// <summary>
        /// The severity level of the result item.
        /// </summary>
        AuditLevel Level { get; }

        /// <summary>
        /// The URL of the source that contributes the result item (for instance, the URL of the device is busy).
        /// This information may be helpful to classify the source of a warning when the result item is displayed
        /// a generic list box.
        /// </summary>
        Uri SourceUrl { get; }

        /// <summary>
        /// The position identifier of the source that contributes the result item.
        /// </summary>
        string SourcePositionId { get; }
        
        /// <summary>
        /// The name of the device instance that contributed the result item.
        /// </summary>
        string DeviceName { get; }
    }

    /// <summary>
    /// Represents checking results and include details on whether the instrument is ready to process methods or commands. 
    /// </summary>
    public interface IReadyCheckResults
    {
        /// <summary>
        /// A generic collection of items representing the ready check results.
        /// </summary>
        IEnumerable<IReadyCheckResultItem> Items { get; }

        /// <summary>
        /// Indicates whether the sequence queue was started.
        /// </summary>
        bool StartedSequenceQueue { get; }
    }
}
