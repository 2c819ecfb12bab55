/*
 * Exposes a Chromeleon custom field value as a nullable double by casting the adaptee's value to
 * INumericValue on every read and write. Writes go through the base class's SetPropertyValue.
 * Validate walks from the field definition to its SDK type adapter to the Chromeleon numeric type,
 * then checks the candidate value with TypeNumericHelper. Definition prefers the definition held
 * by the owning ISupportCustomFields, found by short name, and otherwise falls back to a wrapper
 * generated from the field and kept in a field.
 */
using log4net;
using System;
using System.Diagnostics.CodeAnalysis;
using Dionex.Chromeleon.Common.DataTypes;
using Dionex.Chromeleon.Data;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data;
using Brimerel.Chromeleon.Sdk.Interfaces.Types;
using Brimerel.Chromeleon.Sdk.Properties;
using Brimerel.Chromeleon.Sdk.Utilities;
using ITypeNumeric = Dionex.Chromeleon.Common.DataTypes.ITypeNumeric;
using INumericValue = Dionex.Chromeleon.Common.DataTypes.INumericValue;

namespace Brimerel.Chromeleon.Sdk.Types
{
	internal class NumericCustomField : NotificationAdapterItem<ICustomFieldValue>, INumericCustomField
	{
		private static readonly ILog s_Logger = LogManager.GetLogger(typeof(NumericCustomField));

		/// <summary>
		/// Fallback definition wrapper, used only when the owner is absent or does not know the
		/// field.
		/// </summary>
		IFieldDefinition m_FieldDefinitionAdapter;
		/// <summary>
		/// May be null; in that case Definition always uses the generated fallback.
		/// </summary>
		readonly ISupportCustomFields m_SupportCustomFields;

		public NumericCustomField(ISupportCustomFields supportCustomFields, ICustomFieldValue adaptee)
			: base(adaptee)
		{
			m_SupportCustomFields = supportCustomFields;
		}

		#region INumericCustomField Properties

		public double? Value
		{
			get
			{
                // A value that is not an INumericValue is treated as an internal error rather than
                // as null.
                var val = Adaptee.Value as INumericValue;
                if (val == null)
                {
                    throw new SdkException(Resources.InternalError);
                }

                // ReSharper disable once ExceptionNotDocumented
                return val.Value;
			}

			set
		    {
	            // The base class receives the new value, an expression naming Value, and a setter;
	            // the setter repeats the getter's numeric cast check before writing.
	            SetPropertyValue(value, () => Value, v => 
                {
                    var val = Adaptee.Value as INumericValue;
                    if (val == null)
                    {
                        throw new SdkException(Resources.InternalError);
                    }

                    // ReSharper disable once ExceptionNotDocumented
		            val.Value = v;
		        });
			}
		}

		#endregion

		#region INumericCustomField Methods

		/// <summary>
		/// Checks a candidate value without writing it. A failure in any of the three lookups is
		/// logged and returned as an unknown-error result rather than thrown.
		/// </summary>
		public IValidationResult Validate(double? value)
		{
			var fieldDefinition = Definition as INumericFieldDefinition;
			if (fieldDefinition == null)
			{
				s_Logger.Error("Wrong field definition - unable to validate");
				return ValidationResult.FromUnknownError();
			}
			var typeAdapter = fieldDefinition.CmType as ITypeAdapter;
			if (typeAdapter == null)
			{
                s_Logger.Error("No type adapter - unable to validate");
				return ValidationResult.FromUnknownError();
			}
			var numbericType = typeAdapter.Adaptee as ITypeNumeric;
			if (numbericType == null)
			{
                s_Logger.Error("Invalid internal type - unable to validate");
				return ValidationResult.FromUnknownError();
			}

			// Checks against the numeric type's constraints using the adaptee value's default
			// format info.
			var tmp = TypeNumericHelper.CheckValue(numbericType, value, Adaptee.Value.DefaultFormatInfo);
			// A min/max violation is reported as the generic OutOfRange error, so callers see one
			// out-of-range code.
			if (tmp.Error == ParseError.MinMaxValueViolation)
			{
				// Because of the double checks the SDK return parse error as a general out of range rather than value specific
				tmp = ParseResult.FromError(ParseError.OutOfRange);
			}

			return new ValidationResult(tmp);
		}
		#endregion

		#region BaseAdapterItem Members

		/// <exception cref="SdkException">internal error</exception>
		[SuppressMessage("Microsoft.Design", "CA1065:DoNotRaiseExceptionsInUnexpectedLocations", Justification = "Grandfathered violation"), SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Grandfathered violation")]
		public override String ToString()
		{
			// Falls back to the base text when the field or value is missing or the field's type
			// is not numeric.
			if (Adaptee.CustomField != null && Adaptee.Value != null)
			{
				var numericType = Adaptee.CustomField.TypeDefinition as ITypeNumeric;
				if (numericType != null)
				{
					// ReSharper disable once ExceptionNotDocumented
					return TypeNumericHelper.ToString(numericType, Value, Adaptee.Value.DefaultFormatInfo);
				}
			}

			return base.ToString();
		}

		#endregion

		#region Properties

		public IFieldDefinition Definition
		{
			get
			{
				// use local adapter as this is the one we created the value from
				if (m_SupportCustomFields != null)
				{
                    // The fallback is cleared whenever an owner exists, so it is regenerated after
                    // any owner lookup that fails.
                    m_FieldDefinitionAdapter = null;
					var sdkField = m_SupportCustomFields.GetFieldDefinition(Adaptee.CustomField.ShortName);
					if (sdkField != null)
					{
						return sdkField;		// found the field in the collection
					}
				}

				if (m_FieldDefinitionAdapter == null)
				{
					m_FieldDefinitionAdapter = TypeExtensions.GenerateAdapter(Adaptee.CustomField);
				}

				return m_FieldDefinitionAdapter;

			}
		}

		#endregion
	}
}
