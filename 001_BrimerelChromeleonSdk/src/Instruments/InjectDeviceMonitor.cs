/*
 * Watches one inject device and reports through a callback when its sampler rack positions appear,
 * disappear or change. Assigning InjectDevice looks up the device's tray description property,
 * moves the change subscription to that property's online value, and compares whether any rack
 * positions exist now against the stored m_HasPositions flag. Later updates of the bound value run
 * the same comparison in the change handler, which also compares the raw description text to catch
 * edits. Positions come from the cached tray description when such a property exists, otherwise
 * from the device's position property. Dispose unsubscribes the handler and drops the callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Dionex.Chromeleon.Common.Symbols.Helper;
using Dionex.Chromeleon.Common.Symbols.Interfaces;
using Dionex.Common.LogicUtil.TrayLayout;

using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using TrayRackPosition = Dionex.Common.LogicUtil.TrayLayout.RackPosition;

namespace Brimerel.Chromeleon.Sdk.Instruments
{
    internal class InjectDeviceMonitor : IDisposable
    {
        private readonly string m_Path;
        /// <summary>
        /// Invoked for every Added, Removed and Changed event; set to null on dispose.
        /// </summary>
        private Action<SamplerPositionsChangedEventArgs> m_CallBack;
        private IDevice m_InjectDevice;
        private bool m_IsDisposed;
        private IProperty m_TrayDescriptionProperty;
        /// <summary>
        /// Last read tray description text, used both to compute positions while a property exists
        /// and to detect text edits in the change handler.
        /// </summary>
        private string m_TrayDescription;
        /// <summary>
        /// Whether the last evaluation found at least one rack position; Added and Removed fire
        /// only when this flips.
        /// </summary>
        private bool m_HasPositions;

        public InjectDeviceMonitor(string path, Action<SamplerPositionsChangedEventArgs> callBack)
        {
            // Rejected up front because every event path invokes the callback without a null
            // check.
            if (callBack == null)
            {
                throw new ArgumentNullException(nameof(callBack));
            }

            m_Path = path;
            m_CallBack = callBack;
        }

        public IDevice InjectDevice
        {
            get { return m_InjectDevice; }
            set
            {
                if (m_InjectDevice != value)
                {
                    if (value != null)
                    {
                        // Stored before the property lookup because GetRackPositions falls back to
                        // m_InjectDevice when the device has no tray description property.
                        m_InjectDevice = value;
                        // When this differs from the current property, assigning it also reads the
                        // new description into m_TrayDescription, so the position check on the
                        // next line sees the new device's value.
                        TrayDescriptionProperty = GenericSampler.GetTrayDescriptionProperty(m_InjectDevice);
                        var hasPositions = GetRackPositions().Any();

                        // Example: old device had no positions, new one has some gives Added; both
                        // have positions gives Changed even if the layouts match; neither has any
                        // gives no event.
                        if (hasPositions != m_HasPositions)
                        {
                            var changeType = (hasPositions
                                    ? SamplerPositionsChangeType.Added
                                    : SamplerPositionsChangeType.Removed);
                            m_CallBack(new SamplerPositionsChangedEventArgs(m_InjectDevice.Name, changeType));
                        }
                        else if (hasPositions)
                        {
                            m_CallBack(new SamplerPositionsChangedEventArgs(m_InjectDevice.Name,
                                SamplerPositionsChangeType.Changed));
                        }

                        m_HasPositions = hasPositions;
                    }
                    else
                    {
                        // Detaches the handler from the old device's property.
                        TrayDescriptionProperty = null;
                        // Removed is reported under the old device's name, so this runs before the
                        // field is cleared, and only if that device had reported positions.
                        if (m_HasPositions && m_InjectDevice != null)
                        {
                            m_CallBack(new SamplerPositionsChangedEventArgs(m_InjectDevice.Name,
                                SamplerPositionsChangeType.Removed));
                        }
                        m_InjectDevice = value;
                        m_HasPositions = false;
                    }
                }
            }
        }

        public IProperty TrayDescriptionProperty
        {
            get { return m_TrayDescriptionProperty; }
            set
            {
                // Assigning the same instance does nothing, which keeps the handler from being
                // subscribed twice.
                if (m_TrayDescriptionProperty != value)
                {
                    // Detaching first removes the handler from the old property before the field
                    // points at the new one.
                    DetachProperty();
                    m_TrayDescriptionProperty = value;
                    AttachProperty();
                }
            }
        }

        private void DetachProperty()
        {
            if (m_TrayDescriptionProperty != null)
            {
                m_TrayDescriptionProperty.OnlineSymbolValue.PropertyChanged -= OnOnlineSymbolValuePropertyChanged;
            }
        }

        private void AttachProperty()
        {
            if (m_TrayDescriptionProperty != null)
            {
                m_TrayDescription = GetTrayDescription(m_TrayDescriptionProperty);
                m_TrayDescriptionProperty.OnlineSymbolValue.PropertyChanged += OnOnlineSymbolValuePropertyChanged;
            }
        }

        private void OnOnlineSymbolValuePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Notifications for other property names are ignored.
            if ((e.PropertyName == "BindingValue") && (m_TrayDescriptionProperty != null))
            {
                var trayDescription = GetTrayDescription(m_TrayDescriptionProperty);
                var hasPositions = GetRackPositions(trayDescription).Any();

                if (hasPositions != m_HasPositions)
                {
                    var changeType = (hasPositions
                        ? SamplerPositionsChangeType.Added
                        : SamplerPositionsChangeType.Removed);

                    // m_HasPositions is updated only here; in the other branches it already equals
                    // hasPositions.
                    m_CallBack(new SamplerPositionsChangedEventArgs(m_InjectDevice.Name,
                        changeType));
                    m_HasPositions = hasPositions;
                }
                else if (hasPositions)
                {
                    // Ordinal text comparison: a description rewritten to different text is
                    // reported as Changed, while an identical string raises nothing.
                    if (!m_TrayDescription.Equals(trayDescription, StringComparison.Ordinal))
                    {
                        m_CallBack(new SamplerPositionsChangedEventArgs(m_InjectDevice.Name,
                            SamplerPositionsChangeType.Changed));
                    }
                }

                // Cached after the comparison so the next notification compares against this
                // value.
                m_TrayDescription = trayDescription;
            }
        }

        private static string GetTrayDescription(IProperty property)
        {
            // Yields null when there is no online value or its binding value is not a string.
            return property.OnlineSymbolValue?.BindingValue as string;
        }

        private static IEnumerable<TrayRackPosition> GetRackPositions(string trayDescription)
        {
            // Null or empty text yields no positions without building a RackDescription; otherwise
            // the RackDescription itself is enumerated as the positions.
            return string.IsNullOrEmpty(trayDescription)
                ? Enumerable.Empty<TrayRackPosition>()
                : new RackDescription(trayDescription);
        }

        private IEnumerable<TrayRackPosition> GetRackPositions()
        {
            // Having a tray description property decides the source: the cached text, otherwise
            // the device's position property, otherwise nothing.
            if (TrayDescriptionProperty != null)
            {
                return GetRackPositions(m_TrayDescription);
            }

            return m_InjectDevice != null
                ? GenericSampler.GetRackPositionsFromPositionProperty(m_InjectDevice)
                : Enumerable.Empty<TrayRackPosition>();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls do nothing, and the disposing == false path releases nothing.
            if (disposing && !m_IsDisposed)
            {
                DetachProperty();
                m_CallBack = null;
                m_IsDisposed = true;
            }
        }
    }
}
