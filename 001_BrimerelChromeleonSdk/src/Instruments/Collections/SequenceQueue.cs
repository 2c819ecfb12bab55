/*
 * Presents a bindable list of Chromeleon sequence queue items as an SDK ISequenceQueue of
 * ISequenceQueueItem wrappers. The constructor wraps the current items and then subscribes to the
 * adaptee's ListChanged event. Each change event that is not ItemChanged compares the ordered
 * sequence URIs and rebuilds every wrapper when they differ. Every change raises ListSynchronize
 * while the lock is held, then CollectionModified after it is released. All reads and rebuilds
 * after construction lock on the wrapper list itself.
 */
namespace Brimerel.Chromeleon.Sdk.Instruments.Collections
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using log4net;
    using ChromeleonIf = Dionex.Chromeleon.Instruments.Client.ISequenceQueueUiItem;
    using Dionex.Common.Utilities;
    using Brimerel.Chromeleon.Sdk.Common;
    using Brimerel.Chromeleon.Sdk.Interfaces.Instruments;
    using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Collections;
    using Brimerel.Chromeleon.Sdk.Interfaces.Instruments.Queue;
    using Brimerel.Chromeleon.Sdk.Instruments.Queue;

    /// <summary>
    /// Implements the sequence queue based on the <see cref="ISequenceQueueItem"/> and
    /// the actual Chromeleon SDK type
    /// </summary>
    internal class SequenceQueue : AdapterItem<SafeBindingList<ChromeleonIf>>, ISequenceQueue
    {

        private static readonly ILog s_Logger = LogManager.GetLogger( typeof( SequenceQueue ) );
        /// <summary>
        /// The wrapper list object is also the lock that every member uses after construction.
        /// </summary>
        private readonly SafeBindingList<ISequenceQueueItem> m_AdapterList = new SafeBindingList<ISequenceQueueItem>();

        /// <summary>
        ///     Fires after the adaptee list has been synchronized
        /// </summary>
        internal event EventHandler ListSynchronize;


        /// <summary>
        ///     Creates a new instance
        /// </summary>
        public SequenceQueue( SafeBindingList<ChromeleonIf> adaptee, Dionex.Chromeleon.Instruments.Client.IInstrument instrument )
            : base( adaptee )
        {
            Instrument = instrument;
            // Wrappers are built before SubscribeInternal attaches the change handler, so the
            // first change event compares against a filled list.
            Initialize();
            SubscribeInternal();
        }

        #region Private Properties

        internal Dionex.Chromeleon.Instruments.Client.IInstrument Instrument
        {
            get;
            private set;
        }

        #endregion Private Properties

        #region Private Methods

        /// <summary>
        ///     Handles the adaptees listchanged
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnAdapteeListChanged( object sender, ListChangedEventArgs e )
        {
            lock( this.m_AdapterList )
            {
                s_Logger.InfoFormat( "Queue adaptee changed: {0}", e.ListChangedType );

                // synchronize the adapted list if the adaptee has actual been changed
                if( e.ListChangedType != ListChangedType.ItemChanged )
                {
                    // ItemChanged events skip this check. A rebuild runs only when the sequence
                    // URIs differ in order or count, e.g. an adaptee of A,B,C against wrappers
                    // A,C,B.
                    if( this.UpdateRequired() == true )
                    {
                        this.Reset();
                    }
                }

                // Raised inside the lock on every change, whether or not a rebuild happened, so
                // its handlers run while other readers wait.
                this.OnListSynchronize( EventArgs.Empty );
            }

            // Raised after the lock is released, also on every change event including ItemChanged.
            this.FireCollectionModified( EventArgs.Empty );
        }

        /// <summary>
        ///     Determines the index of the wrapped sequence item.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public int IndexOf( ISequenceQueueItem item )
        {
            lock( this.m_AdapterList )
            {
                return this.m_AdapterList.IndexOf( item );
            }
        }

        /// <summary>
        ///     Fires the ListSynchronize event
        /// </summary>
        /// <param name="e"></param>
        protected virtual void OnListSynchronize( EventArgs e )
        {
            if( this.ListSynchronize != null )
            {
                this.ListSynchronize( this, e );
            }
        }

        /// <summary>
        ///     Initializes the adapter list
        /// </summary>
        private void Initialize()
        {
            // Runs only from the constructor, without the lock and before any handler is attached.
            foreach( var item in this.Adaptee )
            {
                var sdkItem = this.GetSdkWrapper( item );
                this.m_AdapterList.Add( sdkItem );
            }
        }

        /// <summary>
        ///     Wires up the internal event handlers
        /// </summary>
        private void SubscribeInternal()
        {
            // The ambient SynchronizationContext is cleared while the handler is attached and
            // restored in finally, even if subscribing throws, so the subscription is made with no
            // context current.
            var syncContext = SynchronizationContext.Current;
            try
            {
                SynchronizationContext.SetSynchronizationContext( null );
                this.Adaptee.ListChanged += this.OnAdapteeListChanged;
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext( syncContext );
            }
        }


        #region Reset

        /// <summary>
        ///     Transmits all items from the adaptee list to the adapter list
        /// </summary>
        private void Reset()
        {
            lock( this.m_AdapterList )
            {
                // An empty adaptee snapshot leaves the wrapper list empty after this clear.
                m_AdapterList.Clear();

                var adapteeList = Adaptee.SafeToList();

                if( adapteeList.Count > 0 )
                {
                    // New wrappers are gathered in a local list and added in one AddMany call.
                    var adapterList = new List<ISequenceQueueItem>();

                    foreach( var item in adapteeList )
                    {
                        var uri = item.SequenceUri;
                        var adaptedItem = this.m_AdapterList.FirstOrDefault( ( item2 ) =>
                        {
                            return UriHelper.IsUriMatch( item2.SequenceUri, uri );
                        } );
                        adapterList.Add( adaptedItem ?? this.GetSdkWrapper( item ) );
                    }

                    m_AdapterList.AddMany( adapterList );
                }

            }
        }

        #endregion

        /// <summary>
        ///     Fires the collection modified event
        /// </summary>
        /// <param name="args"></param>
        private void FireCollectionModified( EventArgs args )
        {
            var handler = this.CollectionModified;
            if( handler != null )
            {
                handler( this, args );
            }
        }

        protected bool UpdateRequired()
        {
            lock( this.m_AdapterList )
            {
                // SequenceUri values are compared pairwise with UriHelper.UriComparer. The adaptee
                // is enumerated directly here, whereas Reset works from a SafeToList snapshot.
                if( this.m_AdapterList.Select( item => item.SequenceUri ).SequenceEqual( Adaptee.Select( item => item.SequenceUri ), UriHelper.UriComparer ) == false )
                {
                    return true;
                }
            }

            return false;
        }


        protected ISequenceQueueItem GetSdkWrapper( ChromeleonIf adaptee )
        {
            // Each call creates a fresh SequenceQueueItem that holds the adaptee item and this
            // queue.
            return new SequenceQueueItem( adaptee, this );
        }

        #endregion Private Methods

        #region ISequenceQueue implementation

        public ISequenceQueueItem this[int index]
        {
            get
            {
                lock( this.m_AdapterList )
                {
                    // Out-of-range indexes return null instead of throwing, e.g. index 2 or -1 on
                    // a two-item queue.
                    if( index >= 0 && index < this.m_AdapterList.Count )
                    {
                        return this.m_AdapterList[index];
                    }
                }

                return null;
            }
        }

        public int Count
        {
            get
            {
                lock( this.m_AdapterList )
                {
                    return this.m_AdapterList.Count;
                }
            }
        }

        /// <summary>
        /// Fires after the collection has been modified
        /// </summary>
        public event EventHandler CollectionModified;

        public IEnumerator<ISequenceQueueItem> GetEnumerator()
        {
            lock( this.m_AdapterList )
            {
                // The enumerator runs over the list that SafeToList produces while the lock is
                // held, and the lock is released before the caller iterates.
                return this.m_AdapterList.SafeToList().GetEnumerator();
            }
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            lock( this.m_AdapterList )
            {
                return this.m_AdapterList.SafeToList().GetEnumerator();
            }
        }

        #endregion ISequenceQueue implementation
    }
}
