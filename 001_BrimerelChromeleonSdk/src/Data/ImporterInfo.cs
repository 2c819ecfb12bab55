using System.Collections.Generic;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.DataImport.Utilities;

namespace Brimerel.Chromeleon.Sdk.Data
{
	/// <summary>
	/// Chromeleon importer object
	/// </summary>
	internal class ImporterInfo : IImporterInfo
	{
		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="pluginInfo">Structure that holds information about this importer</param>
		public ImporterInfo(IImportPluginInfo pluginInfo)
		{
			Name = pluginInfo.Name;
			// Copies the extensions so later changes to the plug-in's collection do not show
			// through this object.
			SupportedExtensions = new List<string>(pluginInfo.Extensions);
		}

		/// <summary>
		/// Name of the importer
		/// </summary>
		public string Name { get; private set; }

		/// <summary>
		/// File extensions this importer supports
		/// </summary>
		public IEnumerable<string> SupportedExtensions { get; private set; }
	}
}
