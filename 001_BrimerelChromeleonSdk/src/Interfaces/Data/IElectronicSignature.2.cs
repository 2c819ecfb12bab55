using System;
using System.Collections.Generic;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// Represents an electronic signature contained in a document.
    /// </summary>
    public interface IElectronicSignature
    {
        /// <summary>
        /// Gets the status of the signature.
        /// </summary>
        SignatureStatus Status { get; }

        /// <summary>
        /// Gets the submit log entry.
        /// </summary>
        ITransactionLogEntry SubmitLogEntry { get; }

        /// <summary>
        /// Gets the review log entry.
        /// </summary>
        ITransactionLogEntry ReviewLogEntry { get; }

        /// <summary>
        /// Gets the approve log entry.
        /// </summary>
        ITransactionLogEntry ApproveLogEntry { get; }

        /// <summary>
        /// Verifies this signature.
        /// </summary>
        /// <returns>A list of exceptions that are the reasons why a signature could not be verified or an empty list if the signature 
        ///     was validated successfully.
        /// </returns>
        IEnumerable<Exception> Verify();
    }
}
