/*
 * Describes a string custom field through its wrapped custom field: its string type, description,
 * short name, and the context it applies to, which is stored as the field's value item type.
 */
using System;
using Dionex.Chromeleon.Common.DataTypes;
using Dionex.Chromeleon.Data;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Properties;
using Brimerel.Chromeleon.Sdk.Utilities;
using ICustomField = Dionex.Chromeleon.Data.ICustomField;

namespace Brimerel.Chromeleon.Sdk.Types
{
    internal class StringFieldDefinition : AdapterItem<ICustomField>, IStringFieldDefinition
    {
        public StringFieldDefinition(ICustomField adaptee)
            : base(adaptee)
        {
        }

        #region IFieldDefinition Members

        public Interfaces.Types.ITypeString CmType
        {
            // Null when there is no type definition or its cached wrapper is not a string type; an
            // unsupported type kind makes the type cache throw SdkException instead.
            get { return Adaptee.TypeDefinition != null ? Adaptee.TypeDefinition.GetSdkWrapper() as Interfaces.Types.ITypeString : null; }
        }

        public string Description
        {
            get { return Adaptee.GetDescription(); }
        }

        public string Name
        {
            get { return Adaptee.ShortName; }
        }

        public FieldDefinitionContext Context
        {
            get { return Adaptee.ValueItemType.TryGetFieldDefinitionContext(); }

            set
            {
                // Unknown is refused with ArgumentException before the field is changed.
                if (value == FieldDefinitionContext.Unknown)
                {
                    throw new ArgumentException(Resources.InvalidFieldDefinitionContext);
                }

                Adaptee.ValueItemType = value.GetValueItemType();
            }
        }

        #endregion
    }
}
