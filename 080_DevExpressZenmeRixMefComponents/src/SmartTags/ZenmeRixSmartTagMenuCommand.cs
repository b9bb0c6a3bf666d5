using System;
using System.Windows.Input;
using Microsoft.VisualStudio.Language.Intellisense;
namespace DevExpress.ZenmeRix.MefComponents.SmartTags {
	/// <summary>
	/// The command of a smart-tag sub-menu item: runs its action and exposes it to the focus monitor.
	/// </summary>
	class ZenmeRixSmartTagMenuCommand : ICommand {
		readonly ISmartTagAction _Action;
		public ZenmeRixSmartTagMenuCommand(ISmartTagAction action) {
			_Action = action;
		}
		public ISmartTagAction Action {
			get { return _Action; }
		}
		public event EventHandler CanExecuteChanged {
			add { CommandManager.RequerySuggested += value; }
			remove { CommandManager.RequerySuggested -= value; }
		}
		public bool CanExecute(object parameter) {
			return _Action != null && _Action.IsEnabled;
		}
		public void Execute(object parameter) {
			if (CanExecute(parameter))
				_Action.Invoke();
		}
	}
}
