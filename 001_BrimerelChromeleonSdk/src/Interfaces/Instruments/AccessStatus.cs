namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments
{
    /// <summary>
    /// Status of the Instrument Access object with respect to the application instance
    /// </summary>
    public enum AccessStatus
    {
        /// <summary>
        /// The application instance has established an active connection with the server
        /// </summary>
        Initialized,
      
        /// <summary>
        /// The application instance is establishing a connection with the server
        /// </summary>
        Initializing,

        /// <summary>
        /// The initialization of the connection to the server failed
        /// </summary>
        InitializationFailed,

        /// <summary>
        /// The application is not connected to the server
        /// </summary>
        Uninitialized
    }
}
