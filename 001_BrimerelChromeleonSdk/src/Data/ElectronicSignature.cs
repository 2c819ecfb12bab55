using System.Collections.Generic;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Utilities;

namespace Brimerel.Chromeleon.Sdk.Data
{
	/// <summary>
	/// Implement SDK interface IElectronicSignature
	/// </summary>
	internal class ElectronicSignature : AdapterItem<Dionex.Chromeleon.Data.IElectronicSignature>, IElectronicSignature
	{
		public ElectronicSignature(Dionex.Chromeleon.Data.IElectronicSignature adaptee):base(adaptee)
		{
		}

		/// <summary>
		/// Gets the status for the object
		/// </summary>
		public SignatureStatus Status => Adaptee.Status.GetSdkWrapper();

	    /// <summary>
		/// Gets the log entry of the submit operation. If not submitted it returns null
		/// </summary>
		public ITransactionLogEntry SubmitLogEntry
		{
			get
			{
				// The underlying entry is checked on every read, so once it becomes non-null the
				// wrapper is built then and kept.
				if (null == Adaptee.SubmitLogEntry)
					return null;
				if (null == m_SubmitLogEntryAdapter)
					m_SubmitLogEntryAdapter = new TransactionLogEntry(Adaptee.SubmitLogEntry);
				return m_SubmitLogEntryAdapter;
			}
		}

		/// <summary>
		/// Gets the log entry of the review operation. If not reviewed it returns null
		/// </summary>
		public ITransactionLogEntry ReviewLogEntry
		{
			get
			{
				if (null == Adaptee.ReviewLogEntry)
					return null;
				if (null == m_ReviewLogEntryAdapter)
					m_ReviewLogEntryAdapter = new TransactionLogEntry(Adaptee.ReviewLogEntry);
				return m_ReviewLogEntryAdapter;
			}
		}

		/// <summary>
		/// Gets the log entry of the approve operation. If not approved it returns null
		/// </summary>
		public ITransactionLogEntry ApproveLogEntry
		{
			get
			{
				if (null == Adaptee.ApproveLogEntry)
					return null;
				if (null == m_ApproveLogEntryAdapter)
					m_ApproveLogEntryAdapter = new TransactionLogEntry(Adaptee.ApproveLogEntry);
				return m_ApproveLogEntryAdapter;
			}
		}

		/// <summary>
		/// Re-verifies the integrity of this signature, 
		/// in particular whether the signed object has been change without updating the signature.
		/// </summary>
		public IEnumerable<System.Exception> Verify()
		{
			// Each integrity problem found comes back as an exception in the sequence, not thrown.
			return Adaptee.Verify();
		}

		private TransactionLogEntry m_SubmitLogEntryAdapter;
		private TransactionLogEntry m_ReviewLogEntryAdapter;
		private TransactionLogEntry m_ApproveLogEntryAdapter;
	}
}
