using DevExpress.CodeRush.Decompiler.DataModel;
using DevExpress.CodeRush.Decompiler.Filtering;
using DevExpress.CodeRush.Decompiler.Language;
using DevExpress.CodeRush.Decompiler.Loader;
using DevExpress.CodeRush.Decompiler.ViewModel.Navigation;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Wpf;
using DevExpress.CodeRush.Wpf.Progress;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;
using DevExpress.CodeRush.Wpf.TreeView.Navigation;
using DevExpress.CodeRush.Wpf.TreeView.ViewModel;
using DevExpress.Mvvm;
using DevExpress.Mvvm.DataAnnotations;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using System.Windows.Input;
using NavigationViewModel = DevExpress.CodeRush.Decompiler.ViewModel.Navigation.NavigationViewModel;

namespace DevExpress.CodeRush.Decompiler.ViewModel
{
    public partial interface IAssemblyTreeViewModel
    {
        IEnumerable<IAssemblyItem> SelectedAssemblies { get; set; }
        IEnumerable<ITreeListRow> SelectedRows { get; set; }
        new ITreeListRow SelectedRow { get; set; }
        event EventHandler<INavigationCommandArgs> BeforeNavigationRequested;
        event EventHandler<INavigationCommandArgs> NavigationRequested;
    }
    public class AssemblyTreeViewModel : TreeListViewModelBase, IAssemblyTreeViewModel
    {
        #region Construction
        IDecompilerViewModel enclosingModel;
        /// <summary>
        /// Rows enter and leave the tree only through the loader events subscribed here. The
        /// progress view follows the model's assembly-loading operation.
        /// </summary>
        internal AssemblyTreeViewModel(DecompilerViewModel model)
        {
            if (model != null)
                ProgressViewModel = new ProgressViewModel("Loading...", model.AssemblyLoadingOperation);
            enclosingModel = model;
            enclosingModel.AssemblyLoader.LoadAssemblies += AssemblyLoader_LoadAssemblies;
            enclosingModel.AssemblyLoader.UnloadingAssemblies += AssemblyLoader_UnloadingAssemblies;
        }

        protected override INavigationViewModel CreateNavigationModel() => new NavigationViewModel(this, enclosingModel);
        #endregion

        ICommand unload;
        /// <summary>
        /// Created on first access and then reused. It is enabled only while at least one assembly
        /// row is selected.
        /// </summary>
        public ICommand Unload => unload ?? (unload = RelayCommandExt.Command(new Action<object>(DoUnload), CanUnload));
        void DoUnload(object param)
        {
            enclosingModel.AssemblyLoader.Unload(SelectedAssemblies);
            // Requests an optimized, non-blocking, non-compacting collection of all generations,
            // so memory held by the unloaded assemblies can be reclaimed.
            GC.Collect(2, GCCollectionMode.Optimized, false, false);
        }
        bool CanUnload(object param)
        {
            var selections = SelectedAssemblies;
            return selections != null && selections.Any();
        }

        public IProgressViewModel ProgressViewModel { get; private set; }

        public IEnumerable<IAssemblyItem> SelectedAssemblies
        {
            // Non-assembly rows in a mixed selection are dropped. For example, selecting an
            // assembly, a type and another assembly yields the two assemblies. Returns null rather
            // than an empty sequence when SelectedRows is null.
            get => SelectedRows?.Where(row => row is IAssemblyItem).Cast<IAssemblyItem>();
            // Setting this replaces the whole row selection, and null sets SelectedRows to null.
            set => SelectedRows = value?.Cast<ITreeListRow>();
        }

        private void AssemblyLoader_LoadAssemblies(IEnumerable<IAssemblyItem> loadedAssemblies)
        {
            // The cast relies on each loaded assembly item also being a tree row, so the items
            // become root rows as they are.
            AddRootRows.TryExecute(loadedAssemblies.Cast<ITreeListRow>());
        }
        private void AssemblyLoader_UnloadingAssemblies(IEnumerable<IAssemblyItem> unloadedAssemblies)
        {
            RemoveRootRows.TryExecute(unloadedAssemblies.Cast<ITreeListRow>());
        }

        public ICommand Analyze => enclosingModel.Analyze;
    }
}
