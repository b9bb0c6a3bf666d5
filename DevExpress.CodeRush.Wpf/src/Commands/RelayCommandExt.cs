using System;
using System.Windows.Input;
using DevExpress.Mvvm;

namespace DevExpress.CodeRush.Wpf {
	/// <summary>
	/// Commands made of an execute and a can-execute delegate. With useCommandManager the command's CanExecuteChanged
	/// follows WPF's CommandManager (raised when the input changes); without it, it is raised only by RaiseCanExecuteChanged.
	/// </summary>
	public static class RelayCommandExt {
		public static RelayCommand<object> Command(Action<object> execute, Func<object, bool> canExecute = null, bool useCommandManager = true) {
			return new RelayCommand<object>(execute, canExecute, useCommandManager);
		}
		public static RelayCommand<T> Command<T>(Action<T> execute, Func<T, bool> canExecute = null, bool useCommandManager = true) {
			return new RelayCommand<T>(execute, canExecute, useCommandManager);
		}
		/// <summary>Executes the command when it can execute with the parameter; true when it ran.</summary>
		public static bool TryExecute(this ICommand command, object parameter = null) {
			if (command == null || !command.CanExecute(parameter))
				return false;
			command.Execute(parameter);
			return true;
		}
	}

	public class RelayCommand<T> : ICommand<T> {
		readonly Action<T> execute;
		readonly Func<T, bool> canExecute;
		readonly bool useCommandManager;
		EventHandler canExecuteChanged;

		public RelayCommand(Action<T> execute, Func<T, bool> canExecute, bool useCommandManager) {
			this.execute = execute;
			this.canExecute = canExecute;
			this.useCommandManager = useCommandManager;
		}
		public event EventHandler CanExecuteChanged {
			add {
				if (useCommandManager)
					CommandManager.RequerySuggested += value;
				canExecuteChanged += value;
			}
			remove {
				if (useCommandManager)
					CommandManager.RequerySuggested -= value;
				canExecuteChanged -= value;
			}
		}
		public void RaiseCanExecuteChanged() => canExecuteChanged?.Invoke(this, EventArgs.Empty);
		public bool CanExecute(T parameter) => canExecute == null || canExecute(parameter);
		public void Execute(T parameter) => execute(parameter);
		bool ICommand.CanExecute(object parameter) => (parameter == null || parameter is T) && CanExecute(parameter == null ? default(T) : (T)parameter);
		void ICommand.Execute(object parameter) => Execute(parameter == null ? default(T) : (T)parameter);
	}
}
