using System;
using System.Windows.Input;

namespace WirelessAudio.PrimitivesMVVM
{
    /// <summary>
    /// Provides a basic ICommand implementation: XRelayCommand without the xml response check.
    /// </summary>
    public class RelayCommand : ICommand
    {
        protected readonly Action<Object> _execute;
        private readonly Predicate<Object> _canExecute;

        /// <summary>
        /// Initializes a new instance of the <see cref="RelayCommand"/> class.
        /// </summary>
        /// <param name="execute">The execution logic.</param>
        /// <param name="canExecute">The status logic.</param>
        /// <exception cref="System.ArgumentNullException">If the execute argument is null.</exception>
        public RelayCommand(Action<Object> execute, Predicate<Object> canExecute = null)
        {
            if (execute == null) { throw new ArgumentNullException("execute"); }
            _execute = execute; _canExecute = canExecute;
        }

        public bool CanExecute(object parameter) { return _canExecute == null || _canExecute.Invoke(parameter); }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public virtual void Execute(object parameter) { _execute(parameter); }
    }
}
