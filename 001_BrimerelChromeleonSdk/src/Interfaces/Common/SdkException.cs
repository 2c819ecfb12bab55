using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Common
{
	/// <summary>
	/// An exception in the Chromeleon SDK
	/// </summary>
	public class SdkException : Exception
	{
		/// <summary>
		/// Root of the SDK exception types; CmSdk throws it when no scope is open.
		/// </summary>
		public SdkException()
		{
		}

		public SdkException(string message) : base(message)
		{
		}

		public SdkException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}
}
