using System.Collections.Generic;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;

namespace Brimerel.Chromeleon.Sdk.Data
{
	/// <summary>
	/// Import result object
	/// </summary>
	internal class ImportResult : IImportResult
	{
		private readonly List<string> m_Errors = new List<string>();
		private readonly List<string> m_Warnings = new List<string>();
		private readonly List<string> m_Infos = new List<string>();

		internal enum MessageType { Info, Warning, Error };

		/// <summary>
		/// Not locked; messages arrive from the import worker's events, and concurrent adds would
		/// race.
		/// </summary>
		internal void AddMessage(string message, MessageType type)
		{
			switch (type)
			{
				case MessageType.Info:
					m_Infos.Add(message);
					break;
				case MessageType.Warning:
					m_Warnings.Add(message);
					break;
				case MessageType.Error:
					m_Errors.Add(message);
					break;
				default:
					// Unknown types are kept as informational rather than dropped.
					m_Infos.Add(message);
					break;
			}
		}

		/// <summary>
		/// Informational messages related to a specific import
		/// </summary>
		public IEnumerable<string> Infos
		{
			get { return m_Infos; }
		}

		/// <summary>
		/// Warning messages related to a specific import
		/// </summary>
		public IEnumerable<string> Warnings
		{
			get { return m_Warnings; }
		}

		/// <summary>
		/// Error messages related to a specific import
		/// </summary>
		public IEnumerable<string> Errors
		{
			get { return m_Errors; }
		}
	}
}
