using System.Transactions;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Utilities;

namespace Brimerel.Chromeleon.Sdk.Utilities
{
    /// <summary>
    /// Extension methods to the .NET Transaction class to support manual transactions and the System.Transactions namespace
    /// </summary>
    public static class TransactionExtensions
    {
        /// <summary>
        /// Sets a comment to the transaction which identifies the purpose of the transaction. This comment is used in the logs for better analysis.
        /// </summary>
        public static void SetComment(this Transaction transaction, string comment)
        {
            // Requires an open CmSdkScope; otherwise CurrentScope throws an SdkException before
            // the comment reaches the helper.
            CmSdk.CurrentScope.GetService<IImplementationHelper>().SetTransactionComment(transaction, comment);
        }
    }
}
