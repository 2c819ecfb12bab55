namespace Brimerel.Chromeleon.Sdk.Interfaces.UserInterface
{
    using System;
    using System.Collections.Generic;
    using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;

    /// <summary>
    /// An interface which represents an instrument selector dialog.
    /// </summary>
    public interface IInstrumentSelectorDialog : IDialog, IDisposable
    {
        /// <summary>
        /// Gets the selected instrument.
        /// </summary>
        /// <value>
        /// The selected instrument.
        /// </value>
        IInstrument? SelectedInstrument { get; }

        /// <summary>
        /// Gets the selected instruments.
        /// </summary>
        /// <value>
        /// The selected instruments.
        /// </value>
        IEnumerable<IInstrument> SelectedInstruments { get; }

        /// <summary>
        /// Gets or sets a value indicating whether [multi select].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [multi select]; otherwise, (<c>false</c>).
        /// </value>
        bool MultiSelect { get; set; }
    }
}
