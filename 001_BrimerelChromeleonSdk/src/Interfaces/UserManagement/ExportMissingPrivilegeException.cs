using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.UserManagement
{
	/// <summary>
	/// The current user does not have the right (privilege) to perform a certain operation.
	/// </summary>
	public class ExportMissingPrivilegeException : MissingPrivilegeException
	{
		/// <summary>
		/// No constructor here passes a privilege ID, so AffectedPrivilegeId stays empty.
		/// </summary>
		public ExportMissingPrivilegeException()
		{
		}

		public ExportMissingPrivilegeException(string message)
			: base(message)
		{
		}

		public ExportMissingPrivilegeException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}
}
