/*
 * Lists the contexts a field definition can belong to.
 */
namespace Brimerel.Chromeleon.Sdk.Interfaces.Types
{
    public enum FieldDefinitionContext
    {
        Injection,
        Sequence,
        Component,
        Global,
        Unknown
    }
}
