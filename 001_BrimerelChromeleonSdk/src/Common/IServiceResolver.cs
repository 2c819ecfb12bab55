/*
 * ServiceResolver implements this over Autofac; its GetService returns null for unregistered
 * types.
 */
namespace Brimerel.Chromeleon.Sdk.Common
{
  using System;

  internal interface IServiceResolver : IDisposable
  {
    #region methods

    T GetService<T>() where T : class;

    #endregion
  }
}
