using System;
using log4net;

namespace Brimerel.Chromeleon.Sdk.Interfaces.UserManagement
{
	/// <summary>
	/// The information given is not a valid identity token.
	/// </summary>
	public class InvalidTokenException : UserManagementException
	{
		/// <summary>
		/// Handlers for UserManagementException or SdkException also catch this type.
		/// </summary>
		public InvalidTokenException()
		{
		}

		public InvalidTokenException(string message)
			: base(message)
		{
		}

		public InvalidTokenException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}
}
