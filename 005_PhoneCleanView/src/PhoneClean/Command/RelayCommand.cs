/*
 * ICommand that forwards Execute and CanExecute to delegates given at construction, so view models
 * can bind buttons to plain methods.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;

namespace PhoneClean.Command {
  public class RelayCommand : ICommand {
    private readonly Action<object> _execute;

    private readonly Predicate<object> _canExecute;

    public RelayCommand(Action<object> execute) : this(execute, null) {
    }

    public RelayCommand(Action<object> execute, Predicate<object> canExecute) {
      if (execute == null) {
        throw new ArgumentNullException("execute");
      }
      _execute = execute;
      _canExecute = canExecute;
    }

    [DebuggerStepThrough]
    public bool CanExecute(object parameter) {
      // With no predicate the command is always enabled.
      return _canExecute == null || _canExecute.Invoke(parameter);
    }

    /// <summary>
    /// Subscribers go to CommandManager.RequerySuggested, so WPF decides when bound controls
    /// re-query CanExecute.
    /// </summary>
    public event EventHandler CanExecuteChanged {
      add {
        CommandManager.RequerySuggested += value;
      }
      remove {
        CommandManager.RequerySuggested -= value;
      }
    }

    public void Execute(object parameter) {
      _execute.Invoke(parameter);
    }
  }
}
