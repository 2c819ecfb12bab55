/*
 * Declares a command parameter whose CmType describes its numeric type.
 */
using Brimerel.Chromeleon.Sdk.Interfaces.Types;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols
{
    public interface INumericParameter : IParameter
    {
        ITypeNumeric CmType { get; }
    }
}
