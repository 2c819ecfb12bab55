namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// A folder of a data vault.
    /// </summary>
    public interface IFolder : IFolderBase
    {
    }
}
