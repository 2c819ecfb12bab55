namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// Information about Electronic Signature of the associated ElectronicReport DataItem.
  /// </summary>
  public interface IElectronicSignature
  {
    /// <summary>
    /// Gets the current status of the ER Document.
    /// </summary>
    SignatureStatus Status { get; }

    /// <summary>
    /// Gets the Submit transaction log entry.
    /// </summary>
    ITransactionLogEntry SubmitLogEntry { get; }

    /// <summary>
    /// Gets the Review transaction log entry.
    /// </summary>
    ITransactionLogEntry ReviewLogEntry { get; }

    /// <summary>
    /// Gets the Approve transaction log entry.
    /// </summary>
    ITransactionLogEntry ApproveLogEntry { get; }

    /// <summary>
    /// Verifies the <see cref="ElectronicReport"/> by Checking if the appropriate Transaction Log Entries exists for individual signature actions in the ER document lifetime cycle.
    /// </summary>
    /// <returns>Validation error details.</returns>
    IEnumerable<Exception> Verify(); 
  }
}
