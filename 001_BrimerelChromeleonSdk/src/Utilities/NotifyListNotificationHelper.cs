using System;
using System.Diagnostics;
using System.Globalization;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Collections;

namespace Brimerel.Chromeleon.Sdk.Utilities
{
	/// <summary>
	/// Waits for a collection notification.
	/// </summary>
	/// <typeparam name="T">The type of the contained item.</typeparam>
	internal class NotifyListNotificationHelper<T> : Dionex.Common.Utilities.EventNotificationHandler<EventHandler, EventArgs>
	{
		private readonly INotifyCollection<T> m_NotifyCollection;
		private static readonly TimeSpan m_DefaultTimeout = new TimeSpan(0,0,5);

		/// <summary>
		/// Creates a notification helper for the specified collection.
		/// </summary>
		/// <param name="notifyCollection">The collection to monitor for changes.</param>		
		public NotifyListNotificationHelper(INotifyCollection<T> notifyCollection)
			:this(notifyCollection, true, false)
		{
		}

		/// <summary>
		/// Creates a notification helper for the specified collection.
		/// </summary>
		/// <param name="notifyCollection">The collection to monitor for changes.</param>		
		public NotifyListNotificationHelper(INotifyCollection<T> notifyCollection, bool consumeInitialEvent, bool traceEnabled)
		{
			if (notifyCollection == null)
				throw new ArgumentNullException("notifyCollection");

			TraceEnabled = traceEnabled;
			m_NotifyCollection = notifyCollection;
			// Subscribe before the initial wait so that an event raised during construction is
			// seen; Dispose removes this handler.
			m_NotifyCollection.CollectionModified += OnEventRaised;

			// The CollectionChanged event is not raised to signal the initial population of the collection
			// when a persisted collection is loaded (item sets).  In this case, a notification must be generated
			// to trigger the initial update.  This delay allows the CollectionChanged event to fire if it was
			// going to and to be ignored.
			if (consumeInitialEvent)
			{
				// The short 100 ms timeout makes the NotificationReceived read below wait briefly
				// and swallow any initial event, so it is not mistaken later for a real change.
				this.Timeout = new TimeSpan(0,0,0,0,100);
				if (!NotificationReceived)
				{
					Trace.WriteLineIf(TraceEnabled, string.Format(CultureInfo.InvariantCulture, "NotifyListNotificationHelper {0} attached collection does not fire reset at initial subscription", Guid));
				}
				// Restore the 5 second default so that WaitContains waits normally once the
				// initial event is handled.
				this.Timeout = m_DefaultTimeout;
			}
		}

		/// <summary>
		/// Waits until the contents are advised to be changed matching the predicate passed in.
		/// </summary>
		/// <param name="contentsPredicate">The operation to call upon collection change.</param>
		/// <returns>True if the predicate was satisfied before notifications stopped arriving.</returns>
		public bool WaitContains(Func<INotifyCollection<T>, bool> contentsPredicate)
		{
			if (contentsPredicate == null)
				throw new ArgumentNullException("contentsPredicate");

			// The predicate is checked first, before any wait, so a collection that already
			// matches returns at once.
			do
			{
				if (contentsPredicate.Invoke(m_NotifyCollection) == true)
					return true;
			}
			while (NotificationReceived == true);

			return false;
		}

		protected override void ProcessEvent(EventArgs args)
		{
			Trace.WriteLineIf(TraceEnabled, string.Format(CultureInfo.InvariantCulture, "NotifyListNotificationHelper {0}", Guid.ToString()));
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				// The unsubscribe happens only on explicit disposal; base.Dispose runs in finally
				// either way.
				if (disposing)
				{
					//Unsubscribe from trappings.
					m_NotifyCollection.CollectionModified -= OnEventRaised;
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}
	}
}
