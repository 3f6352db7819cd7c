/*
 * ICommand wrapper that runs either a parameterless action or one taking the command parameter,
 * with availability fixed when it is constructed.
 */
using System;
using System.Windows.Input;

namespace SolroTor.GenericConceptualConveyor.ConveyorJog
{
    public class CommandHandler : ICommand
    {
        private Action _action;
		private Action<object> _paramAction;
        private bool _canExecute;
        
        public CommandHandler(Action action, bool canExecute)
        {
            _action = action;
            _canExecute = canExecute;
        }

		public CommandHandler(Action<object> action, bool canExecute)
		{
			_paramAction = action;
			_canExecute = canExecute;
		}

		public bool CanExecute(object parameter)
        {
            return _canExecute;
        }

		public void Execute(object parameter)
		{
			// The parameter action wins; when only the parameterless constructor was used, that
			// action runs and the parameter is ignored.
			if (_paramAction != null)
				_paramAction(parameter);
			else
				_action();
		}

		public event EventHandler CanExecuteChanged;
    }
}
