/*
 * Declares a read-only parameter list that also finds parameters by name.
 */
using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols
{
    public interface IParameterList : IReadOnlyList<IParameter>
    {
        IParameter this[string name] { get; }
    }
}
