using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.UserManagement
{
	/// <summary>
	/// The current user does not have the right (privilege) to perform a certain operation.
	/// </summary>
	public class MissingPrivilegeException : UserManagementException
	{
		/// <summary>
		/// Stays empty, not null, for every constructor except the one taking privilegeId.
		/// </summary>
		readonly string m_AffectedPrivilegeId = String.Empty;

		public MissingPrivilegeException()
		{
		}

		public MissingPrivilegeException(string message)
			: base(message)
		{
		}

        public MissingPrivilegeException(string message, string privilegeId)
            : base(message)
        {
            // Stored as given, so a null privilegeId yields a null AffectedPrivilegeId.
            m_AffectedPrivilegeId = privilegeId;
        }

		public MissingPrivilegeException(string message, Exception inner)
			: base(message, inner)
		{
		}

		/// <summary>
		/// The exception for a privilege that the current user lacks, naming it in the message.
		/// </summary>
		internal static MissingPrivilegeException CreateException(string privilegeId)
		{
			return new MissingPrivilegeException(string.Format(Properties.Resources.MissingPrivilege, privilegeId), privilegeId);
		}

		/// <summary>
		/// The privilege ID that the current user does not have.
		/// </summary>
		public string AffectedPrivilegeId
		{
			get
			{
				return m_AffectedPrivilegeId;
			}
		}
	}
}
