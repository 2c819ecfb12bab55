using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.UserManagement
{
	/// <summary>
	/// A Chromeleon user is not a member of any access group.
	/// </summary>
	public class NotInAnyAccessGroupException : UserManagementException
	{
		/// <summary>
		/// Part of the UserManagementException family, so it can be caught there or by this type.
		/// </summary>
		public NotInAnyAccessGroupException()
		{
		}

		public NotInAnyAccessGroupException(string message)
			: base(message)
		{
		}

		public NotInAnyAccessGroupException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}
}
