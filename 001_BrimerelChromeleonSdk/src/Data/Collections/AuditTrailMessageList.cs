/*
 * Exposes a Chromeleon audit trail message list as a read-only list of IAuditTrailMessage,
 * wrapping each adaptee message in an AuditTrailMessage. Every member goes through CachedList,
 * which extends the wrapper cache whenever the adaptee's count has moved since the last read. Once
 * a wrapper is built for an index, later calls return that same instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;

namespace Brimerel.Chromeleon.Sdk.Data.Collections
{
    /// <summary>
    /// Represents a custom Chromeleon 7 collection containing AuditTrailMessages.
    /// </summary>
    internal class AuditTrailMessageList : AdapterItem<Dionex.Chromeleon.Data.AuditTrailMessageList>, Interfaces.Common.Collections.IReadOnlyList<IAuditTrailMessage>
    {
        #region Member Variables

        /// <summary>
        /// Adaptee count seen at the last refresh; it starts at 0, so an empty adaptee leaves the
        /// cache empty without entering the loop.
        /// </summary>
        private int m_AdapteeItemCount;
        private List<IAuditTrailMessage> m_CachedList;

        #endregion Member Variables

        #region Ctor

        public AuditTrailMessageList(Dionex.Chromeleon.Data.AuditTrailMessageList adaptee) : base(adaptee)
        {
        }

        #endregion Ctor

        #region Private implementation

        private List<IAuditTrailMessage> CachedList
        {
            get
            {
                if (m_CachedList == null)
                    m_CachedList = new List<IAuditTrailMessage>();

                // Only indices from the current cache size up to the adaptee count are wrapped;
                // for example, with 3 cached wrappers and an adaptee now holding 5 messages,
                // indices 3 and 4 are wrapped and appended.
                if (m_AdapteeItemCount != Adaptee.Count)
                {
                    m_AdapteeItemCount = Adaptee.Count;
                    int Start = m_CachedList.Count;

                    for (int i = Start; i < Adaptee.Count; i++)
                    {
                        AuditTrailMessage message = new AuditTrailMessage(Adaptee[i]);
                        m_CachedList.Add(message);
                    }
                }

                return m_CachedList;
            }
        }

        #endregion Private implementation

        #region IReadOnlyList<IAuditTrailMessage> Members

        public int IndexOf(IAuditTrailMessage item)
        {
            return CachedList.IndexOf(item);
        }

        public bool Contains(IAuditTrailMessage item)
        {
            return CachedList.Contains(item);
        }

        public IAuditTrailMessage this[int index]
        {
            get
            {
                // Out-of-range indices, including negative ones, return null instead of throwing.
                if (index < 0 || index >= CachedList.Count)
                    return null;
                else
                    return CachedList[index];
            }
        }

        public int Count
        {
            get { return CachedList.Count; }
        }

        #endregion

        #region IEnumerable<IAuditTrailMessage> Members

        public System.Collections.Generic.IEnumerator<IAuditTrailMessage> GetEnumerator()
        {
            return CachedList.GetEnumerator();
        }

        #endregion

        #region IEnumerable Members

        IEnumerator IEnumerable.GetEnumerator()
        {
            return CachedList.GetEnumerator();
        }

        #endregion
    }

}
