// Stand-in for the maker's Dorleria.Toolkit library (not served by any registry): a command made of
// delegates.
using System;
using System.Windows.Input;

namespace Dorleria.Toolkit.MVVM
{
    public class LambdaCommand : ICommand
    {
        private readonly Action<object> m_execute;
        private readonly Func<object, bool> m_canExecute;

        public LambdaCommand(Action execute)
            : this(_ => execute())
        {
        }

        public LambdaCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            m_execute = execute;
            m_canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => m_canExecute == null || m_canExecute(parameter);

        public void Execute(object parameter) => m_execute(parameter);

        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
