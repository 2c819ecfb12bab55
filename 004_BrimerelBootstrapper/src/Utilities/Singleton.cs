using System;
using System.Threading;

namespace Brimerel.Bootstrapper.Utilities {
   #region Class Singleton.

   /// <summary>
   /// Utility class to manage single instance applications.
   /// </summary>
   internal sealed class Singleton : IDisposable {
      #region Private Fields.

      private bool      m_Disposed;
      private Mutex     m_Mutex;

      #endregion

      #region Finalizer.

      /// <summary>
      /// Finalizer.
      /// </summary>
      ~Singleton()
      {
         Dispose(false);
      }
      #endregion

      #region Internal Properties.

      /// <summary>
      /// Gets whether the current instance owns the mutex.
      /// </summary>
      internal bool HasMutex {
         get;
         private set;
      }
      #endregion

      #region Internal Methods.

      /// <summary>
      /// Tries to acquire the application intance mutex.
      /// </summary>
      /// <returns>True, if mutex has been obtained.</returns>
      internal bool Acquire(string name)
      {
         // A name that already carries a scope prefix such as Local\ is used unchanged; otherwise
         // Global\ makes the lock shared across user sessions.
         var mutexName = name.Contains(@"\") ? name : @"Global\" + name;
         try {
            m_Mutex    = new Mutex(false, mutexName);
            // A zero timeout never blocks: false means another process holds the lock.
            HasMutex   = m_Mutex.WaitOne(0, false);
         }
         catch (AbandonedMutexException) {
            // The previous owner exited without releasing, but this wait still grants ownership.
            HasMutex = true;
         }
         catch (UnauthorizedAccessException) {
            HasMutex = false;
         }
         return HasMutex;
      }
      #endregion

		#region Protected/Private Methods.
#pragma warning disable 1591
    public void Dispose() {
      lock (this)  {
        Dispose(true);
        GC.SuppressFinalize(this);
      }

    }

    private void Dispose(bool disposing) {
      if (m_Disposed) return;


      if (disposing && m_Mutex != null && HasMutex) {
        // ReleaseMutex throws unless called on the thread that acquired it.
        m_Mutex.ReleaseMutex();
        m_Mutex.Close();
        m_Disposed = true;
      }
    }
#pragma warning restore 1591
    #endregion
  }

   #endregion

}
