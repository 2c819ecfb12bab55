/*
 * A parameter list with no entries, for steps that take no parameters.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;

namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodScript
{
    internal class EmptyStepParameterList : IStepParameterList
    {
        /// <summary>
        /// Filled lazily by Parameters with Enumerable.Empty, so both enumerators yield nothing.
        /// </summary>
        IEnumerable<IStepParameter> m_Parameters;


        public EmptyStepParameterList()
        {
        }


        #region IStepParameterList interface

        /// <summary>
        /// Every name, including null, raises ArgumentOutOfRangeException because the list has no
        /// entries to match.
        /// </summary>
        public IStepParameter this[string parameterName]
        {
            get
            {
                throw new System.ArgumentOutOfRangeException("No step parameter available");
            }
        }

        public IEnumerator<IStepParameter> GetEnumerator()
        {
            return Parameters.GetEnumerator();
        }

        #endregion


        #region IEnumerable interface

        IEnumerator IEnumerable.GetEnumerator()
        {
            return Parameters.GetEnumerator();
        }

        #endregion


        #region private helpers
        private IEnumerable<IStepParameter> Parameters
        {
            get
            {
                if (m_Parameters == null)
                {
                    m_Parameters = Enumerable.Empty<IStepParameter>();
                }
                return m_Parameters;
            }
        }
        #endregion
    }
}
