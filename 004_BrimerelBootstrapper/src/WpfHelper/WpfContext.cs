/*
 * Wraps one Dispatcher so that code on any thread can run work on the dispatcher's thread. From
 * another thread, the BeginInvoke variants queue the action and return at once, while the Invoke
 * variants block the caller until the action has run. On the dispatcher's own thread both kinds
 * run the action inline and synchronously. The shutdown events go straight to the dispatcher.
 * BeginDispatcherShutdown queues the shutdown at Normal priority, so work queued earlier at that
 * priority or higher runs first.
 */
namespace Brimerel.Bootstrapper.WpfHelper
{
    using System;
    using System.Windows.Threading;

    /// <summary>
    /// The UI thread's dispatcher. Work from other threads is passed to it; work on the UI thread
    /// runs at once.
    /// </summary>
    internal sealed class WpfContext
    {
        private readonly Dispatcher m_Dispatcher;

        internal WpfContext(Dispatcher dispatcher)
        {
            m_Dispatcher = dispatcher;
        }

        internal event EventHandler ShutdownFinished
        {
            add { m_Dispatcher.ShutdownFinished += value; }
            remove { m_Dispatcher.ShutdownFinished -= value; }
        }

        internal event EventHandler ShutdownStarted
        {
            add { m_Dispatcher.ShutdownStarted += value; }
            remove { m_Dispatcher.ShutdownStarted -= value; }
        }

        internal void BeginDispatcherShutdown()
        {
            m_Dispatcher.BeginInvokeShutdown(DispatcherPriority.Normal);
        }

        internal void BeginInvokeIfRequired(Action action)
        {
            if (m_Dispatcher.CheckAccess())
                action();
            else
                m_Dispatcher.BeginInvoke(action);
        }

        internal void BeginInvokeIfRequired<T>(Action<T> action, T arg)
        {
            BeginInvokeIfRequired(() => action(arg));
        }

        internal void BeginInvokeIfRequired<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            BeginInvokeIfRequired(() => action(arg1, arg2));
        }

        internal void InvokeIfRequired(Action action)
        {
            // The caller waits until the action has run on the dispatcher thread, and an exception
            // thrown by the action is rethrown to the caller.
            if (m_Dispatcher.CheckAccess())
                action();
            else
                m_Dispatcher.Invoke(action);
        }

        internal void InvokeIfRequired<T1, T2>(Action<T1, T2> action, T1 arg1, T2 arg2)
        {
            InvokeIfRequired(() => action(arg1, arg2));
        }
    }
}
