/*
 * Two ICommand implementations that wrap delegates: one ignores the command parameter, the other
 * casts it to T. Without a can-execute delegate the command is always enabled. CanExecuteChanged
 * is forwarded to CommandManager.RequerySuggested, so the commands never raise it themselves; WPF
 * calls CanExecute again when its command manager requeries, for example after input or focus
 * changes.
 */
namespace Brimerel.Bootstrapper.WpfHelper.Mvvm
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// A command that runs a delegate. CanExecute is queried again whenever WPF suggests a requery.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        private readonly Action m_Execute;
        private readonly Func<bool> m_CanExecute;

        public DelegateCommand(Action execute, Func<bool> canExecute = null)
        {
            m_Execute = execute;
            m_CanExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return m_CanExecute == null || m_CanExecute();
        }

        public void Execute(object parameter)
        {
            // Execute does not check CanExecute; WPF command sources check it before invoking.
            m_Execute();
        }
    }

    /// <summary>
    /// A command that runs a delegate with the command parameter.
    /// </summary>
    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> m_Execute;
        private readonly Func<T, bool> m_CanExecute;

        public DelegateCommand(Action<T> execute, Func<T, bool> canExecute = null)
        {
            m_Execute = execute;
            m_CanExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // The cast throws when the parameter is not a T, and a null parameter throws when T is
            // a value type; Execute casts the same way.
            return m_CanExecute == null || m_CanExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            m_Execute((T)parameter);
        }
    }
}
