/*
 * Exposes an IList<T> through the read-only list interface. Indexing, Count, IndexOf, Contains and
 * enumeration are all forwarded to the wrapped list, and the wrapper has no members that change
 * it.
 */
using System.Collections;
using System.Collections.Generic;
using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;

namespace Brimerel.Chromeleon.Sdk.Data.Collections
{
	/// <summary>
	/// A light weight wrapper making an <c>IList{T}</c> read-only.
	/// </summary>
	/// <typeparam name="T">the item WrapperType</typeparam>
	internal class ReadOnlyList<T> : Interfaces.Common.Collections.IReadOnlyList<T>
	{
		/// <summary>
		/// Stored as given, and every member reads through to it, so it must not be null.
		/// </summary>
		private readonly IList<T> m_ItemList;

		public ReadOnlyList(IList<T> itemList)
		{
			m_ItemList = itemList;
		}

		public T this[int index] => m_ItemList[index];

	    public int Count => m_ItemList.Count;

	    public int IndexOf(T item)
		{
			return m_ItemList.IndexOf(item);
		}

		public bool Contains(T item)
		{
			return m_ItemList.Contains(item);
		}

		public IEnumerator<T> GetEnumerator()
		{
			return m_ItemList.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return m_ItemList.GetEnumerator();
		}
	}
}
