/*
 * Defines a collection of signals that callers can enumerate or look up by string name.
 */
namespace Brimerel.Chromeleon.Sdk.Interfaces.Data.Collections
{
    public interface ISignalList : System.Collections.Generic.IEnumerable<Brimerel.Chromeleon.Sdk.Interfaces.Data.ISignal>, System.Collections.IEnumerable
    {
        Brimerel.Chromeleon.Sdk.Interfaces.Data.ISignal this[string name] { get; }
    }
}
