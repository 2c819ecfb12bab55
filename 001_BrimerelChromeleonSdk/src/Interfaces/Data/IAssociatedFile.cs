namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
  using System;

  /// <summary>
  /// A system wide interface to deal with databoxes or associated files. Mainly used within acquisition.
  /// Must be disposed else there could resource leaks.
  /// </summary>
  public interface IAssociatedFile : IDataItem, IDisposable
  {
    #region Members

    /// <summary>
    /// Gets the internal path of the asscociated file.
    /// </summary>
    string ShortcutPath { get; }

    /// <summary>
    /// Creates a new <see cref="IAssociatedFile"/> within its vault.
    /// </summary>
    /// <param name="path">The path of the file to load.</param>
    void Create(string path);

    /// <summary>
    /// Gets the content of the associated file.
    /// </summary>
    /// <returns>Data of the associated file.</returns>
    byte[] GetData();

    /// <summary>
    /// Sets the content of the associated file.
    /// </summary>
    /// <param name="filePath">Specifies the file to load.</param>
    void SetData(string filePath);

    /// <summary>
    /// Copies a <see cref="IDataItem"/> to a different parent or name.
    /// </summary>
    /// <param name="parent">New parent item. Can be null that is the same as the original parent.</param>
    /// <param name="name">The name of the new item </param>
    /// <param name="resolveShortcut">
    /// <c>true</c> if the copied data item should point to the child of the old shortcut.
    /// <c>false</c> The copied shortcut has still the path to the same file.
    /// </param>
    /// <returns>The new <see cref="IDataItem"/>.</returns>
    IDataItem CopyTo(IParentItem parent, string name, bool resolveShortcut);

    #endregion
  }
}
