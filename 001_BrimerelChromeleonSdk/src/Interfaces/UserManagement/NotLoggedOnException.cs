using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.UserManagement
{
	/// <summary>
	/// A Chromeleon user needs to be logged on but isn't.
	/// </summary>
	public class NotLoggedOnException : UserManagementException
	{
		/// <summary>
		/// Derives from UserManagementException, which in turn derives from SdkException.
		/// </summary>
		public NotLoggedOnException()
		{
		}

		public NotLoggedOnException(string message)
			: base(message)
		{
		}

		public NotLoggedOnException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}
}
