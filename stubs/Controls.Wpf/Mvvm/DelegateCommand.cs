// Stand-in for DevExpress.Mvvm.DelegateCommand and DelegateCommand<T> of the maker's MVVM suite:
// an ICommand that runs its delegate and answers CanExecute from its predicate.
using System;
using System.Windows.Input;

namespace DevExpress.Mvvm {
    public class DelegateCommand<T> : ICommand {
        readonly Action<T> execute;
        readonly Func<T, bool> canExecute;
        public DelegateCommand(Action<T> executeMethod) : this(executeMethod, null) { }
        public DelegateCommand(Action<T> executeMethod, Func<T, bool> canExecuteMethod) {
            execute = executeMethod ?? throw new ArgumentNullException(nameof(executeMethod));
            canExecute = canExecuteMethod;
        }
        public event EventHandler CanExecuteChanged;
        public bool CanExecute(T parameter) {
            return canExecute == null || canExecute(parameter);
        }
        public void Execute(T parameter) {
            if(CanExecute(parameter))
                execute(parameter);
        }
        public void RaiseCanExecuteChanged() {
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
        }
        static T Convert(object parameter) {
            if(parameter == null || parameter is T)
                return (T)parameter;
            return (T)System.Convert.ChangeType(parameter, typeof(T));
        }
        bool ICommand.CanExecute(object parameter) { return CanExecute(Convert(parameter)); }
        void ICommand.Execute(object parameter) { Execute(Convert(parameter)); }
    }
    public class DelegateCommand : DelegateCommand<object> {
        public DelegateCommand(Action executeMethod) : this(executeMethod, null) { }
        public DelegateCommand(Action executeMethod, Func<bool> canExecuteMethod)
            : base(x => executeMethod(), canExecuteMethod == null ? (Func<object, bool>)null : x => canExecuteMethod()) {
            if(executeMethod == null)
                throw new ArgumentNullException(nameof(executeMethod));
        }
        public bool CanExecute() { return CanExecute(null); }
        public void Execute() { Execute(null); }
    }
}
