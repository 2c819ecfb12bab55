/*
 * Keeps one InjectDeviceMonitor per inject device found in a symbol table and forwards all their
 * position events to a single callback. Each assignment of a different SymbolTable reconciles the
 * monitors: known device paths get the new device object, new paths get a fresh monitor, and paths
 * no longer present are cleared and disposed. Dispose disposes every monitor and drops the
 * callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Dionex.Chromeleon.Common.Symbols.Helper;
using Dionex.Chromeleon.Common.Symbols.Interfaces;
using Dionex.Common.LogicUtil.TrayLayout;

using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;

namespace Brimerel.Chromeleon.Sdk.Instruments
{
    internal class InjectPositionsMonitor : IDisposable
    {
        private Action<SamplerPositionsChangedEventArgs> m_CallBack;
        private bool m_IsDisposed;
        private ISymbolTable m_SymbolTable;
        /// <summary>
        /// Keyed by device path, so a device whose path survives a table change keeps its monitor,
        /// and its events compare against the previous device's state.
        /// </summary>
        private IDictionary<string, InjectDeviceMonitor> m_RackMonitors;

        public InjectPositionsMonitor(ISymbolTable symbols,
            Action<SamplerPositionsChangedEventArgs> callBack)
        {
            if (callBack == null)
            {
                throw new ArgumentNullException(nameof(callBack));
            }

            m_CallBack = callBack;
            // Created before the SymbolTable assignment because that setter runs UpdateMonitors;
            // with null symbols the setter sees no change and builds nothing.
            m_RackMonitors = new Dictionary<string, InjectDeviceMonitor>();
            SymbolTable = symbols;
        }

        public ISymbolTable SymbolTable
        {
            get { return m_SymbolTable; }
            set
            {
                if (m_SymbolTable != value)
                {
                    m_SymbolTable = value;
                    UpdateMonitors();
                }
            }
        }

        private void UpdateMonitors()
        {
            // A null table yields no devices, so every existing monitor ends up removed.
            var monitored = GetInjectDevices(m_SymbolTable);
            // Snapshot of current paths; paths seen below are struck off and the leftovers are
            // removed, and the copy lets the second loop change the dictionary.
            var removed = m_RackMonitors.Keys.ToList();

            foreach (var device in monitored)
            {
                var path = device.Path;
                InjectDeviceMonitor monitor;

                if (m_RackMonitors.TryGetValue(path, out monitor))
                {
                    monitor.InjectDevice = device;
                    removed.Remove(path);
                }
                else
                {
                    // Added to the dictionary before the device is assigned, since that assignment
                    // can already raise Added.
                    monitor = new InjectDeviceMonitor(path, OnInjectDeviceMonitorRackPositionChanged);
                    m_RackMonitors.Add(path, monitor);
                    monitor.InjectDevice = device;
                }
            }

            foreach (var path in removed)
            {
                InjectDeviceMonitor monitor;
                if (m_RackMonitors.TryGetValue(path, out monitor))
                {
                    m_RackMonitors.Remove(path);
                    // Clearing the device first raises Removed if it had positions; Dispose then
                    // detaches the property handler.
                    monitor.InjectDevice = null;
                    monitor.Dispose();
                }
            }
        }

        private void OnInjectDeviceMonitorRackPositionChanged(SamplerPositionsChangedEventArgs args)
        {
            m_CallBack(args);
        }

        private static IEnumerable<IDevice> GetInjectDevices(ISymbolTable symbols)
        {
            return symbols == null ? Enumerable.Empty<IDevice>() : DeviceHelper.GetInjectDevices(symbols);
        }

        public void Dispose()
        {
           Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing && !m_IsDisposed)
            {
                foreach (var monitor in m_RackMonitors.Values)
                {
                    // Monitors are disposed without clearing their devices, so no Removed events
                    // are raised here.
                    monitor.Dispose();
                }
                m_CallBack = null;
                m_IsDisposed = true;
            }
        }
    }
}
