/*
 * Adapts a Chromeleon command symbol and exposes its child symbols as a parameter list that is
 * built lazily.
 */
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;

namespace Brimerel.Chromeleon.Sdk.Instruments.Symbols
{
	using Symbols = Dionex.Chromeleon.Common.Symbols.Interfaces;

	internal class Command : Symbol, ICommand
	{
        public Command(ClientSymbols symbols, Symbols.ICommand adaptee)
			: base(symbols, adaptee)
		{
		}

	    Symbols.ICommand CommandAdaptee
	    {
	        get { return Adaptee as Symbols.ICommand; }
	    }

        /// <summary>
        /// Built on the first read of Parameters and reused after that, so repeated reads return
        /// the same list wrapping the adaptee's children.
        /// </summary>
        ParameterList m_Parameters;
        public IParameterList Parameters
	    {
	        get
	        {
	            if (m_Parameters == null)
	            {
                    m_Parameters = new ParameterList(Symbols, Adaptee.Children);
	            }
	            return m_Parameters;
	        }
	    }
	}
}
