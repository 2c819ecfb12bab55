/*
 * Names the peak, its optional index and the channel a formula is evaluated against.
 */
using Brimerel.Chromeleon.Sdk.Interfaces.Data;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Evaluation
{
    public interface IEvaluationContext
    {
        string PeakName { get; }

        int? PeakIndex { get; }

        string ChannelName { get; }
    }
}
