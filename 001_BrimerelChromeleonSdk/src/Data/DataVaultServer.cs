/*
 * Wraps a Chromeleon data source host as the top-level data vault server. It reports the host's
 * names, org unit and local-host flag, and it lists the host's data sources as data vaults through
 * a list that is only weakly cached.
 */
using Dionex.Chromeleon.Data;

using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Data.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;

namespace Brimerel.Chromeleon.Sdk.Data
{
    internal class DataVaultServer : ParentItem<IDataSourceHost>, IDataVaultServer
    {
        private WeakReference<IReadOnlyList<IDataVault>> m_DataSourcesAdapter;

        public DataVaultServer(IDataSourceHost adaptee)
        {
            Initialize(adaptee);
        }

        /// <summary>
        /// The server sits at the top of the hierarchy, so it never has a parent.
        /// </summary>
        public override Interfaces.Data.IParentItem Parent
        {
            get 
            {
                return null;
            }
        }

        /// <summary>
        /// Dropping the weak reference makes the next read of DataVaults build a new list from the
        /// current data sources.
        /// </summary>
        protected override void ResetAdapters()
        {
            base.ResetAdapters();
            m_DataSourcesAdapter = null;
        }

        public System.Collections.Generic.IEnumerable<string> AlternativeNames
        {
            get
            {
                return Adaptee.AlternativeNames;
            }
        }

        public IReadOnlyList<IDataVault> DataVaults
        {
            get
            {
                // The target is read into a local so it stays strongly held until it is returned.
                IReadOnlyList<IDataVault> dataVaults = null;
                if (m_DataSourcesAdapter != null &&
                    m_DataSourcesAdapter.IsAlive)
                {
                    dataVaults = m_DataSourcesAdapter.Target;
                }

                if (dataVaults == null)
                {
                    // The list is rebuilt when nothing was cached or the cached list has been
                    // collected. Only a weak reference is kept, so the list can be freed once no
                    // caller holds it.
                    dataVaults = new ReadOnlyItemList<IDataSourceList, IDataSource, IDataVault>(Adaptee.DataSources);
                    m_DataSourcesAdapter =
                        new WeakReference<IReadOnlyList<IDataVault>>(dataVaults);
                }

                return dataVaults;
            }
        }
        
        public string OrgUnit
        {
            get
            {
                return Adaptee.OrgUnit;
            }
        }

        public bool IsLocalHost 
        {
            get
            {
                return Adaptee.IsLocalHost;
            }
        }
    }
}
