/*
 * Exposes one report-template sheet: its name, modified and protected flags, last row and column
 * indices, cells and page setup.
 */
namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// A sheet of a report template.
    /// </summary>
    public interface ISheet
    {
        bool IsModified { get; }
        bool IsProtected { get; }
        string Name { get; }
        int LastRowIndex { get; }
        int LastColumnIndex { get; }
        ICellCollection Cells { get; }
        Brimerel.Chromeleon.Sdk.Interfaces.IPageSetup PageSetup { get; }
    }
}
