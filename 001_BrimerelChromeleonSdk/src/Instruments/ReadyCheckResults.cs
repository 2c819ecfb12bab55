/*
 * Wraps a Chromeleon ready check result set as IReadyCheckResults. The first read of Items builds
 * one ReadyCheckResultItem per adaptee item, and later reads return that same list.
 * StartedSequenceQueue is read from the adaptee on each access.
 */
namespace Brimerel.Chromeleon.Sdk.Instruments
{
    using System;
    using System.Collections.Generic;
    using Brimerel.Chromeleon.Sdk.Common;
    using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
    using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Common;

    internal class ReadyCheckResults : AdapterItem<Dionex.Chromeleon.Instruments.Server.ReadyCheckResults>, IReadyCheckResults
    {
        public ReadyCheckResults( Dionex.Chromeleon.Instruments.Server.ReadyCheckResults adaptee )
        : base( adaptee )
        {
        }

        /// <summary>
        /// Stays null until the first read; after that, later changes to Adaptee.Items do not show
        /// up in Items.
        /// </summary>
        private List<IReadyCheckResultItem> m_CachedList = null;

        private IEnumerable<IReadyCheckResultItem> CachedList
        {
            get
            {
                if( m_CachedList == null )
                {
                    m_CachedList = new List<IReadyCheckResultItem>();
                    // An empty Items yields an empty but non-null list, which is kept, so the
                    // adaptee is not enumerated again.
                    foreach( var item in Adaptee.Items )
                    {
                        m_CachedList.Add( new Brimerel.Chromeleon.Sdk.Instruments.ReadyCheckResultItem( item ) );
                    }
                }
                return m_CachedList;
            }
        }

        public IEnumerable<IReadyCheckResultItem> Items
        {
            get
            {
                return CachedList;
            }
        }

        public Boolean StartedSequenceQueue
        {
            get
            {
                return Adaptee.StartedSequenceQueue;
            }
        }
    }
}
