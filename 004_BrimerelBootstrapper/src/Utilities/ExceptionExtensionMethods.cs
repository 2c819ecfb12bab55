namespace Brimerel.Bootstrapper.Utilities
{
    using System;
    using System.Collections.Generic;

    internal static class ExceptionExtensionMethods
    {
        /// <summary>
        /// The messages of the exception and of its inner exceptions, outermost first.
        /// </summary>
        internal static string GetMessages(this Exception exception, string separator = null)
        {
            var messages = new List<string>();
            for (var current = exception; current != null; current = current.InnerException)
            {
                messages.Add(current.Message);
            }

            return string.Join(separator ?? Environment.NewLine, messages);
        }
    }
}
