/*
 * Declares a reference parameter typed by a string type description.
 */
using Brimerel.Chromeleon.Sdk.Interfaces.Types;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols
{
    public interface IReferenceParameter : IParameter
    {
        ITypeString CmType { get; }
    }
}
