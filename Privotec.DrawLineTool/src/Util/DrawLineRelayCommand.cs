/*
 * Implements ICommand by delegating Execute and CanExecute to the two delegates supplied in the
 * constructor.
 */
using System;
using System.Windows.Input;

namespace Privotec.DrawLineTool.Util
{
    public class DrawLineRelayCommand : ICommand
    {

        Predicate<object> _canExcecute;

        Action<object> _execute;

        public DrawLineRelayCommand(Predicate<object> canExecute, Action<object> execute)
        {
            this._canExcecute = canExecute;
            this._execute = execute;
        }

        /// <summary>
        /// WPF's CommandManager.RequerySuggested drives re-evaluation, so CanExecute is queried
        /// again on its events.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            // A null predicate makes the command always executable.
            return _canExcecute == null || _canExcecute(parameter);
        }
        public void Execute(object parameter)
        {
            _execute?.Invoke(parameter);
        }
    }
}
