using System;
using System.Collections.Concurrent;

namespace Brimerel.Chromeleon.Sdk.Common
{
    /// <summary>
    /// Representation of a service locator scope.
    /// </summary>
    internal interface ICmServiceLocatorScope : IDisposable
    {
        /// <summary>
        /// Adds a service.
        /// </summary>
        /// <param name="serviceType">Type of service to add.</param>
        /// <param name="implementation">The implementing type.</param>
        void AddService<T>(Type serviceType, T implementation);

        /// <summary>
        /// Gets a service of the specified type.
        /// </summary>
        T GetService<T>();

        /// <summary>
        /// Eject a service of the specified type.
        /// </summary>
        void EjectService<T>();
    }
}
