using System;
using log4net;

namespace Brimerel.Chromeleon.Sdk.Interfaces.UserManagement
{
	/// <summary>
	/// The token associated with the given user was not found because the user is not logged on.
	/// </summary>
	public class TokenNotFoundException : UserManagementException
	{
		/// <summary>
		/// Sibling of TokenExpiredException under UserManagementException, so neither one catches
		/// the other.
		/// </summary>
		public TokenNotFoundException()
		{
		}

		public TokenNotFoundException(string message)
			: base(message)
		{
		}

		public TokenNotFoundException(string message, Exception inner)
			: base(message, inner)
		{
		}

		public TokenNotFoundException(Exception inner)
			: base(Properties.Resources.TokenNotFound, inner)
		{
		}
	}
}
