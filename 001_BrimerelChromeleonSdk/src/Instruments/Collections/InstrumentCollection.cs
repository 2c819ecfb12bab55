/*
 * Keeps a list of SDK instrument wrappers in step with a Chromeleon binding list of instruments.
 * UpdateRequired compares both lists by application URI, and Reset rebuilds the wrapper list.
 * Wrappers come from the instrument access cache rather than being newly created. Both steps run
 * under ThisLock.
 */
using System.Collections.Generic;
using System.Linq;
using Dionex.Common.Utilities;
using Brimerel.Chromeleon.Sdk.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Common;
using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
using Brimerel.Chromeleon.Sdk.Properties;
using IChromeleonInstrument = Dionex.Chromeleon.Instruments.Client.IInstrument;

namespace Brimerel.Chromeleon.Sdk.Instruments.Collections
{
    internal class InstrumentCollection : NotifyCollection<IChromeleonInstrument, IInstrument>
    {
        #region Constructors and Destructor

        public InstrumentCollection(SafeBindingList<IChromeleonInstrument> adaptee)
            : base(adaptee)
        {
        }

        #endregion

        #region Overrides / Implementations

        protected override bool UpdateRequired(IList<IChromeleonInstrument> adapteeList)
        {
            lock (ThisLock)
            {
                // The comparison is positional: the same URIs in a different order, or a different
                // count, counts as a change. URIs are compared with UriHelper.UriComparer.
                if (!AdapterList.Select(item => item.ApplicationUri).SequenceEqual(adapteeList.Select(item => item.ApplicationUri), UriHelper.UriComparer))
                {
                    return true;
                }
            }
            return false;
        }

        protected override void Reset(IList<IChromeleonInstrument> adapteeList)
        {
            lock (ThisLock)
            {
                AdapterList.Clear();
                // The list is cleared and refilled inside the lock.
                AdapterList.AddMany(adapteeList.Select(GetSdkWrapper));
            }
        }

        protected override IInstrument GetSdkWrapper(IChromeleonInstrument adaptee)
        {
            // Requires the global instrument access to be the concrete InstrumentAccess class,
            // because only it offers the cache lookup. Anything else throws SdkException.
            var instrumentAccess = CmSdk.GetInstrumentAccess() as InstrumentAccess;
            if (instrumentAccess == null)
            {
                throw new SdkException(Resources.InternalError);
            }
            return instrumentAccess.GetInstrumentFromCache(adaptee);
        }

        #endregion
    }
}
