/*
 * Dispose calls the virtual Dispose(true) and then suppresses finalization; subclasses override
 * Dispose(bool), which does nothing here, to release what they hold.
 */
namespace Brimerel.Bootstrapper.WpfHelper.Mvvm
{
    using System;
    using System.ComponentModel;

    /// <summary>
    /// Base of the view models: change notification for bindings and disposal of subscriptions.
    /// </summary>
    public abstract class ViewModel : INotifyPropertyChanged, IDisposable
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
        }

        protected void OnPropertyChanged(string propertyName)
        {
            // The local copy stops an unsubscribe on another thread, between the check and the
            // call, from causing a call on null.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
