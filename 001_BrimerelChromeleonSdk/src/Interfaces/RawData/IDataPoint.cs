/*
 * Declares a single data point with an X and a Y coordinate.
 */
namespace Brimerel.Chromeleon.Sdk.Interfaces.RawData
{
    public interface IDataPoint
    {
        double X { get; }

        double Y { get; }
    }
}
