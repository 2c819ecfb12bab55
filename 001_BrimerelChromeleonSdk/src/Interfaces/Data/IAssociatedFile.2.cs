namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// Represents a non-Chromeleon file associated with an injection.
    /// </summary>
    public interface IAssociatedFile : IDataItem
    {

        /// <summary>
        /// Gets the shortcut path.
        /// </summary>
        string ShortcutPath { get; }

        /// <summary>
        /// Creates a shortcut to another file.
        /// </summary>
        /// <param name="path">Path to the file to create a shortcut to.</param>
        void Create(string path);

        /// <summary>
        /// Gets the content of the file as a byte array.
        /// </summary>
        byte[] GetData();

        /// <summary>
        /// Sets the data from the file to the file.
        /// </summary>
        /// <param name="filePath">File to the other file.</param>
        void SetData(string filePath);

        /// <summary>
        /// Copies the data item to another folder-like parent item.
        /// </summary>
        /// <param name="parent">The future parent.</param>
        /// <param name="name">The unique name for the copied item within its parent.</param>
        /// <param name="resolveShortcut">Indicates whether the copied item is resolved as shortcut. 
        /// <c>true</c>, when the shortcut of the source item is resolved and thus a real file is copied;
        /// otherwise <c>false</c> and the shortcut itself is copied.</param>
        /// <returns>The new data item.</returns>
        IDataItem CopyTo(IParentItem parent, string name, bool resolveShortcut);
    }
}
