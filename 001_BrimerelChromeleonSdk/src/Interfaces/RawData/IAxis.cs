/*
 * Describes an axis by its minimum, maximum, unit and quantity.
 */
namespace Brimerel.Chromeleon.Sdk.Interfaces.RawData
{
    public interface IAxis
    {
        double Min { get; }
        double Max { get; }
        string Unit { get; }
        string Quantity { get; }
    }
}
