using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Queue
{
	/// <summary>
	/// Provides information about changed Injection status
	/// </summary>
	public class InjectionChangedEventArgs : EventArgs
	{
		/// <summary>
		/// Uri of the injection that changed
		/// </summary>
		public Uri InjectionUri { get; set; }

		/// <summary>
		/// The constructor
		/// </summary>
		/// <param name="injectionUri"></param>
		public InjectionChangedEventArgs(Uri injectionUri)
		{
			// No null check, and the setter is public, so InjectionUri may be null or be replaced
			// later.
			this.InjectionUri = injectionUri;
		}
	}
}
