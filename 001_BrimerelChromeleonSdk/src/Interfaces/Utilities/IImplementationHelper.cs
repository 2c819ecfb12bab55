namespace Brimerel.Chromeleon.Sdk.Interfaces.Utilities
{
    using System.Transactions;
    using Brimerel.Chromeleon.Sdk.Interfaces.Data;

    /// <content>
    /// A helper <see langword="interface"/> which allows accessing methods from the client application.
    /// </content>
    internal interface IImplementationHelper
    {
        /// <summary>
        /// Sets the comment of the specified <paramref name="transaction"/>.
        /// </summary>
        /// <param name="transaction">The transaction which should receive the <paramref name="comment"/>.</param>
        /// <param name="comment">The comment the <paramref name="transaction"/> will receive.</param>
        void SetTransactionComment(Transaction transaction, string comment);

        /// <summary>
        /// Determines whether the specified item is a recycle bin.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns><c>True</c> when item is recycle bin; otherwise <c>False</c>.</returns>
        bool IsRecycleBin(IFolder item);

        /// <summary>
        /// Gets the name of the type of the item.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>The name which represents the type of the specified <paramref name="item"/>.</returns>
        string GetItemTypeName(IDataItem item);

        /// <summary>
        /// Gets the name of the type of item as plural.
        /// </summary>
        /// <param name="item">The item.</param>
        /// <returns>The plural name of the type which represents the <paramref name="item"/>.</returns>
        string GetItemTypePluralName(IDataItem item);
    }
}
