using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.UserManagement
{
    /// <summary>
    /// Exception class representing error conditions where a user tries to access resources that he has no privilege for.
    /// </summary>
    public class MissingPrivilegeException : UserManagementException
    {
        /// <summary>
        /// This stays empty unless the message-and-privilege constructor is used, so the other
        /// constructors report an empty privilege id rather than null.
        /// </summary>
        private readonly string m_AffectedPrivilegeId = string.Empty;

        /// <summary>
        /// Initializes a new object of type MissingPrivilegeException.
        /// </summary>
        public MissingPrivilegeException()
        {
        }

        /// <summary>
        /// Initializes a new object of type MissingPrivilegeException using the specified message.
        /// </summary>
        /// <param name="message">The message describing what went wrong.</param>
        public MissingPrivilegeException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new object of type MissingPrivilegeException using the specified message and privilege.
        /// </summary>
        /// <param name="message">The message describing what went wrong.</param>
        /// <param name="privilegeId">The id of the missing privilege.</param>
        public MissingPrivilegeException(string message, string privilegeId)
            : base(message)
        {
            // privilegeId is stored without a check, so passing null makes AffectedPrivilegeId
            // return null.
            m_AffectedPrivilegeId = privilegeId;
        }

        /// <summary>
        /// Initializes a new object of type MissingPrivilegeException using the specified message and inner exception.
        /// </summary>
        /// <param name="message">The message describing what went wrong.</param>
        /// <param name="inner">The inner exception.</param>
        public MissingPrivilegeException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Gets the privilege that was missing for the operation that resulted in this exception.
        /// </summary>
        public string AffectedPrivilegeId
        {
            get { return m_AffectedPrivilegeId; }
        }
    }
}
