/*
 * Loads assemblies that the runtime cannot find by itself, by probing a shared set of registered
 * folders. The static constructor subscribes the handler to AppDomain.AssemblyResolve, and it runs
 * on the first use of the class. So the first AddSearchFolder or AddSearchFolders call both
 * installs the handler and adds folders. Registration and lookup lock the same HashSet, so folders
 * added from other threads are never seen half-written during a probe.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using log4net;

namespace Brimerel.Chromeleon.Sdk.Common
{
	internal static class AssemblyResolver
	{
		private static ILog s_Logger;
		private static readonly HashSet<string> s_SearchFolders;

		private static ILog Logger
		{
			get { return s_Logger ?? (s_Logger = LogManager.GetLogger(typeof (AssemblyResolver))); }
		}

		static AssemblyResolver()
		{
			s_SearchFolders = new HashSet<string>();

			AppDomain.CurrentDomain.AssemblyResolve += OnCurrentDomainAssemblyResolve;
		}

		/// <summary>
		/// Takes the simple name from the display name and returns null for satellite resource
		/// assemblies with a specific culture. It then returns the first assembly that loads from
		/// any folder, or null so that the runtime reports the failure.
		/// </summary>
		private static Assembly OnCurrentDomainAssemblyResolve(object sender, ResolveEventArgs args)
		{
			lock (s_SearchFolders)
			{
				var tokens = args.Name.Split(',');
				var assemblyName = tokens[0];
				if (tokens.Length >= 3)
				{
					var cultureToken = tokens[2];
					if (assemblyName.EndsWith(".resources") && !cultureToken.EndsWith("neutral"))
					{
						// we are not able to resolve culture specific assemblies
						return null;
					}
				}

				// Every folder is tried with ".dll" before any folder is tried with ".exe".
				foreach (var extension in new[] {".dll", ".exe"})
				{
					foreach (var folder in s_SearchFolders)
					{
						var assembly = TryLoadAssemblyFromPath(folder, assemblyName + extension);
						if (assembly != null)
						{
							return assembly;
						}
					}
				}

				Logger.InfoFormat("Failed to load assembly: {0}", args.Name);
				return null;
			}
		}

		/// <summary>
		/// Any exception from building the path or from Assembly.LoadFrom, such as a missing file
		/// or a bad image, is logged at Info level and turned into null, so the caller moves on to
		/// the next candidate.
		/// </summary>
		private static Assembly TryLoadAssemblyFromPath(string folder, string assemblyName)
		{
			try
			{
				var probingPath = Path.Combine(folder, assemblyName);
				Logger.InfoFormat("Try to load from probing path: {0}...", probingPath);
				var assembly = Assembly.LoadFrom(probingPath);
				Logger.InfoFormat("Assembly loaded: {0}", assembly.FullName);
				return assembly;
			}
			catch (Exception exc)
			{
				Logger.Info("Failed to load assembly", exc);
			}

			return null;
		}

		/// <summary>
		/// Null, empty or missing folders are ignored, and a folder added twice is kept once by the
		/// set.
		/// </summary>
		public static void AddSearchFolder(string folder)
		{
			if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
			{
				lock (s_SearchFolders)
				{
					s_SearchFolders.Add(folder);
				}
			}
		}

		public static void AddSearchFolders(IEnumerable<string> folders)
		{
			foreach (var folder in folders)
			{
				if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
				{
					lock (s_SearchFolders)
					{
						s_SearchFolders.Add(folder);
					}
				}
			}
		}
	}
}
