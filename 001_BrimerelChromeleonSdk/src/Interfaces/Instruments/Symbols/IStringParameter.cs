/*
 * Declares a string parameter with its string type description.
 */
using Brimerel.Chromeleon.Sdk.Interfaces.Types;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols
{
    public interface IStringParameter : IParameter
    {
        ITypeString CmType { get; }
    }
}
