/*
 * Presents the items of one adaptee type inside a shared ChildCollection as a separate list of SDK
 * adapters. Each positional call turns a local index into a position in the shared collection by
 * adding the number of items that sit before this type's block. Change notifications come in
 * through RaiseListChanging and RaiseListChanged. Clear removes its items one by one while a flag
 * mutes those per-item notifications, so listeners see a single Reset pair instead.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dionex.Common.Utilities;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Utilities;

namespace Brimerel.Chromeleon.Sdk.Data.Collections
{
	internal class ChildCollectionObserver<TAdaptee, TItemAdaptee, TItemAdapter> : AdapterItem<TAdaptee>, IChildCollectionObserver, IList<TItemAdapter>, IListNotifications
		where TAdaptee : IList<TItemAdaptee>
		where TItemAdaptee : class, Dionex.Chromeleon.Data.IDataItem
		where TItemAdapter : class, IDataItem
	{
		public ChildCollectionObserver(TAdaptee adaptee, Dionex.Chromeleon.Data.IParentItem parent, ChildCollection childCollection)
			: base(adaptee)
		{
			ChildCollection = childCollection;
			// Registers this observer with the shared collection under the item adaptee type, the
			// same type that every offset and count lookup below uses.
			childCollection.Subscribe(typeof(TItemAdaptee), this);
			// Because this is an 'as' cast, Parent is null when the parent's SDK wrapper is not an
			// IParentItem.
			Parent = parent.GetSdkWrapper() as IParentItem;
		}

		protected IParentItem Parent { get; }

		protected ChildCollection ChildCollection { get; }

		protected virtual void OnListChanged(ListChangedEventArgs e)
		{
			ListChanged?.Invoke(this, e);
		}

		protected virtual void OnListChanging(ListChangingEventArgs e)
		{
			ListChanging?.Invoke(this, e);
		}

		public int IndexOf(TItemAdapter item)
		{
			int index = ChildCollection.IndexOf(item);
			if (index < 0)
				return -1;
			// Converts a shared position to a local one: with 3 items before this type's block,
			// shared index 5 becomes local index 2.
			return index - ChildCollection.CountBeforeCollection(typeof(TItemAdaptee));
		}

		public void Insert(int index, TItemAdapter item)
		{
			// Applies the same offset the other way: local index 0, with 3 items before the block,
			// inserts at shared index 3.
			int dataItemIndex = index + ChildCollection.CountBeforeCollection(typeof(TItemAdaptee));
			ChildCollection.Insert(dataItemIndex, item);
		}

		public void RemoveAt(int index)
		{
			int dataItemIndex = index + ChildCollection.CountBeforeCollection(typeof(TItemAdaptee));
			ChildCollection.RemoveAt(dataItemIndex);
		}

		public TItemAdapter this[int index]
		{
			get
			{
				int dataItemIndex = index + ChildCollection.CountBeforeCollection(typeof(TItemAdaptee));
				return ChildCollection[dataItemIndex] as TItemAdapter;
			}

			set
			{
				int dataItemIndex = index + ChildCollection.CountBeforeCollection(typeof(TItemAdaptee));
				ChildCollection[dataItemIndex] = value;
			}
		}

		public void Add(TItemAdapter item)
		{
			ChildCollection.Add(item);
		}

		public void Clear()
		{
            try
            {
                OnListChanging(new ListChangingEventArgs(ListChangingType.Reset, -1));
                m_ClearInProgress = true;
                // The matching items are copied to a list first, so removing them does not change
                // the sequence being walked.
                var items = ChildCollection.OfType<TItemAdapter>().SafeToList();
                foreach (var item in items)
                {
                    ChildCollection.Remove(item);
                }
                OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
            }
            finally
            {
                // The flag is cleared in finally so a failing Remove does not leave notifications
                // muted; in that case no Reset ListChanged is raised.
                m_ClearInProgress = false;
            }
		}

		public bool Contains(TItemAdapter item)
		{
			return ChildCollection.Contains(item);
		}

		public void CopyTo(TItemAdapter[] array, int arrayIndex)
		{
			// Each item is read through the indexer, so the array must have room for Count items
			// starting at arrayIndex.
			for (int i = 0; i < Count; i++)
			{
				array[i + arrayIndex] = this[i];
			}
		}

		public int Count => ChildCollection.CountCollection(typeof(TItemAdaptee));

		public bool IsReadOnly => ChildCollection.IsReadOnly;

		public bool Remove(TItemAdapter item)
		{
			return ChildCollection.Remove(item);
		}

		public IEnumerator<TItemAdapter> GetEnumerator()
		{
			return ChildCollection.OfType<TItemAdapter>().GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return ChildCollection.OfType<TItemAdapter>().GetEnumerator();
		}

        private bool m_ClearInProgress;

        public event EventHandler<ListChangedEventArgs> ListChanged;
        public event EventHandler<ListChangingEventArgs> ListChanging;

        public void RaiseListChanging(ListChangingType type, int affectedIndex)
        {
            // While Clear runs, per-item notifications are dropped, and Clear's own Reset events
            // stand in for them.
            if (m_ClearInProgress)
                return;
            OnListChanging(new ListChangingEventArgs(type, affectedIndex));
        }

	    public void RaiseListChanged(ListChangedType type, int affectedIndex)
	    {
	        if (m_ClearInProgress)
	            return;
	        OnListChanged(new ListChangedEventArgs(type, affectedIndex));
	    }
	}
}
