// Stand-in for the host's data layer (Dionex.Chromeleon.Data): the custom field definitions and
// values that the SDK's type adapters read, kept by data vaults (global), sequences, a sequence's
// injections and a processing method's components.
namespace Dionex.Chromeleon.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Dionex.Chromeleon.Common.DataTypes;

    public interface IField
    {
        string ShortName { get; }
        string LongName { get; }
        string MappingName { get; }
        IDictionary<string, IType> TypeDefinitionCollection { get; }
    }

    public interface ICustomField : IField
    {
        IType TypeDefinition { get; }
        Type ValueItemType { get; set; }
    }

    public interface ICustomFieldCollection : IEnumerable<ICustomField>
    {
        int Count { get; }
        ICustomField Add(string name, string description, IType typeDefinition);
        bool Remove(string mappingName);
    }

    public interface IConcentrationLevelCollection : IEnumerable<ICustomField>
    {
        int Count { get; }
        event EventHandler CustomFieldRemoved;
        string CreateConcentrationLevelName();
        ICustomField Add(string name, string description);
        bool Remove(string mappingName);
    }

    public interface ICustomFieldValue
    {
        ICustomField CustomField { get; }
        IValue Value { get; }
    }

    public interface ICustomFieldValueCollection : IEnumerable<ICustomFieldValue>
    {
        int Count { get; }
        ICustomFieldValue GetByShortName(string shortName);
    }

    public class CustomField : ICustomField
    {
        public CustomField(string shortName, string description, IType typeDefinition, Type valueItemType)
        {
            ShortName = shortName;
            MappingName = shortName;
            LongName = string.IsNullOrEmpty(description) ? shortName : description + "_" + MappingName;
            TypeDefinition = typeDefinition;
            ValueItemType = valueItemType;
        }

        public string ShortName { get; private set; }
        public string LongName { get; private set; }
        public string MappingName { get; private set; }
        public IType TypeDefinition { get; private set; }
        public Type ValueItemType { get; set; }

        public IDictionary<string, IType> TypeDefinitionCollection
        {
            get { return new Dictionary<string, IType> { { MappingName, TypeDefinition } }; }
        }
    }

    /// <summary>The custom fields of one owner; names are unique, ignoring case.</summary>
    public class CustomFieldCollection : ICustomFieldCollection
    {
        protected readonly List<ICustomField> m_Fields = new List<ICustomField>();
        private readonly Type m_ValueItemType;

        public CustomFieldCollection(Type valueItemType)
        {
            m_ValueItemType = valueItemType;
        }

        public event EventHandler CustomFieldRemoved;

        public int Count { get { return m_Fields.Count; } }

        public ICustomField Add(string name, string description, IType typeDefinition)
        {
            if (string.IsNullOrWhiteSpace(name)) throw new ArgumentException("A custom field needs a name.", "name");
            if (m_Fields.Any(f => string.Equals(f.ShortName, name, StringComparison.OrdinalIgnoreCase)))
            {
                throw new DataLayerException(string.Format("There is already a custom field named {0}.", name));
            }
            var field = new CustomField(name, description, typeDefinition, m_ValueItemType);
            m_Fields.Add(field);
            return field;
        }

        public bool Remove(string mappingName)
        {
            var field = m_Fields.FirstOrDefault(f => string.Equals(f.MappingName, mappingName, StringComparison.OrdinalIgnoreCase));
            if (field == null || !m_Fields.Remove(field)) return false;
            CustomFieldRemoved?.Invoke(this, new CustomFieldCollectionEventArgs(new FieldDescriptor(field.ShortName)));
            return true;
        }

        internal void CopyFrom(CustomFieldCollection other)
        {
            m_Fields.Clear();
            m_Fields.AddRange(other.m_Fields);
        }

        public IEnumerator<ICustomField> GetEnumerator() { return m_Fields.ToList().GetEnumerator(); }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }

        private class FieldDescriptor : System.ComponentModel.PropertyDescriptor
        {
            public FieldDescriptor(string name) : base(name, null) { }
            public override Type ComponentType { get { return typeof(object); } }
            public override bool IsReadOnly { get { return false; } }
            public override Type PropertyType { get { return typeof(object); } }
            public override bool CanResetValue(object component) { return false; }
            public override object GetValue(object component) { return null; }
            public override void ResetValue(object component) { }
            public override void SetValue(object component, object value) { }
            public override bool ShouldSerializeValue(object component) { return false; }
        }
    }

    /// <summary>The concentration levels of a processing method's components (numeric fields).</summary>
    public class ConcentrationLevelCollection : CustomFieldCollection, IConcentrationLevelCollection
    {
        public ConcentrationLevelCollection() : base(null) { }

        public string CreateConcentrationLevelName()
        {
            int number = 1;
            while (m_Fields.Any(f => string.Equals(f.ShortName, "Level" + number, StringComparison.OrdinalIgnoreCase))) number++;
            return "Level" + number;
        }

        public ICustomField Add(string name, string description)
        {
            return Add(name, description, new TypeNumeric(null, null, 4, null, null));
        }
    }

    public class CustomFieldValue : ICustomFieldValue
    {
        public CustomFieldValue(ICustomField customField, IValue value)
        {
            CustomField = customField;
            Value = value;
        }

        public ICustomField CustomField { get; private set; }
        public IValue Value { get; private set; }
    }

    /// <summary>An owner's values of a set of custom fields; a field added later gets its default value.</summary>
    public class CustomFieldValueCollection : ICustomFieldValueCollection
    {
        private readonly Dictionary<ICustomField, ICustomFieldValue> m_Values = new Dictionary<ICustomField, ICustomFieldValue>();

        public CustomFieldValueCollection(CustomFieldCollection fields)
        {
            Fields = fields;
        }

        public CustomFieldCollection Fields { get; private set; }

        private IEnumerable<ICustomFieldValue> Values
        {
            get
            {
                foreach (var customField in Fields)
                {
                    ICustomFieldValue value;
                    if (!m_Values.TryGetValue(customField, out value))
                    {
                        value = new CustomFieldValue(customField, CreateValue(customField.TypeDefinition));
                        m_Values.Add(customField, value);
                    }
                    yield return value;
                }
            }
        }

        public int Count { get { return Fields.Count; } }

        public ICustomFieldValue GetByShortName(string shortName)
        {
            return Values.FirstOrDefault(v => string.Equals(v.CustomField.ShortName, shortName, StringComparison.OrdinalIgnoreCase));
        }

        internal void CopyFrom(CustomFieldValueCollection other)
        {
            foreach (var value in other.Values)
            {
                var mine = GetByShortName(value.CustomField.ShortName);
                if (mine != null) CopyValue(value.Value, mine.Value);
            }
        }

        internal static void CopyValue(IValue from, IValue to)
        {
            if (to is INumericValue) ((INumericValue)to).Value = ((INumericValue)from).Value;
            else if (to is IStringValue) ((IStringValue)to).Value = ((IStringValue)from).Value;
            else if (to is IDateTimeValue) ((IDateTimeValue)to).Value = ((IDateTimeValue)from).Value;
            else if (to is IDateTimeOffsetValue) ((IDateTimeOffsetValue)to).Value = ((IDateTimeOffsetValue)from).Value;
        }

        /// <summary>A value of the type, holding the type's default.</summary>
        public static IValue CreateValue(IType type)
        {
            if (type is ITypeNumeric) return new NumericValue((ITypeNumeric)type, ((ITypeNumeric)type).Default);
            if (type is ITypeString) return new StringValue((ITypeString)type, ((ITypeString)type).Default);
            if (type is ITypeDateTime) return new DateTimeValue((ITypeDateTime)type, ((ITypeDateTime)type).Default);
            if (type is ITypeDateTimeOffset) return new DateTimeOffsetValue((ITypeDateTimeOffset)type, ((ITypeDateTimeOffset)type).Default);
            throw new ArgumentException("No value can be made for the type " + type, "type");
        }

        public IEnumerator<ICustomFieldValue> GetEnumerator() { return Values.ToList().GetEnumerator(); }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}

namespace Dionex.Chromeleon.Data.Server
{
    /// <summary>Column sizes of the data vault tables.</summary>
    public static class DatabaseSchema
    {
        public sealed class Column
        {
            public Column(string name, int maxLength)
            {
                Name = name;
                MaxLength = maxLength;
            }

            public string Name { get; private set; }
            public int MaxLength { get; private set; }
        }

        public static readonly Column CustomValueStringValueColumn = new Column("StringValue", 256);
    }
}
