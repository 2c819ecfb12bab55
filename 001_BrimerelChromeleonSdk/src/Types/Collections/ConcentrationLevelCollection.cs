/*
 * Exposes a collection of custom field values as SDK concentration levels, keyed by each field's
 * short name, and re-raises changes on those levels as list notifications. Lookups and enumeration
 * read the current value collection on each call. Each value that is found gets a
 * ConcentrationLevel wrapper, which is cached by name and has its property events subscribed. When
 * the value collection is null, or a looked-up name is no longer present, the affected cached
 * wrappers are unsubscribed and dropped.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Dionex.Chromeleon.Data;
using Brimerel.Chromeleon.Sdk.Data.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Interfaces.Types.Collections;
using IConcentrationLevelCollection = Brimerel.Chromeleon.Sdk.Interfaces.Types.Collections.IConcentrationLevelCollection;

namespace Brimerel.Chromeleon.Sdk.Types.Collections
{
	internal class ConcentrationLevelCollection : IConcentrationLevelCollection, IListNotifications
	{

		/// <summary>
		/// Wrappers keyed by custom field short name. Entries added here have their property events
		/// hooked to this collection.
		/// </summary>
		private readonly Dictionary<string, IConcentrationLevel> m_CachedAdapters = new Dictionary<string, IConcentrationLevel>();
		private readonly IConcentrationLevelDefinitionCollection m_ConcLevelDefinitionCollection;

		public ConcentrationLevelCollection(IConcentrationLevelDefinitionCollection concLevelDefinitionCollection, ICustomFieldValueCollection concLevelValueCollectionAdaptee)
		{
			m_ConcLevelDefinitionCollection = concLevelDefinitionCollection;
			ConcLevelValueCollectionAdaptee = concLevelValueCollectionAdaptee;
		}

		#region IConcentrationLevelCollection Members

		/// <summary>
		/// Finds the first value whose short name equals name using an ordinal, case-sensitive
		/// match. It returns that value's cached wrapper, or creates, hooks and caches a new one.
		/// It returns null when nothing matches.
		/// </summary>
		public IConcentrationLevel this[string name]
		{
			get
			{
				if (ConcLevelValueCollectionAdaptee == null)
				{
					// If ConcLevelValueCollectionAdaptee is null then make sure the CachedAdapters are empty before returning null
					foreach (IConcentrationLevel existingAdapter in CachedAdapters.Values)
					{
						UnHookPropertyNotification(existingAdapter);
					}
					CachedAdapters.Clear();
					return null;
				}

				IConcentrationLevel concLevel = null;
				var adapteeConcLevel = ConcLevelValueCollectionAdaptee.FirstOrDefault(cl => string.Equals(cl.CustomField.ShortName, name));
				if (adapteeConcLevel != null)
				{
					if (!CachedAdapters.TryGetValue(name, out concLevel))
					{
						concLevel = GetAdapter(m_ConcLevelDefinitionCollection, adapteeConcLevel);
						if (concLevel != null)
						{
							HookPropertyNotification(concLevel);
							CachedAdapters.Add(name, concLevel);
						}
					}
				}
				else
				{
					// The name is no longer among the values, so any stale wrapper is unhooked and
					// evicted. Removing a key that is not present just returns false.
					if (CachedAdapters.TryGetValue(name, out IConcentrationLevel existingAdapter))
					{
						UnHookPropertyNotification(existingAdapter);
					}
					CachedAdapters.Remove(name);
				}
				return concLevel;
			}
		}

		/// <summary>
		/// Answers from the value collection alone; the cache is touched only when that collection
		/// is null.
		/// </summary>
		public bool Contains(string name)
		{
			if (ConcLevelValueCollectionAdaptee == null)
			{
				// If ConcLevelValueCollectionAdaptee is null then make sure the CachedAdapters are empty before returning false
				foreach (IConcentrationLevel existingAdapter in CachedAdapters.Values)
				{
					UnHookPropertyNotification(existingAdapter);
				}
				CachedAdapters.Clear();
				return false;
			}

			var adapteeConcLevel =
				ConcLevelValueCollectionAdaptee.FirstOrDefault(cl => string.Equals(cl.CustomField.ShortName, name));
			return adapteeConcLevel != null;
		}

		#endregion

		#region IEnumerable<IConcentrationLevel> Members

		/// <summary>
		/// Because this is an iterator, the null check and the cache updates run on the first
		/// MoveNext, not when GetEnumerator is called.
		/// </summary>
		public IEnumerator<IConcentrationLevel> GetEnumerator()
		{
			if (ConcLevelValueCollectionAdaptee == null)
			{
				// If ConcLevelValueCollectionAdaptee is null then make sure the CachedAdapters are empty before ending the enumeration
				foreach (IConcentrationLevel existingAdapter in CachedAdapters.Values)
				{
					UnHookPropertyNotification(existingAdapter);
				}
				CachedAdapters.Clear();
				yield break;
			}

			foreach (var concLevel in ConcLevelValueCollectionAdaptee)
			{
				IConcentrationLevel adapter = null;
				// Reuses a wrapper cached by the indexer or by an earlier enumeration, so callers
				// get the same object for a given name.
				if (!CachedAdapters.TryGetValue(concLevel.CustomField.ShortName, out adapter))
				{
					adapter = GetAdapter(m_ConcLevelDefinitionCollection, concLevel);
					if (adapter != null)
					{
						HookPropertyNotification(adapter);
						CachedAdapters.Add(concLevel.CustomField.ShortName, adapter);
					}
				}
				if (adapter == null)
				{
					continue;
				}
				yield return adapter;
			}
		}

		#endregion

		#region IEnumerable Members

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion

		/// <summary>
		/// Drops the cached wrapper for name without changing the value collection. Returns false
		/// when nothing was cached under that name.
		/// </summary>
		internal bool Remove(string name)
		{
			return CachedAdapters != null && CachedAdapters.ContainsKey(name) && CachedAdapters.Remove(name);
		}

		/// <summary>
		/// Only wrappers that implement IPropertyNotifications are subscribed or unsubscribed; any
		/// others are ignored.
		/// </summary>
		protected void UnHookPropertyNotification(IConcentrationLevel concentrationLevel)
		{
			var propertyNotification = concentrationLevel as IPropertyNotifications;
			if (propertyNotification != null)
			{
				propertyNotification.PropertyChanging -= OnConcentrationLevelPropertyChanging;
				propertyNotification.PropertyChanged -= OnConcentrationLevelPropertyChanged;
			}
		}

		protected void HookPropertyNotification(IConcentrationLevel concentrationLevel)
		{
			var propertyNotification = concentrationLevel as IPropertyNotifications;
			if (propertyNotification != null)
			{
				propertyNotification.PropertyChanging += OnConcentrationLevelPropertyChanging;
				propertyNotification.PropertyChanged += OnConcentrationLevelPropertyChanged;
			}
		}

		/// <summary>
		/// Finds the changed level among the current values by its definition name, ignoring case
		/// under the invariant culture, and raises ListChanged at that position. For example, with
		/// values L1, L2, L3, a change on the level named l2 raises ItemChanged at index 1. Nothing
		/// is raised when no value matches.
		/// </summary>
		private void OnConcentrationLevelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			var concentrationLevel = sender as IConcentrationLevel;
			if (concentrationLevel != null)
			{
				// The values are copied to a list so that IndexOf can give the position of the
				// match.
				var fieldValues = ConcLevelValueCollectionAdaptee.ToList();
				var cfv = fieldValues.FirstOrDefault(
					fv => string.Equals(fv.CustomField.ShortName, concentrationLevel.Definition.Name, StringComparison.InvariantCultureIgnoreCase));
				if (cfv != null)
				{
					var itemindex = fieldValues.IndexOf(cfv);
					OnListChanged(new ListChangedEventArgs(ListChangedType.ItemChanged, itemindex));
				}
			}
		}

		/// <summary>
		/// Mirrors the changed handler: on PropertyChanging it raises ListChanging with
		/// ItemChanging at the matching index.
		/// </summary>
		private void OnConcentrationLevelPropertyChanging(object sender, PropertyChangingEventArgs e)
		{
			var concentrationLevel = sender as IConcentrationLevel;
			if (concentrationLevel != null)
			{
				var fieldValues = ConcLevelValueCollectionAdaptee.ToList();
				var cfv = fieldValues.FirstOrDefault(
					fv => string.Equals(fv.CustomField.ShortName, concentrationLevel.Definition.Name, StringComparison.InvariantCultureIgnoreCase));
				if (cfv != null)
				{
					var itemindex = fieldValues.IndexOf(cfv);
					OnListChanging(new ListChangingEventArgs(ListChangingType.ItemChanging, itemindex));
				}
			}
		}

		protected virtual void OnListChanged(ListChangedEventArgs e)
		{
			// Copying the delegate first means a handler removed on another thread cannot leave it
			// null between the check and the call.
			var handler = ListChanged;
			handler?.Invoke(this, e);
		}

		protected virtual void OnListChanging(ListChangingEventArgs e)
		{
			var handler = ListChanging;
			handler?.Invoke(this, e);
		}

		protected IDictionary<string, IConcentrationLevel> CachedAdapters => m_CachedAdapters;

		/// <summary>
		/// May be null. The indexer, Contains and GetEnumerator check for this and clear the cache
		/// when it is.
		/// </summary>
		protected ICustomFieldValueCollection ConcLevelValueCollectionAdaptee { get; set; }

		/// <summary>
		/// Creates a new wrapper on every call; caching is left to the callers.
		/// </summary>
		protected static IConcentrationLevel GetAdapter(IConcentrationLevelDefinitionCollection concLevelDefinitionCollection, ICustomFieldValue fieldValue)
		{
			return new ConcentrationLevel(concLevelDefinitionCollection, fieldValue);
		}

		public event EventHandler<ListChangedEventArgs> ListChanged;
		public event EventHandler<ListChangingEventArgs> ListChanging;
	}
}
