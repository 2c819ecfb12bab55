namespace Brimerel.Chromeleon.Sdk.Interfaces.UserInterface
{
    using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;

    /// <summary>
    /// An interface which represents an instrument command dialog.
    /// </summary>
    public interface IInstrumentCommandDialog : IDialog
    {
        /// <summary>
        /// Gets or sets the instrument.
        /// </summary>
        /// <value>
        /// The instrument.
        /// </value>
        IInstrument? Instrument { get; set; }
    }
}
