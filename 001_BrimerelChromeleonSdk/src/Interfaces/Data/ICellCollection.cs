namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// The cells of a sheet.
    /// </summary>
    public interface ICellCollection
    {
        ICell this[int rowIndex, int columnIndex] { get; }
    }
}
