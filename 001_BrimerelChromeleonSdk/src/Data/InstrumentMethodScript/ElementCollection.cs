/*
 * Presents an ISyntaxNodeCollection as a sequence of IScriptElement wrappers. Enumeration and
 * counting go through AdapterList, which is built over the adaptee with the context's
 * ElementMapper. The protected helpers let subclasses change the adaptee collection: they check
 * that the element comes from the same ScriptContext, map the wrapper back to its adaptee node,
 * translate the wrapper position into an adaptee position, and run the change through
 * PerformScriptAction. Context, Adaptee and AdapterList are the shared state all of these steps
 * rely on.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Data.InstrumentMethodScript;
using Brimerel.Chromeleon.Sdk.Properties;
using Dionex.Chromeleon.InstrumentMethod.Interfaces;

namespace Brimerel.Chromeleon.Sdk.Data.InstrumentMethodScript
{
    internal class ElementCollection : ScriptAdapterItem<ISyntaxNodeCollection>, IEnumerable<IScriptElement>
    {
        public ElementCollection(ScriptContext context, ISyntaxNodeCollection adaptee)
            : base(context, adaptee)
        {
            // ElementMapper is what turns each ISyntaxNode into its IScriptElement wrapper. Both
            // enumerators and every index helper depend on this list.
            AdapterList = new AdapterList<ISyntaxNode, IScriptElement, ISyntaxNodeCollection>(adaptee, context.ElementMapper);
        }


        #region IEnumerable<> interface

        IEnumerator<IScriptElement> IEnumerable<IScriptElement>.GetEnumerator()
        {
            return AdapterList.GetEnumerator();
        }

        #endregion

        #region IEnumerable interface

        IEnumerator IEnumerable.GetEnumerator()
        {
            return AdapterList.GetEnumerator();
        }

        #endregion

        #region element list helpers
        protected AdapterList<ISyntaxNode, IScriptElement, ISyntaxNodeCollection> AdapterList { get; set; }


        /// <summary>
        /// The ownership check runs first, so an element from another script is rejected before
        /// anything is mapped or inserted. The wrapper index is never passed straight to the
        /// adaptee; AdapterList supplies the matching insert position.
        /// </summary>
        protected void InsertElement(int index, IScriptElement item)
        {
            CheckElementBelongsToThisScript(item);

            var cmItem = Context.ElementMapper.GetAdaptee(item);
            var cmIndex = AdapterList.GetAdapteeInsertIndex(index);

            PerformScriptAction(() => Adaptee.Insert(cmIndex, cmItem));
        }

        /// <summary>
        /// The upper bound is inclusive because inserting at Count appends. For example, with
        /// Count=3 the valid indices are 0 to 3, and 3 adds after the last element.
        /// </summary>
        protected bool IsValidInsertIndex(int index)
        {
            return index >= 0 && index <= AdapterList.Count;
        }

        /// <summary>
        /// Returns false only when the element found at the index is null. Otherwise the wrapper
        /// index is converted by AdapterList before the adaptee entry is removed.
        /// </summary>
        protected bool RemoveElementAt(int index)
        {
            var el = this.ElementAt(index);
            if (el == null)
            {
                return false;
            }
            var adapteeIndex = AdapterList.GetAdapteeIndex(index);

            PerformScriptAction(() => Adaptee.RemoveAt(adapteeIndex));
            return true;
        }

        protected void AddElement(IScriptElement el)
        {
            CheckElementBelongsToThisScript(el);

            var newEl = Context.ElementMapper.GetAdaptee(el);
            PerformScriptAction(() => Adaptee.Add(newEl));
        }
        #endregion

        #region object vmembers

        public override string ToString()
        {
            return string.Format("Count={0}", AdapterList.Count);
        }

        #endregion

        #region private helpers
        /// <summary>
        /// Compares the element's ScriptContext with this collection's. A mismatch raises a
        /// ScriptException rather than letting a node from another script be inserted.
        /// </summary>
        private void CheckElementBelongsToThisScript(IScriptElement el)
        {
            var adapter = el as ScriptElement;
            if (adapter.Context != Context)
            {
                throw new ScriptException(Resources.ScriptErrorCannotImportElementFromOtherScript);
            }
        }
        #endregion
    }
}
