/*
 * Wraps a data-layer component as an SDK component. Each child adapter is created on first access
 * and kept for later calls. The string values, retention time settings and custom fields are
 * hooked, so a change inside the child is reported as a change of the matching property on this
 * component. ComponentList supplies the shared definitions: concentration level definitions for
 * ConcentrationLevels and custom field definitions for the field lookup.
 */
using System;
using System.Linq;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Data.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Common.Collections;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Interfaces.Types.Collections;
using Brimerel.Chromeleon.Sdk.Types;
using Brimerel.Chromeleon.Sdk.Types.Collections;
using Brimerel.Chromeleon.Sdk.Utilities;
using Brimerel.Chromeleon.Sdk.Properties;

namespace Brimerel.Chromeleon.Sdk.Data
{
	/// <summary>
	/// Implementation of the <seealso cref="IComponent"/> interface
	/// </summary>
	internal class Component : NotificationAdapterItem<Dionex.Chromeleon.Data.IComponent>, IComponent, ISupportCustomFields
	{
		/// <summary>
		/// The owning list, used at every lookup of concentration level or custom field
		/// definitions; the constructor stores it without checking it.
		/// </summary>
		internal ComponentList ComponentList { get; private set; }

		public Component(Collections.ComponentList componentList, Dionex.Chromeleon.Data.IComponent adaptee)
			: base(adaptee)
		{
			ComponentList = componentList;
		}

		/// <summary>
		/// The component Id.
		/// </summary>
		public Guid Id => Adaptee.Id;

        /// <summary>
        /// The detection channel that was used to record this component peak.
        /// </summary>
		public IStringValue Channel
		{
			get
			{
				// The adapter is created once from the adaptee's channel value; later calls return
				// the same StringValue instance.
				if( m_ChannelAdapter == null )
				{
					m_ChannelAdapter = new StringValue(Adaptee.Channel);
					HookChildPropertyNotification(m_ChannelAdapter, () => Channel);
				}

				return m_ChannelAdapter;
			}
		}

		/// <summary>
		/// The component comment.
		/// </summary>
		public IStringValue Comment
		{
			get
			{
				if( m_CommentAdapter == null )
				{
					m_CommentAdapter = new StringValue(Adaptee.Comment);
					HookChildPropertyNotification(m_CommentAdapter, () => Comment);
				}

				return m_CommentAdapter;
			}
		}

		/// <summary>
		/// The component name.
		/// </summary>
		public IStringValue Name
		{
			get
			{
				if( m_NameAdapter == null )
				{
					m_NameAdapter = new StringValue(Adaptee.Name);
					HookChildPropertyNotification(m_NameAdapter, () => Name);
				}

				return m_NameAdapter;
			}
		}

		/// <summary>
		/// The component retention time settings.
		/// </summary>
		public IRetentionTimeSettings RetentionTimeSettings
		{
			get
			{
				if( m_RetentionTimeSettingsAdapter == null )
				{
					// Unlike the string values, this adapter receives the component itself as well
					// as the adaptee's retention data.
					m_RetentionTimeSettingsAdapter = new RetentionTimeSettings(this, Adaptee.Retention);
					HookChildPropertyNotification(m_RetentionTimeSettingsAdapter, () => RetentionTimeSettings);
				}

				return m_RetentionTimeSettingsAdapter;
			}
		}

		/// <summary>
		/// The set of custom field values set in the component.
		/// </summary>
		public ICustomFieldCollection CustomFields
		{
			get
			{
				if( m_CustomFieldCollectionAdapter == null )
				{
					m_CustomFieldCollectionAdapter = new CustomFieldCollection(this, Adaptee.CustomFieldValues);
					// Uses the list notification hook rather than the property hook that the other
					// adapters use.
					HookChildListNotification(m_CustomFieldCollectionAdapter, () => CustomFields);
				}

				return m_CustomFieldCollectionAdapter;
			}
		}

		/// <summary>
		/// The concentration levels for the component
		/// </summary>
		public IConcentrationLevelCollection ConcentrationLevels
		{
			get
			{
				if( m_ConcentrationLevelCollectionAdapter == null )
				{
					// Pairs the list-wide concentration level definitions with this component's
					// own values; this adapter is not hooked for notifications.
					m_ConcentrationLevelCollectionAdapter = new ConcentrationLevelCollection
						(
						ComponentList.ConcentrationLevelDefinitions, Adaptee.ConcentrationValues
						);
				}
				return m_ConcentrationLevelCollectionAdapter;
			}

		}

		IFieldDefinition ISupportCustomFields.GetFieldDefinition(string shortName)
		{
			// Contains is checked first, so an unknown short name yields null instead of reaching
			// the indexer.
			if (ComponentList.CustomFieldDefinitions.Contains(shortName))
				return ComponentList.CustomFieldDefinitions[shortName];
			return null;
		}

		private StringValue m_ChannelAdapter;
		private StringValue m_CommentAdapter;
		private StringValue m_NameAdapter;
		private IRetentionTimeSettings m_RetentionTimeSettingsAdapter;
		private CustomFieldCollection m_CustomFieldCollectionAdapter;
		private ConcentrationLevelCollection m_ConcentrationLevelCollectionAdapter;
	}
}
