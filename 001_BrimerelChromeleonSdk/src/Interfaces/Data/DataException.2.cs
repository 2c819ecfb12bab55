using System;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    /// <summary>
    /// Exception class representing error conditions lated to accessing a data vault and its content.
    /// </summary>
    public class DataException : SdkException
    {

        /// <summary>
        /// Initializes a new object of type DataException.
        /// </summary>
        public DataException()
        {
        }

        /// <summary>
        /// Initializes a new object of type DataException using the specified message.
        /// </summary>
        /// <param name="message">The message describing what went wrong.</param>
        public DataException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new object of type DataException using the specified message and inner exception.
        /// </summary>
        /// <param name="message">The message describing what went wrong.</param>
        /// <param name="inner">The inner exception.</param>
        public DataException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
