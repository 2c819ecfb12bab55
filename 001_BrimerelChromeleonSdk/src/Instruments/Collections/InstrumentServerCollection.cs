/*
 * Keeps a list of SDK instrument server wrappers in step with a bindable list of Chromeleon
 * instrument servers, through the hooks of the base notify collection. A refresh is needed only
 * when the ordered server addresses differ. When one is needed, the whole wrapper list is rebuilt
 * from wrappers that the instrument access cache supplies.
 */
namespace Brimerel.Chromeleon.Sdk.Instruments.Collections
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ChromeleonIf = Dionex.Chromeleon.Instruments.Client.IInstrumentServer;
    using Dionex.Common.Utilities;
    using Brimerel.Chromeleon.Sdk.Common;
    using Brimerel.Chromeleon.Sdk.Interfaces.Common;
    using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
    using Brimerel.Chromeleon.Sdk.Properties;

    internal class InstrumentServerCollection : NotifyCollection<ChromeleonIf, IInstrumentServer>
    {
        public InstrumentServerCollection( SafeBindingList<ChromeleonIf> adaptee )
        : base( adaptee )
        {
        }


        protected override bool UpdateRequired( IList<ChromeleonIf> adapteeList )
        {
            lock( this.ThisLock )
            {
                // Comparison is pairwise and in order, so the same addresses in a new order count
                // as a change, as does any difference in length.
                if( this.AdapterList.Select( item => item.Address ).SequenceEqual( adapteeList.Select( item => item.Address ), UriHelper.UriComparer ) == false )
                {
                    return true;
                }
            }

            return false;
        }


        protected override void Reset( IList<ChromeleonIf> adapteeList )
        {
            lock( this.ThisLock )
            {
                this.AdapterList.Clear();
                // Clearing and refilling happen under one lock, so readers that take ThisLock
                // never see a partly filled list.
                this.AdapterList.AddMany( adapteeList.Select( this.GetSdkWrapper ) );
            }
        }

        /// <summary>
        /// Returns the wrapped instrument server from the type system
        /// </summary>
        /// <param name="adaptee"></param>
        /// <returns></returns>
        protected override IInstrumentServer GetSdkWrapper( ChromeleonIf adaptee )
        {
            var instrumentAccess = Brimerel.Chromeleon.Sdk.Common.CmSdk.GetInstrumentAccess() as Brimerel.Chromeleon.Sdk.Instruments.InstrumentAccess;
            // The as cast gives null both when no access object is returned and when it is some
            // other implementation, and both cases raise an internal error.
            if( instrumentAccess == null )
            {
                throw new SdkException( Resources.InternalError );
            }
            // Wrappers are fetched from the instrument access cache rather than constructed here.
            return instrumentAccess.GetInstrumentServerFromCache( adaptee );
        }
    }
}
