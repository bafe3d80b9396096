/*
 * An ICommand that runs a delegate, with an optional predicate deciding whether the command is
 * enabled.
 */
using System;
using System.Windows.Input;

namespace Privotec.DrawLineTool.Util
{
    public class RelayCommand: ICommand
    {
        /// <summary>
        /// A null predicate makes the command always executable.
        /// </summary>
        private Predicate<Object> _canExcecute;
        private Action<Object> _execute;

        public RelayCommand(Predicate<Object> canExecute, Action<Object> execute)
        {
            _canExcecute = canExecute;
            _execute = execute;
        }

        /// <summary>
        /// Subscribers are attached to CommandManager.RequerySuggested, so WPF re-queries
        /// CanExecute on its own input events rather than this class raising the event.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            if (_canExcecute == null)
            {
                return true;
            }

            return _canExcecute(parameter);
        }

        public void Execute(object parameter)
        {
            // A null execute delegate makes Execute do nothing.
            _execute?.Invoke(parameter);
        }
    }
}
