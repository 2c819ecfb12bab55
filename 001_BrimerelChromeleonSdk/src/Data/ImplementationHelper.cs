/*
 * Lets the public data extensions reach the host: it sets transaction comments, tests for the
 * recycle bin and looks up item type names through the host's known type table.
 */
using System.Transactions;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Utilities;
using Brimerel.Chromeleon.Sdk.Utilities;

namespace Brimerel.Chromeleon.Sdk.Data
{
	/// <summary>
	/// Hands the public data item and transaction extensions the host's answers
	/// </summary>
	internal class ImplementationHelper : IImplementationHelper
	{
		public void SetTransactionComment(Transaction transaction, string comment)
		{
			// The host call goes through PerformAction, as other host data calls here do.
			DataItemExtensions.PerformAction(() => Dionex.Chromeleon.Data.TransactionComments.SetComment(transaction, comment));
		}

		public bool IsRecycleBin(IFolder item)
		{
			var folder = item.GetAdaptee() as Dionex.Chromeleon.Data.IFolder;
			return folder != null && folder.IsRecycleBin;
		}

		public string GetItemTypeName(IDataItem item)
		{
			// The table is indexed by the wrapped host item's type.
			return Dionex.Chromeleon.Data.Common.ItemTypeCollection.KnownTypes[item.GetAdapteeType()].Name;
		}

		public string GetItemTypePluralName(IDataItem item)
		{
			return Dionex.Chromeleon.Data.Common.ItemTypeCollection.KnownTypes[item.GetAdapteeType()].PluralName;
		}
	}
}
