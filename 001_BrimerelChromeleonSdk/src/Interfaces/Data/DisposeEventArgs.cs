using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
	/// <summary>
	/// Provides additional information about the dispose reason
	/// </summary>
	public class DisposeEventArgs : EventArgs
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="reason">DisposeReason</param>
		public DisposeEventArgs(DisposeReason reason)
		{
			// Read-only after construction; the enum value is stored without validation.
			this.Reason = reason;
		}

		/// <summary>
		/// Reason of disposing
		/// </summary>
		public DisposeReason Reason { get; private set; }
	}
}
