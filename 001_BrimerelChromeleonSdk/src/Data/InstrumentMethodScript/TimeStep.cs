/*
 * Adapts a time step node, which is a point on the method's timeline that holds child steps. Time
 * is converted between MethodTime and the node's own time on every get and set, and writes run
 * inside a script action. Child steps are exposed through a StepList built over the node's
 * children at construction.
 */
using System.Collections.Generic;
using System.Linq;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using ICmTimeStepNode = Dionex.Chromeleon.InstrumentMethod.Interfaces.ITimeStepNode;

namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodScript
{
    internal class TimeStep : ScriptElement, ITimeStep
    {
        public TimeStep(ScriptContext context, ICmTimeStepNode adaptee)
            : base(context, adaptee)
        {
            // Built once here; Steps returns this same list.
            Elements = new StepList(context, adaptee.Children);
        }

        #region ITimeStep implementation

        public MethodTime Time
        {
            // Converted on every read; nothing is cached.
            get { return new MethodTime(TimeStepAdaptee.Time); }
            set
            {
                PerformScriptAction(() => TimeStepAdaptee.Time = ScriptHelpers.CmMethodTime(value));
            }
        }

        public IList<IStep> Steps
        {
            get { return Elements as IList<IStep>; }
        }

        public IEnumerable<IStep> GetDeviceSteps(StepType stepType, bool validValuesOnly)
        {
            // Where is lazy, so the filter runs when the result is enumerated and sees the steps
            // present at that time.
            return Steps.Where(step => Filter(step, stepType, validValuesOnly));
        }

        // filter logic to test whether step should be returned by Steps.Where
        private static bool Filter(IStep step, StepType stepType, bool validValuesOnly)
        {
            if (step.StepType != stepType)
            {
                return false;
            }
            if (validValuesOnly)
            {
                // A step counts as having a value if either its double form or its string form is
                // non-null. For example, a step with only a string value still passes.
                if (step.ValueAsDouble == null && step.ValueAsString == null)
                {
                    return false;
                }
            }
            return true;
        }

        #endregion

        #region internal members

        internal ICmTimeStepNode TimeStepAdaptee
        {
            // Cast of the base adaptee, which the constructor set from an ICmTimeStepNode.
            get { return Adaptee as ICmTimeStepNode; }
        }

        #endregion
    }
}
