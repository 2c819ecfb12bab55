/*
 * Lists the time steps of one stage. Index access, insert, remove and count use AdapterList and
 * the ElementCollection helpers. GetOrInsertTimeStep goes through the owning Stage's node to find
 * or create the time step for a given time. That owning Stage is held from construction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using ICmSyntaxNode = Dionex.Chromeleon.InstrumentMethod.Interfaces.ISyntaxNode;
using ICmSyntaxNodeCollection = Dionex.Chromeleon.InstrumentMethod.Interfaces.ISyntaxNodeCollection;
using ICmTimeStepNode = Dionex.Chromeleon.InstrumentMethod.Interfaces.ITimeStepNode;

namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodScript
{
    internal class TimeStepList : ElementCollection, ITimeStepList
    {
        public TimeStepList(ScriptContext context, ICmSyntaxNodeCollection adaptee, Stage stage)
            : base(context, adaptee)
        {
           this.Stage = stage;
        }

        /// <summary>
        /// Used only by GetOrInsertTimeStep, to reach the stage node.
        /// </summary>
        Stage Stage {get; set;}

        #region ITimeStepList
        public ITimeStep this[int index]
        {
            get
            {
                if (!AdapterList.IsValidIndex(index))
                {
                   throw new IndexOutOfRangeException("index");
                }
                // Fetched by position through AdapterList, as the ITimeStep adapter.
                return AdapterList.GetElementAt<ITimeStep>(index);
            }
        }

        public int IndexOf(ITimeStep item)
        {
            return AdapterList.IndexOf(item);
        }

        public void Insert(int index, ITimeStep item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            // Insert uses the collection's insert-index rule, not the element-index check that
            // RemoveAt and the indexer use.
            if(!IsValidInsertIndex(index))
            {
                throw new IndexOutOfRangeException("index");
            }
            InsertElement(index, item);
        }

        public void RemoveAt(int index)
        {
            if(!AdapterList.IsValidIndex(index))
            {
                throw new IndexOutOfRangeException("index");
            }
            RemoveElementAt(index);
        }

        public int Count
        {
            get { return AdapterList.Count; }
        }

       

        public void Add(ITimeStep item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            AddElement(item);
        }

        // Time shall be passed as MethodTime
        public ITimeStep GetOrInsertTimeStep(MethodTime time)
        {
            // The time is converted to the model's form before entering the script action.
            var cmTime = ScriptHelpers.CmMethodTime(time);
            ICmTimeStepNode cmNode = null;
            // Passes true as the create flag. The call runs inside PerformScriptAction so the edit
            // follows the script's rules, and cmNode is captured for the return below.
            PerformScriptAction(()=> cmNode = Stage.StageAdaptee.GetOrCreateTimeStepNode(cmTime, true, Context.EditContext));
            return Context.ElementMapper.GetAdapter<ITimeStep>(cmNode);
        }

        #endregion

        #region IEnumerator<ITimeStep> implementation

        public IEnumerator<ITimeStep> GetEnumerator()
        {
            // Enumeration yields only ITimeStep adapters.
            return AdapterList.OfType<ITimeStep>().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return AdapterList.OfType<ITimeStep>().GetEnumerator();
        }

        #endregion

    }
}
