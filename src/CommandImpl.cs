/*
 * ICommand that wraps an execute delegate and an optional predicate; without a predicate the
 * command is always executable. CanExecuteChanged is forwarded to CommandManager.RequerySuggested,
 * so WPF re-queries availability on its own input cues. Refresh forces a requery.
 */
using System;
using System.Windows.Input;

namespace LicenseManager
{
    class CommandImpl : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public CommandImpl(Action<object> execute) : this(execute, null) { }

        public CommandImpl(Action<object> execute, Func<object, bool> canExecute)
        {
            // Passing a null execute delegate throws.
            _execute = execute ?? throw new ArgumentNullException("execute");
            _canExecute = canExecute ?? (x => true);
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute(parameter);
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        public void Refresh()
        {
            CommandManager.InvalidateRequerySuggested();
        }
    }
}
