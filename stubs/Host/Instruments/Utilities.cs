// Stand-in for the host's utility library (Dionex.Common.Utilities) as the instrument code calls it:
// URI comparison, thread-safe copies of collections and a helper that waits for an event.
namespace Dionex.Common.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading;

    public static class UriHelper
    {
        /// <summary>Compares URIs by their absolute text, ignoring case and a trailing slash.</summary>
        public static readonly IEqualityComparer<Uri> UriComparer = new Comparer();

        public static bool IsUriMatch(Uri first, Uri second) => UriComparer.Equals(first, second);

        private static string Key(Uri uri) => uri.OriginalString.TrimEnd('/').ToLowerInvariant();

        private class Comparer : IEqualityComparer<Uri>
        {
            public bool Equals(Uri x, Uri y) => x == null || y == null ? x == null && y == null : Key(x) == Key(y);

            public int GetHashCode(Uri obj) => obj == null ? 0 : Key(obj).GetHashCode();
        }
    }

    public static class CollectionExtensions
    {
        /// <summary>Copies the sequence into an array; with lockSource the copy is taken under the source's lock.</summary>
        public static T[] SafeToArray<T>(this IEnumerable<T> source, bool lockSource)
        {
            if (!lockSource)
            {
                return source.ToArray();
            }
            lock (source)
            {
                return source.ToArray();
            }
        }
    }

    /// <summary>
    /// Counts the events raised to OnEventRaised; NotificationReceived waits up to Timeout for the next
    /// one not yet taken.
    /// </summary>
    public abstract class EventNotificationHandler<TDelegate, TArgs> : IDisposable where TArgs : EventArgs
    {
        private readonly SemaphoreSlim m_Events = new SemaphoreSlim(0);

        public Guid Guid { get; } = Guid.NewGuid();

        public bool TraceEnabled { get; set; }

        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(5);

        public bool NotificationReceived => m_Events.Wait(Timeout);

        protected void OnEventRaised(object sender, TArgs args)
        {
            ProcessEvent(args);
            m_Events.Release();
        }

        protected abstract void ProcessEvent(TArgs args);

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_Events.Dispose();
            }
        }
    }
}
