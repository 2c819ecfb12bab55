/*
 * Holds the registration callback that CmSdkScope passes, via reflection, to the bootstrap type's
 * PrepareService method.
 */
namespace Brimerel.Chromeleon.Sdk.Common
{
  using System;

  /// <summary>
  /// Internal type used to initialize cm-services
  /// </summary>
  internal class CmServiceSetup
  {
    public CmServiceSetup(Action<ICmServiceRegistration> cmServiceRegistration)
    {
      // A null callback is rejected here, so CmServiceRegistration is never null once constructed.
      if (cmServiceRegistration == null)
      {
        throw new ArgumentNullException("cmServiceRegistration");
      }

      CmServiceRegistration = cmServiceRegistration;
    }

    internal Action<ICmServiceRegistration> CmServiceRegistration { get; private set; }
  }
}
