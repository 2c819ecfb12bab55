/*
 * Exposes the parameters of a command step as an enumerable of IStepParameter adapters that can be
 * looked up by name. An AdapterList built from the underlying collection and the context's
 * step-parameter mapper supplies the enumeration, the name lookup and the count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using ICmCommandStepParameter = Dionex.Chromeleon.InstrumentMethod.Interfaces.ICommandStepParameter;
using ICmCommandStepParameterCollection = Dionex.Chromeleon.InstrumentMethod.Interfaces.ICommandStepParameterCollection;

namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodScript
{
    internal class CommandStepParameterList : ScriptAdapterItem<ICmCommandStepParameterCollection>, IStepParameterList
    {
        /// <summary>
        /// Wraps each underlying parameter through context.StepParameterMapper. Enumeration, lookup
        /// and Count all go through this list.
        /// </summary>
        AdapterList<ICmCommandStepParameter, IStepParameter, ICmCommandStepParameterCollection> m_AdapterList;

        public CommandStepParameterList(ScriptContext context, ICmCommandStepParameterCollection adaptee)
            : base(context, adaptee)
        {
            m_AdapterList = new AdapterList<ICmCommandStepParameter, IStepParameter, ICmCommandStepParameterCollection>(adaptee, context.StepParameterMapper);
        }

        public IStepParameter this[string parameterName]
        {
            get 
            {
                // Matching ignores case under the invariant culture, so "Flow" and "FLOW" find the
                // same parameter. If two parameters share a name, the first in enumeration order
                // wins. Each candidate's Parameter is resolved through the symbols during the
                // scan.
                var para = m_AdapterList.FirstOrDefault(p => p.Parameter.Name.Equals(parameterName, StringComparison.InvariantCultureIgnoreCase));
                if (para == null)
                {
                    // An unknown name throws instead of returning null, so callers must know the
                    // name exists.
                    throw new ArgumentOutOfRangeException();
                }
                return para;
            }
        }

        public IEnumerator<IStepParameter> GetEnumerator()
        {
            return m_AdapterList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return m_AdapterList.GetEnumerator();
        }

        public override string ToString()
        {
            // Debug text, for example "Count=3" for three parameters.
            return string.Format("Count={0}", m_AdapterList.Count);
        }
    }
}
