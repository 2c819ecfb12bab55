using System.Transactions;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Utilities;

namespace Brimerel.Chromeleon.Sdk.Utilities
{
    /// <summary>
    /// The comment is handed to the host implementation through the current scope. The Transaction
    /// type itself has no slot for it.
    /// </summary>
    public static class TransactionExtensions
    {
        #region SEC extension methods

        /// <summary>
        /// Sets a comment for a specific transaction.
        /// </summary>
        /// <param name="transaction">The transaction.</param>
        /// <param name="comment">The comment.</param>
        public static void SetComment(this Transaction transaction, string comment)
        {
            IImplementationHelper helper = CmSdk.CurrentScope.GetService<IImplementationHelper>();
            helper.SetTransactionComment(transaction, comment);
        }
        #endregion SEC extension methods
    }
}
