/*
 * Wraps an execute delegate and an optional predicate as a WPF ICommand. CanExecute consults the
 * predicate only when one was supplied, and change notifications come from WPF's global command
 * requery rather than from this object.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace PhoneCleanUI.Command
{
    public class RelayCommand : ICommand
    {
        readonly Action<object> _execute;
        /// <summary>
        /// May be null; a null predicate makes the command always executable.
        /// </summary>
        readonly Predicate<object> _canExecute;

        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            if (execute == null)
            {
                throw new ArgumentNullException("execute");
            }

            _execute = execute;
            _canExecute = canExecute;
        }

        [DebuggerStepThrough]
        public bool CanExecute(object parameter)
        {
            // With no predicate this short-circuits to true, so the parameter is ignored.
            return _canExecute == null || _canExecute(parameter);
        }

        /// <summary>
        /// Subscribers are attached to CommandManager.RequerySuggested, so WPF raises the event
        /// whenever it re-evaluates commands, such as after input or focus changes; no per-command
        /// raise method exists.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add
            {
                CommandManager.RequerySuggested += value;
            }
            remove
            {
                CommandManager.RequerySuggested -= value;
            }
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }
    }
}
