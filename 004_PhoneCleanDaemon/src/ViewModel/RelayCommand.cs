/*
 * Adapts delegates to WPF's ICommand. Execute runs the supplied action, and CanExecute consults
 * the optional predicate. Re-evaluation is tied to CommandManager.RequerySuggested, so bound
 * controls re-query whenever WPF suggests it.
 */
using System.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Input;
using System.Diagnostics;
using System.Windows.Interop;
using System.Windows.Shell;
using System.Drawing.Imaging;
using System.Windows.Threading;
using PhoneCleanDaemon.ToolHelper;
    
namespace PhoneCleanDaemon.ViewModel
{
   public class RelayCommand : ICommand
   {
       readonly Action<object> _execute;
       readonly Predicate<object> _canExecute;
       public RelayCommand(Action<object> execute)
           : this(execute, null)
       {
       }
       public RelayCommand(Action<object> execute, Predicate<object> canExecute)
       {
           // A null execute action is rejected at construction, so Execute never has to check for
           // it.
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
           // Without a predicate, the command is always executable.
           return _canExecute == null ? true : _canExecute(parameter);
       }
       public event EventHandler CanExecuteChanged
       {
           // Handlers are forwarded to CommandManager.RequerySuggested, which WPF raises on input
           // and focus changes.
           add { CommandManager.RequerySuggested += value; }
           remove { CommandManager.RequerySuggested -= value; }
       }
       public void Execute(object parameter)
       {
           _execute(parameter);
       }
   }
}
