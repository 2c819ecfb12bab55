/*
 * An instrument method script as a root element, exposing its stages, the root instrument symbol,
 * a step factory and the script's type.
 */
namespace Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript
{
    using System.ComponentModel;
    using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;

    /// <summary>
    /// The script of an instrument method.
    /// </summary>
    public interface IScript : IScriptElement, INotifyPropertyChanged
    {
        IStageList Stages { get; }
        ISymbol RootSymbol { get; }
        IScriptElementFactory ElementFactory { get; }
        ScriptType ScriptType { get; }
    }
}
