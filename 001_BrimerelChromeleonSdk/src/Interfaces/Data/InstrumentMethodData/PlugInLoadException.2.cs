using System;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodData
{
	/// <summary>
	/// Represents an exception that was thrown during the load of a plug-in.
	/// </summary>
	public class PlugInLoadException : Exception
	{
		/// <summary>
		/// Creates a new instance of <see cref="PlugInLoadException"/>.
		/// </summary>
		/// <param name="message">The message to explain the exception.</param>
		public PlugInLoadException(string message)
			: base(message)
		{
		}

		/// <summary>
		/// Creates a new instance of <see cref="PlugInLoadException"/>.
		/// </summary>
		/// <param name="message">The message to explain the exception.</param>
		/// <param name="innerException">The exception wrapped by <see cref="PlugInLoadException"/>.</param>
		public PlugInLoadException(string message, Exception innerException)
			: base(message, innerException)
		{
		}

		/// <summary>
		/// Creates a new instance of <see cref="PlugInLoadException"/>.
		/// </summary>
		/// <param name="innerException">The exception wrapped by <see cref="PlugInLoadException"/>.</param>
		public PlugInLoadException(Exception innerException)
			: base("Couldn't load plug-in.", innerException)
		{
		}
	}
}
