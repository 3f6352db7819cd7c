using System;
using System.Windows.Input;

namespace SolroTor.RuleBasedConnectSignalsToLB
{
    /// <summary>
    /// A command of the view model: it runs its action, and asks its predicate whether it can run.
    /// </summary>
    public class CApRBCommand : ICommand
    {
        private readonly Action m_execute;
        private readonly Func<bool> m_canExecute;

        public CApRBCommand(Action execute, Func<bool> canExecute)
        {
            m_execute = execute;
            m_canExecute = canExecute;
        }

        /// <summary>
        /// Raised when the command may have become enabled or disabled.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Tells the bound controls to ask CanExecute again.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }

        public bool CanExecute(object parameter)
        {
            return m_canExecute == null || m_canExecute();
        }

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
            {
                m_execute();
            }
        }
    }
}
