using System;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript
{
    /// <summary>
    /// Exception class representing error conditions lated to scripting an instrument method.
    /// </summary>
    public class ScriptException : SdkException
    {
        /// <summary>
        /// Initializes a new object of type ScriptException.
        /// </summary>
        public ScriptException()
        {
        }

        /// <summary>
        /// Initializes a new object of type ScriptException using the specified message.
        /// </summary>
        /// <param name="message">The message describing what went wrong.</param>
        public ScriptException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new object of type ScriptException using the specified message and inner exception.
        /// </summary>
        /// <param name="message">The message describing what went wrong.</param>
        /// <param name="innerException">The inner exception.</param>
        public ScriptException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
