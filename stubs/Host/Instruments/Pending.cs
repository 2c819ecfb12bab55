// Stand-in, for as long as the data layer's stand-in (issue 7) has not landed, for the data layer's
// instrument method (Dionex.Chromeleon.Data) that the instrument code reads. When it lands, its type replaces this.
namespace Dionex.Chromeleon.Data
{
    public interface IInstrumentMethod
    {
        Dionex.Chromeleon.InstrumentMethod.Interfaces.IMethod Method { get; }
    }
}
