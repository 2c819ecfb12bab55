// Stand-in for the host's data layer (Dionex.Chromeleon.Data): the custom field definitions and
// values that the SDK's type adapters read.
namespace Dionex.Chromeleon.Data
{
    using System;
    using System.Collections.Generic;
    using Dionex.Chromeleon.Common.DataTypes;

    public interface IField
    {
        string ShortName { get; }
        string LongName { get; }
        string MappingName { get; }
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
