// Stand-in for the host's data layer (Dionex.Chromeleon.Data): a list of instrument audit trail messages.
namespace Dionex.Chromeleon.Data
{
    public class AuditTrailMessageList : System.Collections.Generic.List<Dionex.Chromeleon.Instruments.Client.IInstrumentLogItem>
    {
    }
}
