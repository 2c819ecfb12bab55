/*
 * Declares a point in method time that holds a list of steps, and an indexable time-step list
 * whose GetOrInsertTimeStep returns the step at a given time or inserts one.
 */
using System.Collections.Generic;

namespace Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript
{
    public interface ITimeStep : IScriptElement
    {
        MethodTime Time { get; set; }

        IList<IStep> Steps { get; }
    }

    public interface ITimeStepList : IEnumerable<ITimeStep>
    {
        ITimeStep this[int index] { get; }

        int IndexOf(ITimeStep item);

        void Insert(int index, ITimeStep item);

        void RemoveAt(int index);

        int Count { get; }

        void Add(ITimeStep item);

        ITimeStep GetOrInsertTimeStep(MethodTime time);
    }
}
