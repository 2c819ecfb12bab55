using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using log4net;

namespace Brimerel.Chromeleon.Sdk.Common
{
    /// <summary>
    /// Resolver class that subscribes to the CurrentDomain.AssemblyResolve event that is implicitly executed by the Fusion Assembly Binder when an assembly couldn't be loaded.
    /// </summary>
    /// <remarks>
    /// <paragraph>
    /// If an assembly couldn't be loaded by probing by the CLR, the Fusion Assembly Binder fires an AssemblyResolve event.
    /// </paragraph>
    /// <paragraph>
    /// So this resolver catches the event and tries to find the missing assembly with its registered search folders. 
    /// </paragraph>
    /// </remarks>
    internal static class AssemblyResolver
    {
        /// <summary>
        /// Created on first use, so the static constructor does not need a logger.
        /// </summary>
        private static ILog s_Logger;

        /// <summary>
        /// Guarded by locking the set itself; the resolve handler and both Add methods share this
        /// lock.
        /// </summary>
        private static readonly HashSet<string> s_SearchFolders;

        private static ILog Logger
        {
            get
            {
                return s_Logger ?? (s_Logger = LogManager.GetLogger(typeof(AssemblyResolver)));
            }
        }

        static AssemblyResolver()
        {
            s_SearchFolders = new HashSet<string>();           
            // Subscribed once per AppDomain, when the type is first used, and never removed.
            AppDomain.CurrentDomain.AssemblyResolve += OnCurrentDomainAssemblyResolve;
        }

        private static Assembly OnCurrentDomainAssemblyResolve(object sender, ResolveEventArgs args)
        {
            lock (s_SearchFolders)
            {
                // Quote: http://msdn.microsoft.com/de-de/library/system.appdomain.assemblyresolve.aspx
                //
                // Namespace: System
                //
                // Assembly: mscorlib (in mscorlib.dll) 
                //
                // Syntax:
                // public event ResolveEventHandler AssemblyResolve
                // 
                // Remarks:
                // Assemblies that cannot be resolved are attempted to be loaded as culture-specific assemblies. If 
                // the assembly's culture cannot be determined from its name, all other culture-specific assemblies 
                // in the target directories are enumerated in an attempt to load it. A probing path from 
                // AppDomainSetup.PrivateBinPath through AppDomainSetup.PrivateBinPath plus text file name will be 
                // attempted for each option. Only string comparison is done with respect to culture name, i.e., 
                // there is no attempt to "normalize" the culture name. In other words, if you specify "en_us" as 
                // your requested resource culture, a satellite assembly dependency on "en-US" will not resolve. 
                // The binder will try to resolve the assembly by its simple name and requested version. Thus, if 
                // you have two satellite assemblies of the same name but each expecting a different version of 
                // dependency, you will need your own resolver to successfully load the dependencies.
                
                string[] parts = args.Name.Split(',');
                string assemblyName = parts[0];

                // Never attempt to load resources 
                if (parts.Length >= 3)
                {
                    // The third field keeps its leading space (" Culture=..."), which is why
                    // EndsWith is used instead of an exact comparison.
                    string culture = parts[2];
                    // Culture-specific resource assemblies get null so the runtime handles them
                    // itself; neutral ones are still probed.
                    if (assemblyName.EndsWith(".resources") 
                        && !culture.EndsWith("neutral"))
                    {
                        return null;
                    }
                }

                string[] extensions = {".dll", ".exe"};
                // Every folder is tried with ".dll" before any folder is tried with ".exe"; the
                // set's enumeration order decides which folder wins.
                foreach(string extension in extensions)
                {
                    foreach(string folder in s_SearchFolders)
                    {
                        Assembly assembly = TryLoadAssemblyFromPath(folder, assemblyName + extension);

                        if (assembly != null)
                        {
                            return assembly;
                        }
                    }
                }

                // Reached only when no folder had a loadable file; returning null lets the runtime
                // report its usual load failure.
                Logger.InfoFormat("Failed to load assembly: {0}", args.Name);

                return null;
            }
        }

        private static Assembly TryLoadAssemblyFromPath(string folder, string assemblyName)
        {
            try
            {
                string path = Path.Combine(folder, assemblyName);
                Logger.InfoFormat("Try to load from probing path: {0}...", path);
                // A missing or unloadable file throws; the throw is caught below and treated as
                // not found in this folder.
                Assembly assembly = Assembly.LoadFrom(path);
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
        /// Null, empty or nonexistent folders are ignored without error; the set drops duplicates.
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
            // Each folder is checked and added on its own, so one bad entry does not stop the
            // rest; a null collection throws.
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
