/*
 * Adds the Chromeleon bin folder, and the probing folders derived from it, as search folders for
 * AssemblyResolver.
 */
using System.Collections.Generic;
using Brimerel.Chromeleon.Sdk.Common;

namespace Brimerel.Chromeleon.SdkControls
{
  public static class ModuleInitializer
  {
    public static void Run()
    {
      // Set SDK location
      string chromeleonBinPath = CmSdkScope.GetChromeleonBinPath();
      IEnumerable<string> chromeleonProbingPaths = CmSdkScope.GetChromeleonProbingPaths(chromeleonBinPath);

      AssemblyResolver.AddSearchFolder(chromeleonBinPath);
      AssemblyResolver.AddSearchFolders(chromeleonProbingPaths);
    }
  }
}
