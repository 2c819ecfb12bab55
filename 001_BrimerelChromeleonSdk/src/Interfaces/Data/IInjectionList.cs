/*
 * Declares a sequence's injections as a mutable list that also carries custom field definitions.
 * UpdateFieldDefinition takes a field name and a data vault and returns a result object.
 */
namespace Brimerel.Chromeleon.Sdk.Interfaces.Data
{
    using System.Collections.Generic;
    using Brimerel.Chromeleon.Sdk.Interfaces.Types;
    using Brimerel.Chromeleon.Sdk.Interfaces.Types.Collections;

    /// <summary>
    /// The injections of a sequence.
    /// </summary>
    public interface IInjectionList : IList<IInjection>
    {
        IUpdateFieldDefinitionResult UpdateFieldDefinition(string name, IDataVault dataVault);
        IFieldDefinitionCollection CustomFieldDefinitions { get; }
    }
}
