namespace Brimerel.Chromeleon.Sdk.Common
{
  using System;
  using System.Collections.Concurrent;
  using System.Collections.Generic;
  using System.Linq;
  using System.Threading;
  using Autofac;

  /// <summary>
  /// Wraps an Autofac container; listed types resolve from a lifetime scope per thread, all others
  /// from the root container.
  /// </summary>
  internal class ServiceResolver : IServiceResolver
  {
    private readonly IList<Type> m_TypesWithThreadLocalScope;

    /// <summary>
    /// Root dependecy injection container.
    /// </summary>
    private readonly IContainer m_Container;

    private readonly object m_ServicesSync = new object();

    /// <summary>
    /// The life time scope container for dependency injection is finished use dispose.
    /// As soon as no object has any reference on it, use the Dispose method or use
    /// the <code>using</code> specifier.
    /// Every LifetimeScope per thread container was constructed from root container m_Container.
    /// </summary>
    private readonly ConcurrentDictionary<Thread, ILifetimeScope> m_LifetimeScopePerThread =
      new ConcurrentDictionary<Thread, ILifetimeScope>();

    public ServiceResolver(ContainerBuilder containerBuilder, Action<ICmServiceRegistration> serviceRegistrationAction, IList<Type> typesWithThreadLocalScope)
    {
      m_TypesWithThreadLocalScope = typesWithThreadLocalScope;

      // Registrations must be added before Build, because an Autofac builder cannot be changed
      // afterwards.
      if (serviceRegistrationAction != null)
      {
        var registration = new ServiceRegistration(containerBuilder);
        serviceRegistrationAction(registration);
      }

      m_Container = containerBuilder.Build();
    }

    public T GetService<T>() where T : class
    {
      lock (m_ServicesSync)
      {
        // TryResolve leaves the result null for an unregistered type instead of throwing.
        GetLifeTimeScopeFor<T>().TryResolve(out T serviceImplementation);

        return serviceImplementation;
      }
    }

    private ILifetimeScope GetLifeTimeScopeFor<T>()
    {
      // A thread's scope is created on its first request and kept, keyed by the Thread object,
      // until disposal.
      return m_TypesWithThreadLocalScope.Contains(typeof(T))
        ? m_LifetimeScopePerThread.GetOrAdd(Thread.CurrentThread, thr => m_Container.BeginLifetimeScope())
        : m_Container;
    }

    #region IDisposable Support

    bool disposedValue = false;

    protected virtual void Dispose(bool disposing)
    {
      if (!disposedValue)
      {
        if (disposing)
        {
          // dispose managed state (managed objects).
          m_Container.Dispose();
          m_LifetimeScopePerThread.Clear();
        }

        disposedValue = true;
      }
    }

    // This code added to correctly implement the disposable pattern.
    public void Dispose()
    {
      Dispose(true);
    }

    #endregion

    /// <summary>
    /// Exposes only singleton registration to setup actions.
    /// </summary>
    internal class ServiceRegistration : ICmServiceRegistration
    {
      private readonly ContainerBuilder m_ContainerBuilder;

      public ServiceRegistration(ContainerBuilder containerBuilder)
      {
        m_ContainerBuilder = containerBuilder;
      }

      public void RegisterSingleton<T>(T impl) where T : class
      {
        m_ContainerBuilder.RegisterInstance(impl).As<T>().SingleInstance();
      }

      /// <summary>
      /// One shared instance serves both T1 and T2.
      /// </summary>
      public void RegisterSingleton<T1, T2, Timpl>() where Timpl : T1, T2
      {
        m_ContainerBuilder.RegisterType<Timpl>().As<T1>().As<T2>().SingleInstance();
      }
    }
  }
}
