using System;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
	/// <summary>
	/// Represents an error that occured during import data
	/// </summary>
	public class ImportException : SdkException
	{
		/// <summary>
		/// Derives from SdkException, not from DataException, so DataException handlers do not
		/// catch it.
		/// </summary>
		public ImportException()
		{
		}

		public ImportException(string message) : base(message)
		{
		}

		public ImportException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}
}
