using System;
using System.IO;
using System.Xml;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodData;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// Represents an Instrument Method Document. An Instrument Method Document is based on the AnIML document model 
    /// and is used to analyze the instrument method and its plug-in data. 
    /// The <see cref="IScript"/> part of the instrument is extracted and the <see cref="IPlugInData"/> obtained using <see cref="PlugInData"/>.
    /// </summary>
    public interface IInstrumentMethod : IDataItem
    {
        /// <summary>
        /// Gets or sets the instrument method description.
        /// </summary>
        /// <exception cref="ArgumentException">The value for Instrument is an empty string or one containing only whitespace characters.</exception>
        string Description { get; set; }

        /// <summary>
        /// Gets or sets the name of the instrument / equipment the method belongs to. This should be one of the available instruments on this 
        /// account while non-strict mode requires only a valid instrument type. 
        /// 
        /// If the instrument does not exists Chromeleon tries to add the instrument with the default address "localhost" on this 
        /// workstation. Instrument setup can be viewed and changed under Configurations -> Devices.
        /// 
        /// When updating the value it may be required to first disconnect all devices like this:
        /// 
        /// <code>
        ///     Instrument.StopAllDevices();  // always
        ///     methodDoc.Instrument = "MyNewInstrument";
        ///     Instrument.StartAllDevices(); // always
        /// </code>
        /// </summary>
        /// <exception cref="ArgumentException">The value for Instrument is an empty string or one containing only whitespace characters. 
        /// -or- 
        /// The value for Instrument contains '\0'. 
        /// -or- 
        /// The value for Instrument is not formatted properly.</exception>
        /// <exception cref="ArgumentNullException">The value for Instrument is null.</exception>
        string Instrument { get; set; }

        /// <summary>
        /// Gets or sets the server its instrument and method belong to. The server is identified by its computer name, hostname property or URL. 
        /// </summary>
        /// <exception cref="ArgumentException">The value for Instrument is an empty string or one containing only whitespace characters</exception>
        /// <exception cref="ArgumentNullException">The value for Instrument is null.</exception>
        string Server { get; set; }

        /// <summary>
        /// Gets or sets the instrument the method Uri. The InstrumentUri will be mapped to the Instrument if non-strict mode is disabled while it will override 
        /// any manually set Instrument values if non-strict mode is enabled.
        /// </summary>
        Uri InstrumentUri { get; set; }

        /// <summary>
        /// Returns the IScript node that represents the script part of this method document.
        /// </summary>
        IScript Script { get; }

        /// <summary>
        /// Gets the <see cref="IPlugInData"/> which contains all device specific settings as binary data. This data depends on the individual device.
        /// </summary>
        IPlugInData PlugInData { get; }

        /// <summary>
        /// Begins an asynchronous request to update the instrument symbol list of the method with the new and renamed symbols of the instrument.
        /// </summary>
        /// <param name="callback">An <see cref="AsyncCallback"/> delegate.</param>
        /// <param name="state">A user-provided object that distinguishes this particular asynchronous request from other requests.</param>
        /// <exception cref="InstrumentCommunicationException">Instrument Communication failed.</exception>
        /// <returns>An <see cref="IAsyncResult"/></returns>
        /// <remarks>This method uses the <see cref="IMessageLoopState"/> of its <see cref="System.Threading.SynchronizationContext"/> to wait for the
        /// requested symbol updates to arrive from the instrument. The callback will execute at the end of the message loop.
        /// This is the preferred way for background threads in WPF. For background threads in WinForms, please use the 
        /// synchronous <see cref="UpdateInstrumentSymbols"/> version instead.</remarks>
        IAsyncResult BeginUpdateInstrumentSymbols(AsyncCallback callback, object state);

        /// <summary>
        /// Waits for the pending asynchronous call to <see cref="BeginUpdateInstrumentSymbols"/> completes to obtain the returned value.
        /// </summary>
        /// <param name="asyncResult">The <see cref="IAsyncResult"/> of the pending asynchronous call.</param>
        /// <exception cref="InvalidOperationException">The <see cref="IInstrumentMethod"/> was was already deleted or disposed.</exception>
        /// <exception cref="ArgumentNullException">The input parameter asyncResult is null.</exception>
        /// <exception cref="ArgumentException">The input parameter asyncResult is not returned by this instance or the current thread context
        /// is different from the thread context in which the method was called.</exception>
        /// <exception cref="InstrumentCommunicationException">Instrument Communication failed.</exception>
        /// <returns>she updated value; false if the download timed out before all symbols were received</returns>
        bool EndUpdateInstrumentSymbols(IAsyncResult asyncResult);

        /// <summary>
        /// Saves the instrument method to the specified writer as XML. Not for public usage.
        /// </summary>
        /// <param name="xmlWriter">The XML writer to use.</param>
        void WriteTo(XmlWriter xmlWriter);

        /// <summary>
        /// Saves the instrument method document to the specified writer as TXT.
        /// </summary>
        /// <param name="writer">The writer to use.</param>
        /// <param name="reportSettings">The report settings.</param>
        /// <param name="instrumentMethodReportSettings">The instrument method report settings.</param>
        /// <exception cref="ArgumentNullException">generalSettings must not be null</exception>
        void WriteTextReportTo(TextWriter writer, TextReportSettings reportSettings, InstrumentMethodTextReportSettings instrumentMethodReportSettings);
    }
}
