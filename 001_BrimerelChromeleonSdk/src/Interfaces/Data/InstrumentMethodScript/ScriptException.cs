using System;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript
{
	/// <summary>
	/// Represents an error in an instrument method script.
	/// </summary>
	public class ScriptException : SdkException
	{
        /// <summary>
        /// Constructor of ScriptException initializing Message with null
        /// </summary>
        public ScriptException()
		{
		}

        /// <summary>
        /// Constructor of ScriptException
        /// </summary>
        /// <param name="message">Indication of the reason that the construct has been called</param>
		public ScriptException(string message)
			: base(message)
		{
		}

        /// <summary>
        /// Constructor of ScriptException
        /// </summary>
        /// <param name="message">Indication of the reason that the construct has been called</param>
        /// <param name="innerException">Information of an additional problem</param>
        public ScriptException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}
