/*
 * Wraps a sheet description collection as an ISheetCollection, creating one Sheet adapter per
 * description and giving each the shared report template. The adapters are built on first use and
 * then kept, so lookups by name, lookups by index and enumeration all see the same Sheet objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Brimerel.Chromeleon.Sdk.Data.Collections
{
    using Dionex.Chromeleon.UserInterface.VisualComponents.ReportDefinition.Collections;

    using Brimerel.Chromeleon.Sdk.Interfaces.Data;
    using Brimerel.Chromeleon.Sdk.Interfaces.Data.Collections;

    using Brimerel.Chromeleon.Sdk.Common;

    internal class SheetCollection : AdapterItem<ISheetDescriptionCollection>, ISheetCollection
    {
        private IReportTemplate m_ReportTemplate;
        private List<ISheet> m_CachedList;

        public SheetCollection(ISheetDescriptionCollection adaptee, IReportTemplate reportTemplate)
            : base(adaptee)
        {
            m_ReportTemplate = reportTemplate;
        }

        #region ISheetCollection Members

        public ISheet this[string name]
        {
            get
            {
                // Matching uses case-sensitive ordinal comparison. It returns null when no sheet
                // has that name, and when names repeat, the first in list order wins.
                return CachedList.FirstOrDefault(item => string.Equals(name, item.Name));
            }
        }

        public ISheet this[int index]
        {
            // An index outside 0 to Count-1 throws from the underlying List.
            get { return CachedList[index]; }
        }

        #endregion
        #region Private members

        private List<ISheet> CachedList
        {
            get
            {
                // The list is filled once and never cleared in this class, so later changes to the
                // adaptee collection are not reflected.
                if (m_CachedList == null)
                {
                    m_CachedList = new List<ISheet>();

                    foreach (var item in Adaptee)
                    {
                        m_CachedList.Add(new Sheet(item, m_ReportTemplate));
                    }
                }
                return m_CachedList;
            }
        }

        #endregion

        #region IEnumerable<ISheet> Members

        public IEnumerator<ISheet> GetEnumerator()
        {
            return CachedList.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return CachedList.GetEnumerator();
        }

        #endregion
    }
}
