/*
 * View model for the analysis tree panel: visibility and active flags, commands to analyze, hide,
 * delete roots and toggle activation, and events raised before navigation and when analyzed nodes
 * are added.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Input;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;
using DevExpress.CodeRush.Wpf.TreeView.Navigation;
using DevExpress.CodeRush.Wpf.TreeView.ViewModel;

namespace DevExpress.CodeRush.Decompiler.ViewModel {
    /// <summary>
    /// Receives the tree rows to delete, in spite of the parameter's name.
    /// </summary>
    public delegate void DeleteAnalyzeNodesEventHandler(IEnumerable<ITreeListRow> unloadedAssemblies);
    public interface IAnalyzeViewModel : ITreeListViewModel, IScopeProvider<ITreeListRow>, INotifyPropertyChanged {
        bool Visible { get; set; }
        bool Active { get; set; }
        ICommand Analyze { get; }
        ICommand Hide { get; }
        ICommand DeleteRoot { get; }
        ICommand Activate { get; }
        ICommand Deactivate { get; }
        event EventHandler<INavigationCommandArgs> BeforeNavigationRequested;
        event EventHandler<IEnumerable<ITreeListRow>> AddedAnalyzedNode;
    }
}
