/*
 * Holds one search session's tree of located references and is owned by a parent sessions view
 * model, which supplies options, services, the active solution, location navigation and session
 * removal. Start hands locations to the tree model and raises Populated on the model's next
 * Filtered event, while every Filtered event also expands the tree and navigates to the active
 * row. Previous/next commands walk the row tree for source-location rows, wrap around to the first
 * or last one, and select the target by executing navigation with a path of display names. The
 * helper classes plug in a path builder whose delimiter matches the one used to join those names.
 */
using DevExpress.CodeAnalysis.UI;
using DevExpress.CodeAnalysis.UI.CodeView;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Foundation.References;
using DevExpress.CodeRush.Foundation.References.ViewModels;
using DevExpress.CodeRush.Wpf;
using DevExpress.CodeRush.Wpf.Filtering;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;
using DevExpress.CodeRush.Wpf.TreeView.Navigation;
using DevExpress.CodeRush.Wpf.TreeView.ViewModel;
using DevExpress.CodeRush.Wpf.ViewModels;
using DevExpress.Mvvm;
using Microsoft.CodeAnalysis;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;

namespace DevExpress.CodeRush.References.UI.ViewModels {
    public class SessionViewModel : ViewModelBase, ISessionViewModel {
        string name;
        LocationsViewModel model;
        PreviewOptions previewOptions;

        public SessionViewModel(SessionsViewModel parent, string name)
            : this(parent, name, null) { }

        /// <summary>
        /// A null scopeFilter makes CreateLocationsModel fall back to the parent's options; the
        /// model field is assigned directly, so no Model property change is raised here.
        /// </summary>
        public SessionViewModel(SessionsViewModel parent, string name, ScopeFilter scopeFilter) {
            Parent = parent;
            Name = name;
            model = CreateLocationsModel(scopeFilter);
            // This handler stays attached for the whole session, unlike the one-shot handler Start
            // adds, so every refilter re-expands the tree.
            model.Filtered += (s, e) => { model.ExpandAll(); model.NavigateToActive(); };
            model.SelectedRowChanged += (s, e) => OnSelectedRowChanged();
            // Ends up null when the parent, its options or its preview options are missing, or
            // when the clone is not this PreviewOptions type.
            PreviewOptions = parent?.Options?.Preview?.CloneContainer(false) as DevExpress.CodeRush.Foundation.References.ViewModels.PreviewOptions;
        }

