/*
 * Presents a Chromeleon custom field as an SDK numeric field definition. Name and description are
 * read straight from the field, the type is mapped to its SDK wrapper through TypeCache, and
 * Context translates to and from the field's ValueItemType.
 */
using System;
using Dionex.Chromeleon.Data;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Properties;
using Brimerel.Chromeleon.Sdk.Utilities;
using ICustomField = Dionex.Chromeleon.Data.ICustomField;

namespace Brimerel.Chromeleon.Sdk.Types
{
	internal class NumericFieldDefinition : AdapterItem<ICustomField>, INumericFieldDefinition
	{
		public NumericFieldDefinition(ICustomField adaptee)
			: base(adaptee)
		{
		}

		#region IFieldDefintion Members

		public ITypeNumeric CmType
		{
			get
			{
                if (Adaptee.TypeDefinition != null)
                {
                    // The as-cast yields null when the cached SDK wrapper is not numeric.
                    return 
                        TypeCache.GetSdkWrapper(Adaptee.TypeDefinition) as ITypeNumeric;
                }
                return null;
            }
		}

		public string Description
		{
			get { return Adaptee.GetDescription(); }
		}

		public string Name
		{
			get { return Adaptee.ShortName; }
		}

		#endregion

		public FieldDefinitionContext Context
		{
			get
			{
				return Adaptee.ValueItemType.TryGetFieldDefinitionContext();
			}
			set
			{
				// Unknown is rejected before the adaptee is touched, so a failed set leaves
				// ValueItemType unchanged.
				if (value == FieldDefinitionContext.Unknown)
				{
					throw new ArgumentException(Resources.InvalidFieldDefinitionContext);
				}
				Adaptee.ValueItemType = value.GetValueItemType();
			}
		}
	}
}
