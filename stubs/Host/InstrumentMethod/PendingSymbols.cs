// Stand-in, for as long as the instruments stand-in (issue 12, stubs/Host/Instruments) has not landed,
// for the host's symbol interfaces (Dionex.Chromeleon.Common.Symbols.Interfaces) that the method model
// reads: the same shapes, only the members used here. When issue 12 lands, its types replace this file.
namespace Dionex.Chromeleon.Common.Symbols.Interfaces
{
    using System.Collections.Generic;
    using Dionex.Chromeleon.Common.DataTypes;

    public enum AuditLevel
    {
        Debug = -128, Service = -96, Diagnostics = -64, Performance = -48, Expert = -32, Advanced = -16,
        None = 0, Normal = 1, Message = 2, Warning = 3, Error = 4, Abort = 5
    }

    public interface ISymbolCollection : IEnumerable<ISymbol>
    {
        ISymbol this[string index] { get; }
    }

    public interface ISymbol
    {
        string Name { get; }
        string Path { get; }
        ISymbol Parent { get; }
        ISymbolCollection Children { get; }
        AuditLevel AuditLevel { get; }
        ISymbol Child(string symbolPath);
    }

    public interface ISymbolTable : ISymbol { }

    public interface IProperty : ISymbol
    {
        IType ValueType { get; }
    }

    public interface INumericProperty : IProperty
    {
        ITypeNumeric TypeNumeric { get; }
    }

    public interface IStringProperty : IProperty { }

    public interface IDevice : ISymbol { }

    public interface ICommand : ISymbol { }

    public interface IParameter : ISymbol
    {
        bool ByName { get; }
        bool Required { get; }
        IType ValueType { get; }
    }

    public interface INumericParameter : IParameter
    {
        ITypeNumeric TypeNumeric { get; }
    }

    public interface IStringParameter : IParameter { }
}
