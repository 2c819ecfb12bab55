/*
 * Provides a mutable IList<IStep> over a script node collection. Reads and index checks use
 * AdapterList. Insert, RemoveAt, Add and the indexer setter delegate to the ElementCollection
 * helpers. Remove and Clear act on the underlying nodes directly, inside a script action.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using ICmSyntaxNode = Dionex.Chromeleon.InstrumentMethod.Interfaces.ISyntaxNode;
using ICmSyntaxNodeCollection = Dionex.Chromeleon.InstrumentMethod.Interfaces.ISyntaxNodeCollection;

namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodScript
{
    internal class StepList : ElementCollection, IList<IStep>
    {
        public StepList(ScriptContext context, ICmSyntaxNodeCollection adaptee)
            : base(context, adaptee)
        {
        }
        #region IList<IStep> implementation

        public int IndexOf(IStep item)
        {
            return AdapterList.IndexOf(item);
        }

        public void Insert(int index, IStep item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            // Insert uses the collection's insert-index rule, not the element-index check that
            // RemoveAt and the indexer use.
            if (!IsValidInsertIndex(index))
            {
                throw new IndexOutOfRangeException();
            }
            InsertElement(index, item);
        }

        public void RemoveAt(int index)
        {
            if (!AdapterList.IsValidIndex(index))
            {
                throw new IndexOutOfRangeException();
            }
            RemoveElementAt(index);
        }

        public IStep this[int index]
        {
            get
            {
                if (!AdapterList.IsValidIndex(index))
                {
                    throw new IndexOutOfRangeException();
                }
                // ElementAt walks the IStep-filtered sequence up to the position, so the cost
                // grows with the index.
                return AdapterList.OfType<IStep>().ElementAt(index);
            }
            set
            {
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }
                if (!AdapterList.IsValidIndex(index))
                {
                    throw new IndexOutOfRangeException();
                }
                // Replacement removes first and then inserts at the same index. Inserting first
                // would shift the old element to index + 1, and the removal would then hit the new
                // element instead.
                RemoveElementAt(index);
                InsertElement(index, value);
            }
        }

        #endregion

        #region ICollection<IStep> implementation

        public void Add(IStep item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            AddElement(item);
        }

        public void Clear()
        {
            // All removals happen within a single script action.
            PerformScriptAction(RemoveAll);
        }

        public bool Contains(IStep item)
        {
            return AdapterList.Contains(item);
        }

        public void CopyTo(IStep[] array, int arrayIndex)
        {
            if (array == null)
            {
                throw new ArgumentNullException("array");
            }
            if (arrayIndex < 0)
            {
                throw new IndexOutOfRangeException();
            }

            // Copies in enumeration order. With 3 steps, an array of length 4 and arrayIndex 2,
            // slots 2 and 3 are written and the third step then throws, so the earlier slots stay
            // written.
            var enumerator = AdapterList.OfType<IStep>().GetEnumerator();
            var index = arrayIndex;
            while (enumerator.MoveNext())
            {
                if (index >= array.Length)
                {
                    throw new IndexOutOfRangeException();
                }
                array[index++] = enumerator.Current;
            }
        }

        public int Count
        {
            get { return AdapterList.Count; }
        }

        public bool IsReadOnly
        {
            // This list always reports itself as writable.
            get { return false; }
        }

        public bool Remove(IStep item)
        {
            // Checked first so that an item not in this list returns false without touching any
            // node.
            if (AdapterList.Contains(item))
            {
                // Maps the adapter back to its underlying node, which is then removed from the
                // model directly.
                var cmItem = Context.ElementMapper.GetAdaptee(item);
                Context.PerformScriptAction(()=>cmItem.Remove());
                return true;
            }
            return false;
        }

        #endregion

        #region IEnumerator<IStep> implementation

        IEnumerator<IStep> IEnumerable<IStep>.GetEnumerator()
        {
            return AdapterList.OfType<IStep>().GetEnumerator();
        }

        /// <summary>
        /// The public non-generic enumerator yields all adapters unfiltered, whereas the generic
        /// one yields only IStep items.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return AdapterList.GetEnumerator();
        }
        #endregion

        #region private methods
        private void RemoveAll()
        {
            // ToArray takes a snapshot so that removing nodes does not disturb the live collection
            // during enumeration. Removal runs from last to first.
            var itemsToRemove = Adaptee.Reverse().ToArray();
            foreach (var item in itemsToRemove)
            {
                item.Remove();
            }
        }
        #endregion
    }
}
