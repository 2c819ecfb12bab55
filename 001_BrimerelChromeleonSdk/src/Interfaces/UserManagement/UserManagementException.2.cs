using System;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;

namespace Brimerel.Chromeleon.Sdk.Interfaces.UserManagement
{
    /// <summary>
    /// Exception class representing error conditions lated to user management.
    /// </summary>
    public class UserManagementException : SdkException
    {
        /// <summary>
        /// Initializes a new object of type UserManagementException.
        /// </summary>
        public UserManagementException()
        {
        }

        /// <summary>
        /// Initializes a new object of type UserManagementException using the specified message.
        /// </summary>
        /// <param name="message">The message describing what went wrong.</param>
        public UserManagementException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new object of type UserManagementException using the specified message and inner exception.
        /// </summary>
        /// <param name="message">The message describing what went wrong.</param>
        /// <param name="inner">The inner exception.</param>
        public UserManagementException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Exception class representing error conditions where a user tries to export data but has no privilege for doing so.
    /// </summary>
    public class ExportMissingPrivilegeException : MissingPrivilegeException
    {
        /// <summary>
        /// Initializes a new object of type ExportMissingPrivilegeException.
        /// </summary>
        public ExportMissingPrivilegeException()
        {
        }

        /// <summary>
        /// Initializes a new object of type ExportMissingPrivilegeException using the specified message.
        /// </summary>
        /// <param name="message">The message describing what went wrong.</param>
        public ExportMissingPrivilegeException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new object of type ExportMissingPrivilegeException using the specified message and inner exception.
        /// </summary>
        /// <param name="message">The message describing what went wrong.</param>
        /// <param name="inner">The inner exception.</param>
        public ExportMissingPrivilegeException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Exception class representing error conditions where a token token is not valid.
    /// </summary>
    public class InvalidTokenException : UserManagementException
    {
        /// <summary>
        /// Initializes a new object of type InvalidTokenException.
        /// </summary>
        public InvalidTokenException()
        {
        }

        /// <summary>
        /// Initializes a new object of type InvalidTokenException using the specified message.
        /// </summary>
        /// <param name="message">The message describing what went wrong.</param>
        public InvalidTokenException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new object of type InvalidTokenException using the specified message and inner exception.
        /// </summary>
        /// <param name="message">The message describing what went wrong.</param>
        /// <param name="inner">The inner exception.</param>
        public InvalidTokenException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Exception class representing error conditions where a user tries to access resources with an empty access group list.
    /// </summary>
    public class NotInAnyAccessGroupException : UserManagementException
    {
        /// <summary>
        /// Initializes a new object of type NotInAnyAccessGroupException.
        /// </summary>
        public NotInAnyAccessGroupException()
        {
        }

        /// <summary>
        /// Initializes a new object of type NotInAnyAccessGroupException using the specified message.
        /// </summary>
        /// <param name="message">The message describing what went wrong.</param>
        public NotInAnyAccessGroupException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new object of type NotInAnyAccessGroupException using the specified message and inner exception.
        /// </summary>
        /// <param name="message">The message describing what went wrong.</param>
        /// <param name="inner">The inner exception.</param>
        public NotInAnyAccessGroupException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Exception class representing error conditions where a user is not logged on.
    /// </summary>
    public class NotLoggedOnException : UserManagementException
    {
        /// <summary>
        /// Initializes a new object of type NotLoggedOnException.
        /// </summary>
        public NotLoggedOnException()
        {
        }

        /// <summary>
        /// Initializes a new object of type NotLoggedOnException using the specified message.
        /// </summary>
        /// <param name="message">The message describing what went wrong.</param>
        public NotLoggedOnException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new object of type NotLoggedOnException using the specified message and inner exception.
        /// </summary>
        /// <param name="message">The message describing what went wrong.</param>
        /// <param name="inner">The inner exception.</param>
        public NotLoggedOnException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Exception class representing error conditions where an operation is performed with an expired token.
    /// </summary>
    public class TokenExpiredException : UserManagementException
    {
        /// <summary>
        /// Initializes a new object of type TokenExpiredException.
        /// </summary>
        public TokenExpiredException()
        {
        }

        /// <summary>
        /// Initializes a new object of type TokenExpiredException using the specified message.
        /// </summary>
        /// <param name="message">The message describing what went wrong.</param>
        public TokenExpiredException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new object of type TokenExpiredException using the specified message and inner exception.
        /// </summary>
        /// <param name="message">The message describing what went wrong.</param>
        /// <param name="inner">The inner exception.</param>
        public TokenExpiredException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// Exception class representing error conditions where a token is not found in the data vault.
    /// </summary>
    public class TokenNotFoundException : UserManagementException
    {
        /// <summary>
        /// Initializes a new object of type TokenNotFoundException.
        /// </summary>
        public TokenNotFoundException()
        {
        }

        /// <summary>
        /// Initializes a new object of type TokenNotFoundException using the specified message.
        /// </summary>
        /// <param name="message">The message describing what went wrong.</param>
        public TokenNotFoundException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new object of type TokenNotFoundException using the specified message and inner exception.
        /// </summary>
        /// <param name="message">The message describing what went wrong.</param>
        /// <param name="inner">The inner exception.</param>
        public TokenNotFoundException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }


}
