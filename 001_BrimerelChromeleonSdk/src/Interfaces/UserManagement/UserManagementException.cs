using System;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;

namespace Brimerel.Chromeleon.Sdk.Interfaces.UserManagement
{
	/// <summary>
	/// An exception for errors that occur in the User management.
	/// </summary>
	public class UserManagementException : SdkException
	{
		/// <summary>
		/// Common base for the user management exceptions, so one catch covers all of them.
		/// </summary>
		public UserManagementException()
		{
		}

		public UserManagementException(string message) : base(message)
		{
		}

		public UserManagementException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}
}
