/*
 * Adapts two delegates to ICommand so a view model can bind actions to WPF controls. Execute runs
 * the action every time, and CanExecute defers to the predicate when one was given.
 */
using System;
using System.Windows.Input;

namespace Welsavio.FatturaElettronica.View.ViewModel
{
    /// <summary>
    /// ICommand over two delegates; WPF asks CanExecute again whenever CommandManager suggests a
    /// requery.
    /// </summary>
    public class RelayCommand : ICommand
    {
        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;

        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
        {
            // A missing action fails here, at construction, instead of at the first Execute.
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Without a predicate the command is always enabled.
        /// </summary>
        public bool CanExecute(object parameter) => canExecute == null || canExecute(parameter);

        public void Execute(object parameter) => execute(parameter);
    }
}
