/*
 * ServiceResolver's nested ServiceRegistration implements both methods as Autofac single-instance
 * registrations before the container is built.
 */
namespace Brimerel.Chromeleon.Sdk.Common
{
  internal interface ICmServiceRegistration
  {
    #region Methods

    void RegisterSingleton<T>(T impl) where T : class;

    void RegisterSingleton<T1, T2, Timpl>() where Timpl : T1, T2;

    #endregion
  }
}
