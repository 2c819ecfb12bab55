/*
 * Wraps a syntax node as a script element: parent lookups go through the context's element mapper,
 * removal runs as a script action in the context, and node errors become script element errors.
 */
using System.Collections.Generic;
using System.Linq;
using Dionex.Chromeleon.InstrumentMethod.Interfaces;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;

namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodScript
{
	internal class ScriptElement : ScriptAdapterItem<ISyntaxNode>, IScriptElement
	{
		#region Constructors, Destructors, dispose

		public ScriptElement(ScriptContext context, ISyntaxNode adaptee)
			: base(context, adaptee)
		{
			// Starts with no child elements; derived classes such as Step replace this collection.
			this.Elements = Enumerable.Empty<IScriptElement>();

		}

		#endregion

		#region properties, indexers events

        public IEnumerable<IScriptElement> Elements { get; protected set; }

		public IScript Script
		{
			get
			{
				if (Adaptee.Parent != null)
				{
					return Context.RootElement;
				}
				return null;
			}
		}

		#endregion

		#region methods


		public void Remove()
		{
			PerformScriptAction(() => Adaptee.Remove());
		}

		public string DisplayName
		{
			get { return Adaptee.DisplayName; }
		}

		public IScriptElement Parent
		{
			get { return Context.ElementMapper.GetAdapter(Adaptee.Parent); }
		}

		public IEnumerable<IScriptElementError> GetErrors()
		{
		    if (!Adaptee.HasError)
		    {
                // Early exit
		        return Enumerable.Empty<IScriptElementError>();
		    }

			// Get error messages
            var cmErrors = new List<SyntaxNodeError>();
			Adaptee.GetErrors(cmErrors);

			// Errors whose property maps to no known location come back invalid from CreateError
			// and are filtered out here.
			return cmErrors.Select(err => ScriptElementError.CreateError(this, err)).Where(err => err.IsValid).Cast<IScriptElementError>();
		}
	    #endregion
	}
}
