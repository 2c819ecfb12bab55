using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.UserManagement
{
	/// <summary>
	/// The login of an user has expired.
	/// </summary>
	public class TokenExpiredException : UserManagementException
	{
		/// <summary>
		/// Handlers for UserManagementException and SdkException catch this as well.
		/// </summary>
		public TokenExpiredException()
		{
		}

		public TokenExpiredException(string message)
			: base(message)
		{
		}

		public TokenExpiredException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}
}
