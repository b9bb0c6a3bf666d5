/*
 * Partial contract for the assembly tree view model, adding a progress view model and commands to
 * unload and analyze on top of the tree list, scope and change notification contracts.
 */
using System.ComponentModel;
using System.Windows.Input;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Wpf.Progress;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;
using DevExpress.CodeRush.Wpf.TreeView.Navigation;
using DevExpress.CodeRush.Wpf.TreeView.ViewModel;

namespace DevExpress.CodeRush.Decompiler.ViewModel {
    public partial interface IAssemblyTreeViewModel : ITreeListViewModel, IScopeProvider<ITreeListRow>, INotifyPropertyChanged {
        IProgressViewModel ProgressViewModel { get; }
        ICommand Unload { get; }
        ICommand Analyze { get; }
    }
}
