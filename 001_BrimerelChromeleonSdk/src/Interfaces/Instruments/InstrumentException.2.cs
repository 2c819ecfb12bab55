using System;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments
{
    /// <summary>
    /// Exception class representing error conditions lated to accessing an instrument.
    /// </summary>
    public class InstrumentException : SdkException
    {
        /// <summary>
        /// Initializes a new object of type InstrumentException.
        /// </summary>
        public InstrumentException()
        {
        }

        /// <summary>
        /// Initializes a new object of type InstrumentException using the specified message.
        /// </summary>
        /// <param name="message">The message describing what went wrong.</param>
        public InstrumentException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new object of type InstrumentException using the specified message and inner exception.
        /// </summary>
        /// <param name="message">The message describing what went wrong.</param>
        /// <param name="inner">The inner exception.</param>
        public InstrumentException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
