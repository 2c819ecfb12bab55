/*
 * Wraps an underlying injection list as a collection of SDK injections and adds privilege checks
 * before edits. OnListChanging asks Parent for the needed privileges before an add or delete is
 * passed on to base handling. Custom field definitions are built on first read and hooked to a
 * NotificationHelper. That helper's changing and changed notifications are re-raised as this
 * list's own events, with a ManageSequenceVariables check first. UpdateFieldDefinition finds a
 * global custom field in the data vault and hands its type, with each injection's matching field,
 * to TypeExtensions.UpdateType.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Interfaces.Types.Collections;
using Brimerel.Chromeleon.Sdk.Properties;
using Brimerel.Chromeleon.Sdk.Types;
using Brimerel.Chromeleon.Sdk.Types.Collections;
using Brimerel.Chromeleon.Sdk.Utilities;

namespace Brimerel.Chromeleon.Sdk.Data.Collections
{
	internal class InjectionList : ChildCollectionObserver<Dionex.Chromeleon.Data.IInjectionList, Dionex.Chromeleon.Data.IInjection, IInjection>, IInjectionList, ICustomFieldCollectionsProvider, IPropertyNotifications
	{
		/// <summary>
		/// Stays null until CustomFieldDefinitions is first read.
		/// </summary>
		private FieldDefinitionCollection m_CustomFieldDefinitionAdapter;
		private readonly NotificationHelper m_NotificationHelper = new NotificationHelper();

		public InjectionList(Dionex.Chromeleon.Data.IInjectionList adaptee, Dionex.Chromeleon.Data.IParentItem parentItem, ChildCollection collection)
			: base(adaptee, parentItem, collection)
		{
			// Subscribed in the constructor so that notifications from the definition collection,
			// hooked later, reach this list's own events.
			m_NotificationHelper.PropertyChanging += OnNotificationHelperPropertyChanging;
			m_NotificationHelper.PropertyChanged += OnNotificationHelperPropertyChanged;
		}

		protected override void OnListChanging(ListChangingEventArgs e)
		{
			// With no parent, no privilege is checked and the change goes straight to base
			// handling.
			if (Parent != null)
			{
				if (e.ListChangingType == ListChangingType.ItemAdding)
				{
					Parent.CheckPrivilege("AddNewInjection");
					// Extra privilege is needed only when a finished or interrupted injection sits
					// at or after position e.Index; inserting after every completed injection
					// needs just AddNewInjection.
					if (this.Any(inj => IndexOf(inj) >= e.Index && (inj.Status == InjectionStatus.Finished || inj.Status == InjectionStatus.Interrupted)))
						Parent.CheckPrivilege("InsertInjectionBetweenFinished");
				}
				else if (e.ListChangingType == ListChangingType.ItemDeleting)
				{
					// The item is read before deletion, so e.Index still points at the injection
					// being removed.
					var item = this[e.Index];
					if (item.Status == InjectionStatus.Finished || item.Status == InjectionStatus.Interrupted)
						Parent.CheckPrivilege("DeleteFinishedInjection");
				}
			}

			base.OnListChanging(e);
		}


		public IUpdateFieldDefinitionResult UpdateFieldDefinition(string name, IDataVault dataVault)
		{
			if (dataVault == null)
				throw new ArgumentNullException("dataVault");
			if (String.IsNullOrEmpty(name))
				throw new ArgumentNullException("name");
			// The vault must be an adapter over a data source; anything else is reported as an
			// internal error rather than as bad input.
			var adapter = dataVault as IDataItemAdapter;
			if (adapter == null)
				throw new SdkException(Resources.InternalError);
			var dataSource = adapter.Adaptee as Dionex.Chromeleon.Data.IDataSource;
			if (dataSource == null)
				throw new SdkException(Resources.InternalError);

			var result = new UpdateFieldDefintionResult();

			// Short names match ignoring case, and the first match wins.
			var customField = dataSource.GlobalCustomFields.FirstOrDefault(gcf => String.Equals(gcf.ShortName, name, StringComparison.InvariantCultureIgnoreCase));

			// The field must exist both globally and in this list's definitions; if it doesn't,
			// the caller gets an error result instead of an exception.
			if (customField != null && CustomFieldDefinitions.Contains(name))
			{
				var fieldDefinition = CustomFieldDefinitions[name];
				var type = customField.TypeDefinitionCollection[customField.MappingName];
				var customFields = new List<ICustomField>();
				// Injections that lack the field are skipped, so the list passed on may be shorter
				// than this collection.
				foreach (IInjection injection in this)
				{
					if(injection.CustomFields.Contains(name))
						customFields.Add(injection.CustomFields[name]);
				}
				TypeExtensions.UpdateType(name, type, fieldDefinition, customFields, result);
			}
			else
			{
				result.SetError(string.Format(Resources.CustomFieldNotFound, name));
			}
			return result;
		}

		public IFieldDefinitionCollection CustomFieldDefinitions
		{
			get
			{
				// The collection is created and hooked only once, so the notification hook is not
				// subscribed twice.
				if (m_CustomFieldDefinitionAdapter == null)
				{
					m_CustomFieldDefinitionAdapter = new FieldDefinitionCollection(Adaptee.CustomFields, this, FieldDefinitionContext.Injection);
					m_NotificationHelper.HookListNotification(m_CustomFieldDefinitionAdapter, () => CustomFieldDefinitions);
				}
				return m_CustomFieldDefinitionAdapter;
			}
		}
		
		private void OnNotificationHelperPropertyChanged(Object sender, PropertyChangedEventArgs e)
		{
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, e);
		}

		private void OnNotificationHelperPropertyChanging(Object sender, PropertyChangingEventArgs e)
		{
			// The privilege is checked only for changes to CustomFieldDefinitions; other
			// properties are forwarded without a check.
			if (Parent != null && e.CheckProperty<IFieldDefinitionCollection>(() => CustomFieldDefinitions))
				Parent.CheckPrivilege("ManageSequenceVariables");

			var handler = PropertyChanging;
			if (handler != null)
				handler(this, e);
		}

		public event PropertyChangedEventHandler PropertyChanged;
		public event PropertyChangingEventHandler PropertyChanging;
		
		IEnumerable<ICustomFieldCollection> ICustomFieldCollectionsProvider.GetCustomFieldCollections()
		{
			// This is lazily evaluated, yielding one field collection per injection at the time it
			// is enumerated.
			return this.Select(injection => injection.CustomFields);
		}
	}
}
