/*
 * Base class for script steps: it exposes the node's children as a StepList, reads and writes the
 * node's comment, and reads or writes one value through the first entry of the parameter list each
 * derived step supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dionex.Chromeleon.InstrumentMethod.Interfaces;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Symbols;
using Brimerel.Chromeleon.Sdk.Properties;

namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodScript
{
	internal abstract class Step : ScriptElement, IStep
	{
		#region Constructors, Destructors, dispose

		/// <summary>
		/// Shared by steps that take no parameters, such as comment steps.
		/// </summary>
		protected static readonly IStepParameterList EmptyParameterList = new EmptyStepParameterList();
		
		public Step(ScriptContext context, ISyntaxNode adaptee)
			:base(context, adaptee)
		{
			// Replaces the empty collection set by ScriptElement, so Steps can return this
			// StepList.
			this.Elements = new StepList(this.Context, adaptee.Children);
		}

		#endregion

		#region properties, indexers events

		public IList<IStep> Steps
		{
			get { return this.Elements as StepList; }
		}

		public bool Disabled
		{
			get { return false; }
		}

		public abstract StepType StepType { get; }

        public virtual ISymbol Symbol
		{
			get { return null; }
		}

		public virtual string Comment
		{
            get { return this.Adaptee.Comment; }
			set
			{
				// A null comment is rejected before the node is changed.
				if (value == null)
				{
					throw new ArgumentNullException("value");
				}
				this.Adaptee.Comment = value;
			}
		}

		public double? ValueAsDouble
		{
			get
			{
				// With no parameters the getter returns null instead of failing, while the setter
				// below throws a ScriptException.
				var parameter = this.Parameters.FirstOrDefault();
				if (parameter != null)
				{
					return parameter.Expression.ValueAsDouble;
				}
				return null;
			}
			set
			{
				var parameter = this.Parameters.FirstOrDefault();
				if (parameter != null)
				{
					parameter.Expression.ValueAsDouble = value;
				}
				else
				{
					throw new ScriptException(Resources.ScriptErrorCannotSetValue);
				}
			}
		}

		public string ValueAsString
		{
			get
			{
				var parameter = this.Parameters.FirstOrDefault();
				if (parameter != null)
				{
					return parameter.Expression.ValueAsString;
				}
				return null;
			}
			set
			{
				var parameter = this.Parameters.FirstOrDefault();
				if (parameter != null)
				{
					parameter.Expression.ValueAsString = value;
				}
				else
				{
					throw new ScriptException(Resources.ScriptErrorCannotSetValue);
				}
			}
		}

		public bool ValueIsDouble
		{
			get
			{
				// Both type checks report false for a step with no parameters, such as a comment
				// step.
				var parameter = this.Parameters.FirstOrDefault();
				if (parameter != null)
				{
					return parameter.Expression.ValueIsDouble;
				}
				return false;
			}
		}

		public bool ValueIsString
		{
			get
			{
				var parameter = this.Parameters.FirstOrDefault();
				if (parameter != null)
				{
					return parameter.Expression.ValueIsString;
				}
				return false;
			}
		}

        /// <summary>
        /// Derived steps supply both members: a comment step returns success and the shared empty
        /// list, a command step builds them from its node.
        /// </summary>
        public abstract IValidationResult ParameterValidationState { get; }

        public abstract IStepParameterList Parameters { get; }

		#endregion

	}
}
