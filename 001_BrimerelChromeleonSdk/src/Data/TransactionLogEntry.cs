/*
 * Wraps one client transaction log entry as the SDK's ITransactionLogEntry. Time and comment pass
 * straight through, and the user is wrapped in an identity adapter the first time it is read.
 */
using System;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.UserManagement;
using Brimerel.Chromeleon.Sdk.UserManagement;

namespace Brimerel.Chromeleon.Sdk.Data
{
	/// <summary>
	/// Who changed an item, when, and with which comment
	/// </summary>
	internal class TransactionLogEntry : AdapterItem<Dionex.Chromeleon.Data.ITransactionLogEntry>, ITransactionLogEntry
	{
		private IIdentity m_UserAdapter;

		public TransactionLogEntry(Dionex.Chromeleon.Data.ITransactionLogEntry adaptee)
			: base(adaptee)
		{
		}

		public IIdentity User
		{
			get
			{
				// The adapter is built once and reused on later reads. While the wrapped user is
				// null, null is returned and this check runs again on the next read.
				if (m_UserAdapter == null && Adaptee.User != null)
				{
					m_UserAdapter = new Identitiy(Adaptee.User);
				}
				return m_UserAdapter;
			}
		}

		public DateTime Time
		{
			get { return Adaptee.Time; }
		}

		public string Comment
		{
			get { return Adaptee.Comment; }
		}
	}
}
