/*
 * Joins the location, tree-list, scope and change-notification contracts into one
 * references-search view model, and adds events for when a search starts and stops.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Foundation.References.ViewModels;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;
using DevExpress.CodeRush.Wpf.TreeView.Navigation;
using DevExpress.CodeRush.Wpf.TreeView.ViewModel;

namespace DevExpress.CodeRush.References.UI.ViewModels {
    public interface IReferencesSearchViewModel: ILocationsViewModel, ITreeListViewModel, IScopeProvider<ITreeListRow>, INotifyPropertyChanged {
        event EventHandler SearchStarted;
        event EventHandler SearchStopped;
    }
}