        /// <summary>
        /// When the parent has a manager, services are registered on both the model and its
        /// filtering model; otherwise the model is returned unregistered.
        /// </summary>
        protected virtual LocationsViewModel CreateLocationsModel(ScopeFilter scopeFilter) {
            if(scopeFilter == null)
                scopeFilter = Parent?.Options?.ScopeFilter?.ToFilter();

            var result = new CustomLocationsViewModel(scopeFilter);
            var manager = Parent?.Manager;
            if(manager != null) {
                manager.RegisterServices(result);
                manager.RegisterServices(result.FilteringModel);
            }
            return result;
        }
        /// <summary>
        /// IsPopulating is cleared before Populated is raised, so handlers already see the finished
        /// state.
        /// </summary>
        protected virtual void OnPopulated() {
            IsPopulating = false;
            if(Populated != null)
                Populated(this, EventArgs.Empty);
        }              
        protected virtual void OnCanceled() {
            if(Canceled != null)
                Canceled(this, EventArgs.Empty);
        }
        protected virtual void OnPreviewOptionsChanged() {
            if(PreviewOptionsChanged != null)
                PreviewOptionsChanged(this, EventArgs.Empty);
        }
        protected virtual void OnSelectedRowChanged() {
            SelectedRowChanged?.Invoke(this, EventArgs.Empty);
        }
        /// <summary>
        /// The handler removes itself, so Populated fires once per Start, on the first Filtered
        /// after this call. It is attached before Refresh so a Filtered raised during Refresh is
        /// not missed.
        /// </summary>
        public void Start(IEnumerable<ILocationInfo> locations) {
            IsPopulating = true;
            EventHandler filtered = null;
            filtered = (s, ea) => {
                model.Filtered -= filtered;
                OnPopulated();
            };
            model.Filtered += filtered;
            Model.Refresh(locations);
        }
        /// <summary>
        /// The model is cancelled only if it implements ICanCancel, but Canceled is raised either
        /// way.
        /// </summary>
        public void Cancel() {
            (Model as ICanCancel)?.Cancel();
            OnCanceled();
        }
        public void Remove() {
            Cancel();
            Parent?.RemoveSession(this);
        }
        /// <summary>
        /// The options object is changed in place, so the PreviewOptions setter raises nothing and
        /// this event is the only notice.
        /// </summary>
        public void ChangePreviewAlignment(PreviewAlignment previewAlignment) {
            PreviewOptions.PreviewAlignment = previewAlignment;
            OnPreviewOptionsChanged();
        }
        public void NavigateToLocation(ILocationViewModel location) {
            Parent?.NavigateToLocation(location);
        }
        public Solution GetActiveSolution() {
            return Parent?.Manager?.ActiveSolution;
        }
        public ISyntaxViewOptionServices GetSyntaxViewOptionServices() {
            var manager = Parent?.Manager;
            return new SyntaxViewOptionServices(manager?.FontAndColorServices, manager?.FormattingOptionsService);
        }
        public IEnumerable<ILocationInfo> GetLocations() {
            return Model?.Locations;
        }
        public object GetSelectedRow() {
            return Model?.SelectedRow;
        }
        /// <summary>
        /// Scans the filtering model's root rows in order and returns the first row, the root
        /// itself included, that is a source location; null when there are none.
        /// </summary>
        object GetFirstLocation(){
            var rootRows = Model?.FilteringModel?.Symbols?.OfType<RowViewModel>()?.ToList();
            if(rootRows == null)
                return null;
            foreach(var rootRow in rootRows) {
                var firstChildOrItself = rootRow.FindFirstChildOrItself(x => x is ISourceLocationViewModel, true);
                if(firstChildOrItself != null)
                    return firstChildOrItself;
            }
            return null;
        }        
        /// <summary>
        /// Mirror of GetFirstLocation, scanning roots from the last and taking each one's last
        /// matching descendant or itself.
        /// </summary>
        object GetLastLocation() {
            var rootRows = Model?.FilteringModel?.Symbols?.OfType<RowViewModel>()?.ToList();
            if(rootRows == null)
                return null;
            for(int i = rootRows.Count - 1; i >= 0; i--) {
                var firstChildOrItself = rootRows[i].FindLastChildOrItself(x => x is ISourceLocationViewModel, true);
                if(firstChildOrItself != null)
                    return firstChildOrItself;
            }
            return null;
        }        
        /// <summary>
        /// Depth-first forward search: first the selected row's own descendants, then later
        /// siblings at each ancestor level, then the first location overall. Example: roots A, B
        /// with the selection being the last child of A, so no later siblings; moving up to A, B is
        /// tried; if B has none, A's parent is null and the search wraps to the first location.
        /// </summary>
        object GetNextLocation() {
            var item = GetSelectedRow() as RowViewModel;
            if(item == null)
                return GetFirstLocation();
            if(item.Children.Any()) {
                var result1 = item.FindFirstChild(x => x is ISourceLocationViewModel, true);
                if(result1 != null)
                    return result1;
            }
            while(item != null) {
                // At root level the siblings come from Model.RootRows, not from a parent's
                // Children.
                var RootRows = item.Parent == null ? Model.RootRows.OfType<TreeViewItemViewModel>().ToList() : item.Parent?.Children?.ToList();
                if(RootRows != null) {
                    // If the item is not in the list, IndexOf gives -1 and the scan starts at 0,
                    // covering the whole list.
                    for(int i = RootRows.IndexOf(item) + 1; i >= 0 && i < RootRows.Count; i++) {
                        var result = RootRows[i].FindFirstChildOrItself(x => x is ISourceLocationViewModel, true);
                        if(result != null)
                            return result;
                    }
                }
                // The walk also stops when the parent is not a RowViewModel, which leads to the
                // wrap-around.
                item = item.Parent as RowViewModel;
            }
            return GetFirstLocation();
        }        
        /// <summary>
        /// Unlike GetNextLocation, this never descends into the selected row's children; it scans
        /// earlier siblings' last matching descendants at each ancestor level.
        /// </summary>
        object GetPrevLocation() {
            var item = GetSelectedRow() as RowViewModel;
            if(item == null)
                return GetLastLocation();
            while(item != null) {
                var RootRows = item.Parent == null ? Model.RootRows.OfType<TreeViewItemViewModel>().ToList() : item.Parent?.Children?.ToList();
                if(RootRows != null) {
                    // If the item is not in the list, i starts at -2 and this level is skipped.
                    for(int i = RootRows.IndexOf(item) - 1; i >= 0 && i < RootRows.Count; i--) {
                        var result = RootRows[i].FindLastChildOrItself(x => x is ISourceLocationViewModel, true);
                        if(result != null)
                            return result;
                    }
                }
                item = item.Parent as RowViewModel;
            }
            return GetLastLocation();
        }
        public void ExpandAndNavigateToActive() {
            Model?.ExpandAndNavigateToActive();
        }
        /// <summary>
        /// Builds the path from the root down, e.g. rows Proj &gt; Bar &gt; Foo give
        /// "Proj$%$Bar$%$Foo". The path is navigated before SelectedRow is set; objects that are
        /// not ITreeListRow are ignored.
        /// </summary>
        void SelectLocation(object location) {
            var item = location as ITreeListRow;
            if(item != null) {
                var path = item.DisplayName;
                var treeItem = item as TreeViewItemViewModel;
                while(treeItem?.Parent != null) {
                    path = treeItem.Parent.DisplayName + CustomNavigationPathBuilder.PathDelimiter + path;
                    treeItem = treeItem.Parent;
                }
                Model.NavigationModel.Navigate.Execute(new NavigationCommandArgs(new SupportNavigation(path), Model.NavigationModel, false));
                Model.SelectedRow = item;
            }
        }
        /// <summary>
        /// Returns the chosen location, or null when nothing was found and the selection is left
        /// unchanged.
        /// </summary>
        public object SelectPrevLocation() {
            var nextLocation = GetPrevLocation();
            if(nextLocation != null)
                SelectLocation(nextLocation);
            return nextLocation;
        }
        public object SelectNextLocation() {
            var nextLocation = GetNextLocation();
            if(nextLocation != null)
                SelectLocation(nextLocation);
            return nextLocation;
        }
        /// <summary>
        /// Runs the full search on each call; the result is false only when even the wrap-around
        /// finds no source-location row.
        /// </summary>
        public bool CanSelectNextLocation() {            
            return GetNextLocation() != null;
        }                
        public bool CanSelectPrevLocation() {
            return GetPrevLocation() != null;
        }
        public event EventHandler Populated;
        public event EventHandler Canceled;
        public event EventHandler PreviewOptionsChanged;
        public event EventHandler SelectedRowChanged;
        /// <summary>
        /// Exposes the strongly typed parent through the interface's less specific type.
        /// </summary>
        ISessionsViewModel ISessionViewModel.Parent { get { return Parent; } }
        public SessionsViewModel Parent { get; }
        public string Name {
            get { return name; }
            set { SetProperty(ref name, value, nameof(Name)); }
        }
        public LocationsViewModel Model {
            get { return model; }
            set { SetProperty(ref model, value, nameof(Model)); }
        }
        public PreviewOptions PreviewOptions {
            get { return previewOptions; }
            set { SetProperty(ref previewOptions, value, nameof(PreviewOptions)); }
        }
        /// <summary>
        /// Always false here; subclasses can override it.
        /// </summary>
        public virtual bool SupportsUsageTypeFilter { get { return false; } }
        /// <summary>
        /// Set true in Start and false in OnPopulated; Cancel does not reset it.
        /// </summary>
        public bool IsPopulating { get; protected set; }
        ICommand removeActiveSessionCommand;
        /// <summary>
        /// The command argument is ignored. Like Remove, this cancels the session first.
        /// </summary>
        private void RemoveActiveSessionCommandHandler(string searchText) {
            Cancel();
            Parent.RemoveSession(this);
        }
        /// <summary>
        /// Created on first access, and then the same command instance is returned.
        /// </summary>
        public ICommand RemoveActiveSessionCommand =>removeActiveSessionCommand ?? (removeActiveSessionCommand = new DelegateCommand<string>(RemoveActiveSessionCommandHandler));
    }
    public class SessionEventArgs : EventArgs {
        public SessionEventArgs(SessionViewModel session) {
            Session = session;
        }
        public SessionViewModel Session { get; }
    }
    public class LocationEventArgs : EventArgs {
        public LocationEventArgs(ILocationViewModel location) {
            Location = location;
        }
        public ILocationViewModel Location { get; }
    }    
    /// <summary>
    /// Returns a precomputed path and ignores the builder it is given.
    /// </summary>
    class SupportNavigation : ISupportNavigation {
        string path;
        public SupportNavigation(string path) {
            this.path = path;
        }
        public string NavigationPath(INavigationPathBuilder builder) {
            return path;
        }
    }
    /// <summary>
    /// Its only change is to swap in a navigation model that uses the custom path builder.
    /// </summary>
    class CustomLocationsViewModel : LocationsViewModel {
        public CustomLocationsViewModel(ScopeFilter scopeFilter)
            : base(scopeFilter) { }
        protected override INavigationViewModel CreateNavigationModel() {
            return new CustomNavigationViewModel(this);
        }
    }
    class CustomNavigationViewModel : NavigationViewModel {
        public CustomNavigationViewModel(IScopeProvider<ITreeListRow> provider)
            : base(provider) { }
        protected override INavigationPathBuilder CreateNavigationPathBuilder() {
            return new CustomNavigationPathBuilder();
        }
    }
    class CustomNavigationPathBuilder : NavigationPathBuilder {
        /// <summary>
        /// Must stay the same as the separator SelectLocation uses when joining display names,
        /// because the builder splits paths on it.
        /// </summary>
        public const string PathDelimiter = "$%$";
        public override string[] Delimiters { get { return delimiters; } }
        string[] delimiters = new[] { PathDelimiter };
    }
}
