using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Data.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Properties;

namespace Brimerel.Chromeleon.Sdk.Data
{
	/// <summary>
	/// Base class of the wrappers whose adaptee holds children (<see cref="Dionex.Chromeleon.Data.IParentItem"/>)
	/// </summary>
	/// <typeparam name="T">The adaptee type</typeparam>
	internal abstract class ParentItem<T> : DataItem<T>, IParentItem where T : class, Dionex.Chromeleon.Data.IDataItem
	{
		private ChildCollection m_ChildCollectionAdapter;

		/// <summary>
		/// Gets the children; built on first access, when the typed child lists get hooked up to it.
		/// </summary>
		public IChildCollection Children
		{
			get
			{
				if (m_ChildCollectionAdapter == null)
				{
					var parentAdaptee = Adaptee as Dionex.Chromeleon.Data.IParentItem;
					if (parentAdaptee == null)
					{
						throw new SdkException(Resources.InternalError);
					}
					m_ChildCollectionAdapter = new ChildCollection(parentAdaptee.Children, parentAdaptee);
					HookChildListNotification(m_ChildCollectionAdapter, () => Children);
					HookUpChildCollectionObserver(m_ChildCollectionAdapter);
				}
				return m_ChildCollectionAdapter;
			}
		}

		/// <summary>
		/// Lets derived items subscribe their typed child lists to the child collection
		/// </summary>
		/// <param name="childCollection">The child collection just built</param>
		protected virtual void HookUpChildCollectionObserver(ChildCollection childCollection)
		{
		}

		/// <summary>
		/// Drops the child collection with the other adapters, so that it and its typed lists are built anew
		/// </summary>
		protected override void ResetAdapters()
		{
			base.ResetAdapters();
			if (m_ChildCollectionAdapter != null)
			{
				UnHookChildListNotification(m_ChildCollectionAdapter, () => Children);
				m_ChildCollectionAdapter = null;
			}
		}
	}
}
