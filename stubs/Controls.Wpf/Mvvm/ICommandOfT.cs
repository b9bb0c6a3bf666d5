// Stand-in for the control suite's MVVM library (DevExpress.Mvvm): a command whose parameter is of one type.
using System.Windows.Input;

namespace DevExpress.Mvvm {
    public interface ICommand<T> : ICommand {
        bool CanExecute(T parameter);
        void Execute(T parameter);
    }
}
