/*
 * Declares a named metadata entry with a string or optional numeric value, digits and a unit.
 */
namespace Brimerel.Chromeleon.Sdk.Interfaces.RawData
{
    public interface IMetadataItem
    {
        string ShortName { get; }

        string Name { get; }

        string StringValue { get; }

        double? NumericValue { get; }

        int Digits { get; }

        string Unit { get; }
    }
}
