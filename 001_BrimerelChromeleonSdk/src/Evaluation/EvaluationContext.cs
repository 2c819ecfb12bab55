using Brimerel.Chromeleon.Sdk.Interfaces.Evaluation;

namespace Brimerel.Chromeleon.Sdk.Evaluation
{
    /// <summary>
    /// A class representing an evaluation context for the C# client SDK.
    /// </summary>
    internal class EvaluationContext : IEvaluationContext
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="EvaluationContext"/> class.
        /// </summary>
        public EvaluationContext()
        {
            // Only this constructor sets the invariant parser localization. The other constructors
            // leave the property at its default value.
            ParserLocalization = ParserLocalization.Invariant;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EvaluationContext"/> class.
        /// </summary>
        /// <param name="channelName">Name of the channel.</param>
        public EvaluationContext(string channelName)
        {
            // PeakIndex and PeakName stay unset, so the context refers to the channel alone.
            ChannelName = channelName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EvaluationContext"/> class.
        /// </summary>
        /// <param name="channelName">Name of the channel.</param>
        /// <param name="peakName">Name of the peak.</param>
        public EvaluationContext(string channelName, string peakName)
        {
            ChannelName = channelName;
            // A context holds either a peak name or a peak index, never both, because each
            // constructor sets only one of them.
            PeakName = peakName;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="EvaluationContext"/> class.
        /// </summary>
        /// <param name="channelName">Name of the channel.</param>
        /// <param name="peakIndex">Index of the peak.</param>
        public EvaluationContext(string channelName, int peakIndex)
        {
            ChannelName = channelName;
            // PeakIndex is nullable, so an index of 0 is told apart from no peak index at all.
            PeakIndex = peakIndex;
        }

        /// <summary>
        /// Gets the name of the channel.
        /// </summary>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        /// <value>The name of the channel</value>
        public string ChannelName { get; private set; }

        /// <summary>
        /// Gets the index of the peak.
        /// </summary>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        /// <value>The index of the peak.</value>
        public int? PeakIndex { get; private set; }

        /// <summary>
        /// Gets the name of the peak.
        /// </summary>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        /// <value>The name of the peak.</value>
        public string PeakName { get; private set; }

        /// <summary>
        /// Gets the parser localization that should be used during the peak property evaluation.
        /// </summary>
        /// <value>The parser localization.</value>
        /// <remarks>
        /// Event notification behavior: none.
        /// </remarks>
        public ParserLocalization ParserLocalization { get; private set; }
    }
}
