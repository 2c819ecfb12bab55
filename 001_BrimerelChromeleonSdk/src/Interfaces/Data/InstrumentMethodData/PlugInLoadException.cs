using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodData
{
    /// <summary>
    /// Is thrown by IPlugIn.Load if a plug-in data block couldn't be loaded.
    /// </summary>
    public class PlugInLoadException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the PlugInLoadException class with a specified error message.
        /// </summary>
        /// <param name="message">A message that describes the exception.</param>
        public PlugInLoadException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the PlugInLoadException class with a specified error message and 
        /// a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">A message that describes the exception.</param>
        /// <param name="innerException">A exception instance that is the cause of the current exception.</param>
        public PlugInLoadException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        ///See <see cref="System.Exception"/>.
        /// </summary>
        public PlugInLoadException(Exception innerException)
            : base("Couldn't load plug-in.", innerException)
        {
        }
    }
}
