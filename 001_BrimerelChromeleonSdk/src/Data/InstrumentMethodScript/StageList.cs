/*
 * Presents the stage nodes of a method script as IStage adapters. The name indexer scans the
 * existing stage nodes with a case-sensitive match. GetOrInsertStage and Contains instead ask the
 * method itself through Context.CmMethod.GetStage, passing true or false as the create flag.
 * Enumeration yields only those AdapterList items that are stages, so other elements in the same
 * node collection are skipped. Edits run inside PerformScriptAction, and adapters come from
 * Context.ElementMapper.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using Brimerel.Chromeleon.Sdk.Utilities;
using ICmCommandStepNode = Dionex.Chromeleon.InstrumentMethod.Interfaces.ICommandStepNode;
using ICmConditionNode = Dionex.Chromeleon.InstrumentMethod.Interfaces.IConditionNode;
using ICmExpression = Dionex.Chromeleon.InstrumentMethod.Interfaces.IExpression;
using ICmMethodNode = Dionex.Chromeleon.InstrumentMethod.Interfaces.IMethodNode;
using ICmStageNode = Dionex.Chromeleon.InstrumentMethod.Interfaces.IStageNode;
using ICmStepNode = Dionex.Chromeleon.InstrumentMethod.Interfaces.IStepNode;
using ICmSyntaxNode = Dionex.Chromeleon.InstrumentMethod.Interfaces.ISyntaxNode;
using ICmSyntaxNodeCollection = Dionex.Chromeleon.InstrumentMethod.Interfaces.ISyntaxNodeCollection;
using ICmTimeStepNode = Dionex.Chromeleon.InstrumentMethod.Interfaces.ITimeStepNode;

namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodScript
{
    internal class StageList : ElementCollection, IStageList
    {
        public StageList(ScriptContext context, ICmSyntaxNodeCollection adaptee)
            : base(context, adaptee)
        {
        }

        #region IStageList

        public IStage this[string name]
        {
            get
            {
                // Checked first so that a null name reports ArgumentNullException instead of
                // falling through to the not-found case.
                if (name == null)
                {
                    throw new ArgumentNullException("name");
                }

                var result = FindStage(name);
                if (result == null)
                {
                    // Unlike GetOrInsertStage, the indexer never creates a stage; an unknown name
                    // always throws.
                    throw new ArgumentOutOfRangeException("name");
                }
                return result;
            }
        }

        /// <summary>
        /// Asks the method to find the stage or create it, passing true as the create flag; the
        /// edit goes through PerformScriptAction so it obeys the script's edit rules.
        /// </summary>
        public IStage GetOrInsertStage(string name)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            // Captured by the lambda below so that the result of the call made inside
            // PerformScriptAction can be returned afterwards.
            ICmSyntaxNode cmStage = null;
            PerformScriptAction(() => cmStage = Context.CmMethod.GetStage(name, true, Context.EditContext));
            return Context.ElementMapper.GetAdapter<IStage>(cmStage);
        }

        public bool Contains(string name)
        {
            // Passes false as the create flag, so this only queries and runs outside any script
            // action.
            return Context.CmMethod.GetStage(name, false, Context.EditContext) != null;
        }

        #endregion

        #region private methods

        private IStage FindStage(string name)
        {
            // InvariantCulture comparison is case-sensitive, so "Gradient" does not match
            // "gradient". This differs from the case-insensitive parameter lookup. OfType skips
            // nodes that are not stage nodes.
            var stage = (Adaptee.OfType<ICmStageNode>()).FirstOrDefault(node => node.Definition.Name.Equals(name, StringComparison.InvariantCulture));
            return Context.ElementMapper.GetAdapter<IStage>(stage);
        }
        #endregion

        #region IList<IStage> implementation

        public IEnumerator<IStage> GetEnumerator()
        {
            // OfType drops adapters that are not IStage.
            return AdapterList.OfType<IStage>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return AdapterList.OfType<IStage>().GetEnumerator();
        }

        #endregion

    }
}
