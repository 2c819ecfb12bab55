/*
 * Declares a named script stage holding a settable time, a read-only duration and its own
 * time-step list, plus a stage list searchable by name that can insert a missing stage.
 */
using System.Collections.Generic;
namespace Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript
{
    public interface IStage : IScriptElement
    {
        MethodTime Time { get; set; }

        MethodTime Duration { get;}

        ITimeStepList TimeSteps { get; }

        string Name { get; }

        bool IsTimeTableSection { get; }
    }
    
    public interface IStageList : IEnumerable<IStage>
    {
        IStage this[string name] { get; }

        IStage GetOrInsertStage(string name);

        bool Contains( string name );
    }
}
