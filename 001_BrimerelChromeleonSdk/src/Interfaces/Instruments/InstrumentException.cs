/*
 * Instrument access errors get their own SdkException subtype, so callers can catch them apart
 * from other SDK failures or through the base type.
 */
using System;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments
{
	/// <summary>
	/// Represents an instrument access error.
	/// </summary>
	public class InstrumentException : SdkException
	{
		public InstrumentException()
		{
		}

		public InstrumentException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Keeps the causing exception as InnerException, so the original failure stays available
		/// to callers and logs.
		/// </summary>
		public InstrumentException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}
}
