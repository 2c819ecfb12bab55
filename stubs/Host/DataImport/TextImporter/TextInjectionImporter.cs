// The importer add-in of the data import stand-in (Brimerel.DataImport.Utilities): reads a text file of injections
// written by another data system. Lines starting with # are comments; the first other line names the columns
// (Name, Type, Position, Volume, Comment, in any order), the lines after it give one injection each. Columns are
// separated by tabs, semicolons or commas.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Brimerel.DataImport.Utilities;

namespace Brimerel.DataImport.TextImporter
{
	public class TextInjectionImporter : IDataImporter
	{
		public IList<ImportedInjection> Read(string fileName, Action<string> warning)
		{
			var lines = File.ReadAllLines(fileName).Where(l => l.Trim().Length > 0 && !l.TrimStart().StartsWith("#")).ToList();
			if (lines.Count == 0) throw new InvalidDataException(fileName + " holds no column names.");
			var separator = new[] { '\t', ';', ',' }.First(c => lines[0].IndexOf(c) >= 0 || c == ',');
			var columns = lines[0].Split(separator).Select(c => c.Trim().ToLowerInvariant()).ToList();
			if (!columns.Contains("name")) throw new InvalidDataException(fileName + " has no Name column.");
			var injections = new List<ImportedInjection>();
			for (int i = 1; i < lines.Count; i++)
			{
				var cells = lines[i].Split(separator).Select(c => c.Trim()).ToList();
				Func<string, string> cell = column =>
				{
					int index = columns.IndexOf(column);
					return index >= 0 && index < cells.Count && cells[index].Length > 0 ? cells[index] : null;
				};
				if (cell("name") == null)
				{
					warning(string.Format("Line {0}: no name, skipped.", i + 1));
					continue;
				}
				double volume;
				var volumeText = cell("volume");
				bool hasVolume = volumeText != null && double.TryParse(volumeText, NumberStyles.Float, CultureInfo.InvariantCulture, out volume);
				if (volumeText != null && !hasVolume) warning(string.Format("Line {0}: volume \"{1}\" is no number, left empty.", i + 1, volumeText));
				injections.Add(new ImportedInjection
				{
					Name = cell("name"),
					SampleType = cell("type"),
					Position = cell("position"),
					Volume = hasVolume ? double.Parse(volumeText, CultureInfo.InvariantCulture) : (double?)null,
					Comment = cell("comment")
				});
			}
			return injections;
		}
	}
}
