/*
 * A step parameter list holding exactly one parameter, backed by a single IValueExpression. The
 * list is looked up by a fixed name given at construction, such as "Condition" or "Value". Its one
 * StepParameter is created on first use and cached. Because of that, the indexer and both
 * enumerators all return the same instance.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;

namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodScript
{
    internal class SingleExpressionParameterList : ScriptAdapterItem<Dionex.Chromeleon.InstrumentMethod.Interfaces.IValueExpression>,
        IStepParameterList
    {
        private string m_ParameterName;
        private StepParameter m_Parameter;


        public SingleExpressionParameterList(ScriptContext context, string parameterName, Dionex.Chromeleon.InstrumentMethod.Interfaces.IValueExpression adaptee)
            : base(context, adaptee)
        {
            m_ParameterName = parameterName;
        }


        #region IStepParameterList interface

        /// <summary>
        /// A null name raises ArgumentNullException. Any name other than the stored one raises
        /// ArgumentOutOfRangeException. The comparison uses invariant culture and ignores case, so
        /// "condition" matches "Condition".
        /// </summary>
        public IStepParameter this[string parameterName]
        {
            get
            {
                if (parameterName == null)
                {
                    throw new ArgumentNullException("parameterName");
                }

                if (!parameterName.Equals(m_ParameterName, StringComparison.InvariantCultureIgnoreCase))
                {
                    throw new ArgumentOutOfRangeException();
                }

                return Parameter;
            }
        }

        /// <summary>
        /// This is an iterator block, so Parameter is not touched until the caller first calls
        /// MoveNext, and then exactly one item is yielded.
        /// </summary>
        public IEnumerator<IStepParameter> GetEnumerator()
        {
            yield return Parameter;
        }

        #endregion


        #region IEnumerable interface

        IEnumerator IEnumerable.GetEnumerator()
        {
            yield return Parameter;
        }

        #endregion


        #region private helpers
        /// <summary>
        /// Created once with the list's Context and Adaptee and kept in m_Parameter.
        /// </summary>
        private IStepParameter Parameter
        {
            get
            {
                if (m_Parameter == null)
                {
                    m_Parameter = new StepParameter(Context, null, Adaptee);
                }
                return m_Parameter;
            }
        }
        #endregion

        #region object vmembers

        /// <summary>
        /// The count is fixed at one, since the list always yields exactly its single parameter.
        /// </summary>
        public override string ToString()
        {
            return "Count=1";
        }

        #endregion
    }
}
