using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DevExpress.CodeRush.Decompiler.DataModel;
using DevExpress.CodeRush.Decompiler.DataModel.Analyze;
using DevExpress.CodeRush.Decompiler.Loader;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Platform.Extensions;
using DevExpress.CodeRush.Wpf;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;
using DevExpress.CodeRush.Wpf.TreeView.Navigation;
using DevExpress.CodeRush.Wpf.TreeView.ViewModel;

namespace DevExpress.CodeRush.Decompiler.ViewModel {
    public class AnalyzeViewModel : TreeListViewModelBase, IAnalyzeViewModel, IMetadataScopeProvider {
        private ICommand analyze;
        private ICommand hide;
        private ICommand deleteRoot;
        private ICommand activate;
        private ICommand deactivate;
        private bool visible;
        private bool active;

        /// <summary>
        /// Keeps only rows that are currently roots, in input order; a null list yields nothing.
        /// </summary>
        private IEnumerable<ITreeListRow> FilterRootRows(IEnumerable<ITreeListRow> list) {
            if(list != null)
                foreach(var row in list) {
                    if(RootRows.Contains(row))
                        yield return row;
                }
        }

        /// <summary>
        /// With a non-empty multi-selection only its root rows are removed; otherwise SelectedRow
        /// goes through Enumerate and the same root filter.
        /// </summary>
        private void DoDeleteRoot(object param) {
            if(SelectedRows != null && SelectedRows.Any())
                RemoveRootRows.TryExecute(FilterRootRows(SelectedRows).ToList());
            else
                RemoveRootRows.TryExecute(FilterRootRows(SelectedRow.Enumerate().ToList()));
        }

        /// <summary>
        /// Enabled for any non-empty multi-selection even if none of it is a root, in which case
        /// DoDeleteRoot passes an empty list.
        /// </summary>
        private bool CanDeleteRoot(object param) {
            return (SelectedRow != null && RootRows.Contains(SelectedRow)) || (SelectedRows != null && SelectedRows.Any());
        }

        /// <summary>
        /// An ISupportAnalyze parameter takes priority over treating the parameter as a collection.
        /// </summary>
        private void DoAnalyze(object param) {
            Visible = true;
            Active = true;
            IEnumerable<ITreeListRow> rows = null;
            // The finally block still selects the first new row and raises AddedAnalyzedNode when
            // AddRootRows throws, provided rows was already built.
            try {
                var sourceFe = param as ISupportAnalyze;
                if(sourceFe != null) {
                    // ToList materializes the rows once, so the same instances are added, selected
                    // and reported to listeners.
                    rows = sourceFe.GetAnalyzeItem(this).Enumerate().ToList();
                    AddRootRows.TryExecute(rows);
                    return;
                }
                var collection = param as IEnumerable;
                if(collection != null) {
                    rows = collection.FilterSupportAnalyze().GetAnalyzeItem(this).ToList();
                    AddRootRows.TryExecute(rows);
                }
            }
            finally {
                if(rows != null) {
                    Select.TryExecute(rows.First());
                    AddedAnalyzedNode?.Invoke(this, rows);
                }
            }
        }

        /// <summary>
        /// Forwards to the shared navigation model, so handlers also see navigation requests from
        /// the assembly tree.
        /// </summary>
        public event EventHandler<INavigationCommandArgs> BeforeNavigationRequested {
            add { NavigationModel.BeforeNavigationRequested += value;}
            remove { NavigationModel.BeforeNavigationRequested -= value;}
        }

        public event EventHandler<IEnumerable<ITreeListRow>> AddedAnalyzedNode;

        /// <summary>
        /// Null is rejected, an ISupportAnalyze is accepted, and an IEnumerable is accepted only if
        /// at least one element passes FilterSupportAnalyze.
        /// </summary>
        private bool CanAnalyze(object param) {
            if(param == null)
                return false;

            if(param is ISupportAnalyze)
                return true;
            var collection = param as IEnumerable;
            return collection != null && collection.FilterSupportAnalyze().Any();
        }

