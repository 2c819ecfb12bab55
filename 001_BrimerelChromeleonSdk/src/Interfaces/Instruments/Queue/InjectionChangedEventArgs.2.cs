using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Queue
{
    /// <summary>
    /// Provides the data event argument for an injection being added or removed from the queue.
    /// </summary>
    public class InjectionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new InjectionChangedEventArgs object for the specified injection.
        /// </summary>
        /// <param name="injectionUri">The Uri of the injection.</param>
        public InjectionChangedEventArgs(Uri injectionUri)
        {
            // The Uri is not checked here and may be null. The setter is public, so a handler can
            // replace it.
            InjectionUri = injectionUri;
        }

        /// <summary>
        /// Gets the data service Uri of the injection that was added or removed to/from the queue.
        /// </summary>
        public Uri InjectionUri { get; set; }
    }
}
