using System;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
	/// <summary>
	/// Represents an error that occured during working with work items
	/// </summary>
	public class DataException : SdkException
	{
		/// <summary>
		/// Derives from SdkException; ImportException is a sibling type, not a subclass.
		/// </summary>
		public DataException()
		{
		}

		public DataException(string message)
			: base(message)
		{
		}

		public DataException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}
}