        private void DoHide(object param) {
            Visible = false;
        }

        private bool CanHide(object param) {
            return Visible;
        }

        private void DoActivate(object param) {
            Active = true;
        }

        private bool CanActivate(object param) {
            return !Active;
        }

        private void DoDeactivate(object param) {
            Active = false;
        }

        private bool CanDeactivate(object param) {
            return Active;
        }

        private void Loader_UnloadAssemblies(IEnumerable<IAssemblyItem> unloadedAssemblies) {
            // Copied to a list so Contains can run once per root row without enumerating the
            // caller's sequence again.
            var unloaded = new List<IAssemblyItem>(unloadedAssemblies);
            // Every root row must be an IMetadataTreeListRow or the cast throws; ToList snapshots
            // the matches before RemoveRootRows changes RootRows.
            RemoveRootRows.TryExecute(RootRows.Where(row => {
                var metaRow = (IMetadataTreeListRow)row;
                return unloaded.Contains(metaRow.Owner);
            }).ToList());
        }

        /// <summary>
        /// Model is assigned first because Loader reads Model.AssemblyLoader.
        /// </summary>
        public AnalyzeViewModel(IDecompilerViewModel model) {
            Model = model;
            Loader.AfterUnloadAssemblies += Loader_UnloadAssemblies;
            Options = new AnalyzeOptions {
                BaseAndDerivedTypesOnly = false
            };
        }

        /// <summary>
        /// Reuses the assembly tree's navigation model instead of creating one; that tree view
        /// model must implement ITreeListViewModel.
        /// </summary>
        protected override INavigationViewModel CreateNavigationModel() {
            return ((ITreeListViewModel)Model.AssemblyTreeViewModel).NavigationModel;
        }

        /// <summary>
        /// Each command is created on first access and then cached.
        /// </summary>
        public ICommand Analyze { get { return analyze ?? (analyze = RelayCommandExt.Command(DoAnalyze, CanAnalyze, false)); } }
        public ICommand Hide { get { return hide ?? (hide = RelayCommandExt.Command(DoHide, CanHide, false)); } }
        public ICommand DeleteRoot { get { return deleteRoot ?? (deleteRoot = RelayCommandExt.Command(DoDeleteRoot, CanDeleteRoot, false)); } }
        public ICommand Activate { get { return activate ?? (activate = RelayCommandExt.Command(DoActivate, CanActivate, false)); } }
        public ICommand Deactivate { get { return deactivate ?? (deactivate = RelayCommandExt.Command(DoDeactivate, CanDeactivate, false)); } }
        
        /// <summary>
        /// Raises PropertyChanged on every assignment, including an unchanged value.
        /// </summary>
        public bool Visible {
            get { return visible; }
            set {
                visible = value;
                RaisePropertyChanged("Visible");
            }
        }

        public bool Active {
            get {
                return active;
            }
            set {
                active = value;
                RaisePropertyChanged("Active");
            }
        }

        public IDecompilerViewModel Model { get; private set; }
        public AssemblyLoader Loader { get { return Model.AssemblyLoader; } }

        /// <summary>
        /// Lazily yields loaded assemblies that have metadata, re-reading LoadedAssemblies on each
        /// enumeration.
        /// </summary>
        IEnumerable<IAssemblyItem> IMetadataScopeProvider.Scope {
            get {
                foreach(var item in Loader.LoadedAssemblies) {
                    if(item.HasMetadata)
                        yield return item;
                }
            }
        }

        /// <summary>
        /// Rows are scoped to the assembly tree's rows rather than this pane's own.
        /// </summary>
        public override IEnumerable<ITreeListRow> Scope { get { return ((TreeListViewModelBase)Model.AssemblyTreeViewModel).Scope; } }

        public AnalyzeOptions Options { get; private set; }

        public override bool AllowNavigationItself { get { return false; } }
    }
}
