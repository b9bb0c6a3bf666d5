using DevExpress.CodeRush.Decompiler.DataModel;
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Wpf.Filtering;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;
using DevExpress.CodeRush.Wpf.TreeView.Navigation;
using DevExpress.CodeRush.Wpf.TreeView.ViewModel;

namespace DevExpress.CodeRush.Decompiler.ViewModel {
    /// <summary>
    /// The symbol search pane; BeforeNavigationRequested comes before NavigationRequested.
    /// </summary>
    public partial interface ISymbolSearchModel : ITreeListViewModel, IScopeProvider<ITreeListRow>, INotifyPropertyChanged, IMetadataFilteringViewModel {
    }
}
