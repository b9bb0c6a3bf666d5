/*
 * Presents symbol search results as a tree list by wrapping a lazily created
 * MetadataFilteringViewModel. Most properties, commands and the AnalyzeSymbol event pass straight
 * through to that model. Whenever it reports new Symbols, they become the root rows. Navigation
 * uses the assembly tree's navigation model, so the navigation events subscribed here live on that
 * shared model. Analyze falls back to the selected row when no symbol is passed.
 */
using DevExpress.Mvvm;
using DevExpress.CodeRush.Decompiler.DataModel;
using DevExpress.CodeRush.Wpf;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;
using DevExpress.CodeRush.Wpf.TreeView.Navigation;
using DevExpress.CodeRush.Wpf.TreeView.ViewModel;
using DevExpress.CodeRush.Wpf.Filtering;
using DevExpress.CodeRush.Wpf.Progress;

namespace DevExpress.CodeRush.Decompiler.ViewModel
{
    public partial interface ISymbolSearchModel
    {
        bool Active { get; set; }
        event EventHandler<INavigationCommandArgs> BeforeNavigationRequested;
        event EventHandler<INavigationCommandArgs> NavigationRequested;
        event EventHandler<IMetadataSearchSymbol> AnalyzeSymbol;

        bool AllowNavigationItself { get; }
        ICommand<IMetadataSearchSymbol> Analyze { get; }
        ICommand Activate { get; }
        ICommand CheckMembers { get; }
        ICommand CheckTypes { get; }
        ICommand<IFilterCommandArgs> Filter { get; }
        AsyncCancellableOperationStatus Status { get; }
        AsyncProgressInfo ProgressInfo { get; set; }
        void WaitForFilteringFinished(int timeout = -1);
        IProgressViewModel ProgressViewModel { get; }
        string Pattern { get; set; }
        bool SearchMembers { get; set; }
        bool SearchTypes { get; set; }
        IEnumerable<IMetadataSearchSymbol> Symbols { get; }
       }

    public class SymbolSearchModel : TreeListViewModelBase, ISymbolSearchModel, IMetadataFilteringViewModel
    {
        #region Construction
        public SymbolSearchModel(IDecompilerViewModel model)
        {
            Model = model;
            // Active notifications reach this object re-raised from the filtering model. Whenever
            // Active changes while Pattern is null or empty, the results are cleared instead of
            // keeping earlier ones.
            PropertyChanged += (s, e) =>
            {
                if (e.PropertyName == "Active" && string.IsNullOrEmpty(Pattern))
                    RootRows = Enumerable.Empty<ITreeListRow>();
            };
        }
        /// <summary>
        /// Reuses the assembly tree's navigation model instead of creating a separate one.
        /// </summary>
        protected override INavigationViewModel CreateNavigationModel() => Model.AssemblyTreeViewModel.NavigationModel;
        /// <summary>
        /// Rows are used as given, without wrapping.
        /// </summary>
        protected override IEnumerable<ITreeListRow> WrapRootRowsInternal(IEnumerable<ITreeListRow> rows) => rows;

        #endregion
        IMetadataFilteringViewModel filteringModel;
        public IDecompilerViewModel Model { get; private set; }
        /// <summary>
        /// Created on first access and then reused. Its handler re-raises every property change on
        /// this object, so the pass-through properties below notify bindings too. A Symbols change
        /// also replaces the root rows.
        /// </summary>
        public IMetadataFilteringViewModel FilteringModel
        {
            get
            {
                if (filteringModel != null)
                    return filteringModel;
                filteringModel = new MetadataFilteringViewModel(Model);
                filteringModel.PropertyChanged += (s, e) =>
                {
                    if (e.PropertyName == nameof(Symbols))
                        RootRows = Symbols;
                    RaisePropertiesChanged(e.PropertyName);
                };
                return filteringModel;
            }
        }

        public bool Active { get => FilteringModel.Active; set => FilteringModel.Active = value; }
        public string Pattern { get => FilteringModel.Pattern; set => FilteringModel.Pattern = value; }
        public bool SearchMembers { get => FilteringModel.SearchMembers; set => FilteringModel.SearchMembers = value; }
        public bool SearchTypes { get => FilteringModel.SearchTypes; set => FilteringModel.SearchTypes = value; }

        public ICommand CheckMembers => FilteringModel.CheckMembers;
        public ICommand CheckTypes => FilteringModel.CheckTypes;
        public ICommand Activate => FilteringModel.Activate;
        ICommand<IMetadataSearchSymbol> analyze;
        /// <summary>
        /// Created on first access and then reused.
        /// </summary>
        public ICommand<IMetadataSearchSymbol> Analyze => analyze ??
            (analyze = RelayCommandExt.Command<IMetadataSearchSymbol>(t => DoAnalyze(t), t => CanAnalyze(t)));
        public ICommand<IFilterCommandArgs> Filter => FilteringModel.Filter;

        #region Analyze
        /// <summary>
        /// When no symbol is passed, the selected row is handed to the filtering model's Analyze
        /// instead, and that command decides whether the row is usable.
        /// </summary>
        void DoAnalyze(IMetadataSearchSymbol arg) => FilteringModel.Analyze.Execute(arg ?? SelectedRow);
        bool CanAnalyze(IMetadataSearchSymbol arg) => FilteringModel.Analyze.CanExecute(arg ?? SelectedRow);
        #endregion

        #region FilteringModel Wrapper
       
        public AsyncCancellableOperationStatus Status => FilteringModel.Status;
        public AsyncProgressInfo ProgressInfo { get => FilteringModel.ProgressInfo; set => FilteringModel.ProgressInfo = value; }

        public IEnumerable<IMetadataSearchSymbol> Symbols => FilteringModel.Symbols;

        public override bool AllowNavigationItself => false;

        public IProgressViewModel ProgressViewModel => FilteringModel.ProgressViewModel;

        public void WaitForFilteringFinished(int timeout = -1) => FilteringModel.WaitForFilteringFinished(timeout);

        /// <summary>
        /// Handlers are stored on the navigation model shared with the assembly tree, not on this
        /// object.
        /// </summary>
        public event EventHandler<INavigationCommandArgs> BeforeNavigationRequested
        {
            add => NavigationModel.BeforeNavigationRequested += value;
            remove => NavigationModel.BeforeNavigationRequested -= value;
        }
        public event EventHandler<INavigationCommandArgs> NavigationRequested
        {
            add => NavigationModel.NavigationRequested += value;
            remove => NavigationModel.NavigationRequested -= value;
        }
        /// <summary>
        /// Handlers are stored on the filtering model, which raises this event.
        /// </summary>
        public event EventHandler<IMetadataSearchSymbol> AnalyzeSymbol
        {
            add => FilteringModel.AnalyzeSymbol += value;
            remove => FilteringModel.AnalyzeSymbol -= value;
        }
        #endregion
    }
}
