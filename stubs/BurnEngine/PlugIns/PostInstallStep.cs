// Stand-in for the post-install plug-ins that the bootstrapper application's ConfigurationModel and
// InstallationQualificationModel load by name from the bundle configuration and drive through
// dynamic: the members they call, raising PropertyChanged as the step goes and Complete at its end.
// The machine's state is the Burn engine stand-in's state file (BURN_ENGINE_STATE_FILE).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace BurnEngine.PlugIns
{
    public abstract class PostInstallStep : INotifyPropertyChanged
    {
        private string m_State = "NotRun";
        private readonly List<string> m_ErrorMessages = new List<string>();

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler Complete;

        public string State
        {
            get { return m_State; }
            protected set { m_State = value; Notify("State"); }
        }

        public IEnumerable<string> ErrorMessages { get { return m_ErrorMessages.ToArray(); } }

        protected bool IsCanceled { get; private set; }

        /// <summary>The state file's folder: the plug-ins write their files next to it.</summary>
        protected static string StateFile
        {
            get { return Environment.GetEnvironmentVariable("BURN_ENGINE_STATE_FILE") ?? Path.Combine(Path.GetTempPath(), "BurnEngineState.xml"); }
        }

        protected static string OutputFolder { get { return Path.GetDirectoryName(StateFile); } }

        public void Cancel()
        {
            IsCanceled = true;
        }

        public void Run()
        {
            State = "Running";
            try
            {
                State = RunCore();
            }
            catch (Exception exception)
            {
                AddError(exception.Message);
                State = "Error";
            }
            Complete?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>Does the step's work; returns the final state (Success, Error, Canceled).</summary>
        protected abstract string RunCore();

        protected void AddError(string message)
        {
            m_ErrorMessages.Add(message);
            Notify("ErrorMessages");
        }

        protected void Notify(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
