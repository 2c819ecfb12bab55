// Stand-in for the host's data import utilities (Brimerel.DataImport.Utilities): the Mono.Addins add-in root whose
// extension point the importer add-ins extend, and the importers found there. Each importer add-in names its importer
// type, a display name and the file extensions it reads (see TextImporter/TextImporter.addin.xml).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mono.Addins;
using Brimerel.DataImport.Utilities;

[assembly: AddinRoot("Utilities", "1.0", Namespace = "Brimerel.DataImport")]
[assembly: ExtensionPoint(ImportAddinManager.ImportersPath, NodeType = typeof(ImporterNode))]

namespace Brimerel.DataImport.Utilities
{
	/// <summary>An importer of a file of another data system: reads the injections the file holds.</summary>
	public interface IDataImporter
	{
		/// <summary>The injections of the file; warning takes what the importer skipped or guessed.</summary>
		IList<ImportedInjection> Read(string fileName, Action<string> warning);
	}

	/// <summary>One injection read from a file of another data system.</summary>
	public class ImportedInjection
	{
		public string Name { get; set; }
		public string SampleType { get; set; }
		public string Position { get; set; }
		public double? Volume { get; set; }
		public string Comment { get; set; }
	}

	public interface IImportPluginInfo
	{
		string Name { get; }
		IEnumerable<string> Extensions { get; }
		bool CanImport(string fileName);
	}

	/// <summary>An importer as an add-in declares it: &lt;Importer type="..." name="..." extensions=".txt .csv"/&gt;.</summary>
	[ExtensionNode("Importer")]
	public class ImporterNode : TypeExtensionNode, IImportPluginInfo
	{
		[NodeAttribute("name", true)]
		private string m_Name;

		[NodeAttribute("extensions", true)]
		private string m_Extensions;

		public string Name { get { return m_Name; } }

		public IEnumerable<string> Extensions
		{
			get { return m_Extensions.Split(new[] { ' ', ';', ',' }, StringSplitOptions.RemoveEmptyEntries); }
		}

		public bool CanImport(string fileName)
		{
			return File.Exists(fileName) && Extensions.Contains(System.IO.Path.GetExtension(fileName), StringComparer.OrdinalIgnoreCase);
		}

		internal IDataImporter CreateImporter()
		{
			return (IDataImporter)CreateInstance(typeof(IDataImporter));
		}
	}

	/// <summary>The importers of the add-ins that Mono.Addins' registry knows.</summary>
	public class ImportAddinManager
	{
		public const string ImportersPath = "/Brimerel/DataImport/Importers";

		public IEnumerable<IImportPluginInfo> GetImportPlugins()
		{
			return AddinManager.GetExtensionNodes(ImportersPath).Cast<ImporterNode>().ToList();
		}
	}
}
