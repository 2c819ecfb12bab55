/*
 * CmSdkScope resolves one when it registers and answers GetServiceFromCmScope through it.
 */
namespace Brimerel.Chromeleon.Sdk.Common
{
  using System;

  internal interface ICmServiceLocatorScope : IDisposable
  {
    #region Methods

    T GetService<T>() where T : class;

    #endregion
  }
}
