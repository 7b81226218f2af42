/*
 * Wraps an action and an optional predicate as a WPF ICommand so that view models can expose
 * commands for binding. Execute forwards to the action and CanExecute forwards to the predicate.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace DriverInstall.Utilities
{
    public class RelayCommand : ICommand
    {
        readonly Action<object> _execute;

        readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        /// <summary>
        /// Creates a new command.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        /// <param name="canExecute">The execution status logic.</param>
        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            // The action is required; only the predicate may be omitted.
            if (execute == null)
                throw new ArgumentNullException("execute");

            _execute = execute;
            _canExecute = canExecute;
        }

        [DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // With no predicate the command is always enabled.
            return _canExecute == null ? true : _canExecute(parameter);
        }

        /// <summary>
        /// Forwarding to CommandManager.RequerySuggested lets WPF re-check CanExecute on its own
        /// triggers, such as focus and input changes, so the command never raises the event itself.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
