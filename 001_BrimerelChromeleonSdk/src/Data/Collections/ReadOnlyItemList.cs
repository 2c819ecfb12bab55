using Dionex.Chromeleon.Data;
using System.Collections;
using System.Collections.Generic;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Properties;
using Brimerel.Chromeleon.Sdk.Utilities;

namespace Brimerel.Chromeleon.Sdk.Data.Collections
{
	/// <summary>
	/// Represents an immutable list of SDK items based on an adaptee item list.
	/// </summary>
	/// <typeparam name="TAdaptee">Type of the adaptee item list.</typeparam>
	/// <typeparam name="TItemAdaptee">Items in the item list.</typeparam>
	/// <typeparam name="TItemAdapter">SDK wrappers for the items in the item list.</typeparam>
	internal class ReadOnlyItemList<TAdaptee, TItemAdaptee, TItemAdapter> : AdapterItem<TAdaptee>, Interfaces.Common.Collections.IReadOnlyList<TItemAdapter>
		where TAdaptee : IItemList<TItemAdaptee>
		where TItemAdaptee: class, Dionex.Chromeleon.Data.IDataItem
		where TItemAdapter: class, Brimerel.Chromeleon.Sdk.Interfaces.Data.IDataItem
	{
		/// <summary>
		/// Publicly exposed factory used to create the current item and other items in the collection
		/// </summary>
		internal ItemFactory Factory { get; set; }

		/// <summary>
		/// Constructor giving adaptee collectio to be managed
		/// </summary>
		/// <param name="adaptee">Item list that we want to adapt</param>
        public ReadOnlyItemList(TAdaptee adaptee)
            : base(adaptee)
		{
            // Factory stays null when the SDK factory is not the concrete ItemFactory type.
            var factory = CmSdk.GetItemFactory();
            var concreteFactory = factory as ItemFactory;
            if (concreteFactory != null)
                Factory = concreteFactory;
		}

		/// <summary>
		/// Get the adaptee version of the item in the item list based on item adaptee.
		/// </summary>
		protected virtual TItemAdaptee GetItemAdaptee(TItemAdapter adapter)
		{
			// Only adapters that expose their adaptee can be mapped back; any other implementation
			// of the item interface is treated as an internal error.
			var itemAdapter = adapter as IDataItemAdapter;
			if( itemAdapter == null )
				throw new SdkException(Resources.InternalError);

			return itemAdapter.Adaptee as TItemAdaptee;
		}

        /// <summary>
        /// Gets the sdk version of the item in the item list based on item adaptee
        /// </summary>
	    protected virtual TItemAdapter GetItemAdapter(TItemAdaptee adaptee)
        {
            return adaptee.GetSdkWrapper() as TItemAdapter;
	    }

        /// <summary>
        /// Gets the item enumerator
        /// </summary>
		public IEnumerator<TItemAdapter> GetEnumerator()
		{
            // The enumeration is lazy, so each item is wrapped only when it is reached, and the
            // wrapping reflects the adaptee list at that time.
            foreach (TItemAdaptee itemAdaptee in Adaptee)
            {
                yield return GetItemAdapter(itemAdaptee);
            }
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		/// <summary>
		/// Gets the position of the item in the list, or -1
		/// </summary>
		public int IndexOf(TItemAdapter item)
		{
			var itemAdaptee = GetItemAdaptee(item);
			int index = 0;
			foreach (TItemAdaptee adaptee in Adaptee)
			{
				if (adaptee == itemAdaptee)
				{
					return index;
				}
				index++;
			}
			return -1;
		}

		/// <summary>
		/// Gets whether the list holds the item
		/// </summary>
		public bool Contains(TItemAdapter item)
		{
			return IndexOf(item) >= 0;
		}

        /// <summary>
        /// Gets the element at the requested index
        /// </summary>
		public TItemAdapter this[int index] => (index < 0 || index >= Adaptee.Count) ? null : GetItemAdapter(Adaptee[index]);

		public int Count => Adaptee.Count;

	}
}
