namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols
{
    /// <summary>
    /// Unknown is the last member rather than the first, so an unset field holds Evaluation, not
    /// Unknown.
    /// </summary>
    public enum ChannelEvaluationType
    {
        /// <summary>
        /// Run-time channel for signal data evaluation.
        /// </summary>
        Evaluation,

        /// <summary>
        /// Run-time channel for diagnostics data.
        /// </summary>
        Diagnostics,

        /// <summary>
        /// Adding members before Unknown shifts its implicit number.
        /// </summary>
        Unknown
    }

    /// <summary>
    /// A channel is a device, so the default properties, custom variables and
    /// CustomVariablesChanged from IDevice apply as well.
    /// </summary>
    public interface IChannel : IDevice
    {
        /// <summary>
        /// The command to stop data acquisition in the channel
        /// </summary>
        ICommand AcquisitionOffCommand { get; }

        /// <summary>
        /// The command to start data acquisition in the channel.
        /// </summary>
        ICommand AcquisitionOnCommand { get; }

        /// <summary>
        /// Gets the (numeric) property of the channel representing the readout of the detector to which
        /// the channel is associated; this property value will be converted if required and written to
        /// the raw data file.
        /// This property returns null if the device or channel does not expose a signal readout property.
        /// </summary>
        IProperty SignalProperty { get; }

        /// <summary>
        /// The value of this property is true if the channel is associated to a 3D
        /// signal source (for example, MS).
        /// </summary>
        bool Is3DChannel { get; }

        /// <summary>
        /// The type of the data in the channel.
        /// </summary>
        ChannelEvaluationType EvaluationType { get; }
    }
}
