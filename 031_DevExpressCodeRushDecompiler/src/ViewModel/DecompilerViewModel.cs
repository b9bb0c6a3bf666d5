using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows.Input;
using DevExpress.CodeAnalysis.XmlDocumentation;
using DevExpress.CodeRush.Decompiler.DataModel;
using DevExpress.CodeRush.Decompiler.DataModel.Resources;
using DevExpress.CodeRush.Decompiler.Loader;
using DevExpress.CodeRush.Decompiler.Options;
using DevExpress.CodeRush.Decompiler.ViewModel.CSharp;
using DevExpress.CodeRush.Decompiler.ViewModel.Navigation;
using DevExpress.CodeRush.Decompiler.ViewModel.VB;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.Resolving;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.Wpf;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;
using DevExpress.CodeRush.Wpf.TreeView.Navigation;
using DevExpress.Mvvm;
using DevExpress.Xpf.CodeView.HyperLinks;

using Microsoft.CodeAnalysis;
using AssemblyItem = DevExpress.CodeRush.Decompiler.DataModel.AssemblyItem;
using NavigationPathBuilder = DevExpress.CodeRush.Decompiler.DataModel.NavigationPathBuilder;
using NavigationViewModel = DevExpress.CodeRush.Decompiler.ViewModel.Navigation.NavigationViewModel;

namespace DevExpress.CodeRush.Decompiler.ViewModel {
    /// <summary>
    /// Every child view model, command and operation below is created on first access and cached in
    /// its field, so its event handlers are attached once per instance.
    /// </summary>
    public class DecompilerViewModel : ViewModelBase, IDecompilerViewModel {

        /// <summary>
        /// Set true in AsyncAssemblyLoadingOperation.BeforeExecute and reset in the finally of its
        /// Action. While it is true, both load-reference commands report that they cannot run, so
        /// solution loads cannot overlap.
        /// </summary>
        bool loadingSolutionRefs;

        AssemblyLoader         assemblyLoader;
        ICommand               navigateBack;
        ICommand               navigateForward;
        ICommand               openAssemblies;
        ICommand               refresh;
        ICommand               changeCurentViewBuilder;

        ICommand               loadProjectReferences;
        ICommand               loadSolutionReferences;
        ICommand               analyze;

        IAssemblySelectorViewModel           assemblySelectorViewModel;
        IAnalyzeViewModel                    analyzeViewModel;
        IAssemblyTreeViewModel               assemblyTreeViewModel;
        ICodeViewModel                       codeViewModel;
        IResourceViewModel                   resourceViewModel;
        ISymbolSearchModel                   symbolSearchModel;
        IOptionsViewModel                    optionsViewModel;
        IRecentFilesViewModel                recentFilesViewModel;
        IThemesSwitchingViewModel            themesSwitchingViewModel;
        IViewBuilder                         currentViewBuilder;
        IEnumerable<IViewBuilder>            viewBuilders;
        /// <summary>
        /// Stays null until WorkInIDE is first read, then caches the process-name check; the
        /// internal setter can override it.
        /// </summary>
        bool?                                workInIDE = null;

        AsyncBuildViewOperation              buildViewOperation;
        /// <summary>
        /// One instance is reused for every build, so each Execute works on whatever Row, Workspace
        /// and documentation service were assigned last.
        /// </summary>
        internal AsyncBuildViewOperation     BuildViewOperation => buildViewOperation ?? (buildViewOperation = new AsyncBuildViewOperation() { Owner = this }); 
 
        AsyncAssemblyLoadingOperation        assemblyLoadingOperation;
        internal AsyncAssemblyLoadingOperation AssemblyLoadingOperation => assemblyLoadingOperation ?? (assemblyLoadingOperation = new AsyncAssemblyLoadingOperation { Owner = this });
        /// <summary>
        /// Reuses the existing wrapper instance, or creates one around the remote object; Cleanup
        /// releases it.
        /// </summary>
        ArgsRemoteObject RemoteArgs { get { return ArgsRemoteObjectWrapper.Instance ?? ArgsRemoteObjectWrapper.Create(ArgsRemoteObject.GetRemoteObject()); } }
        void TrackEventDecompiler(string eventName) {
            if(string.IsNullOrEmpty(eventName))
                return;
            try {
                EventTracker.SendWindows(string.Format("Decompiler_{0}", eventName));
            } catch(Exception e) {
                Log.SendException(e);
            }
        }
        #region Navigation
        /// <summary>
        /// Back moves the history position and returns the item there; an empty item means there is
        /// nowhere to go. Navigation passes false so the page being revisited is not added again.
        /// </summary>
        void DoNavigateBack() {
            PageHistoryItem metadata = ActiveHistoryManager.Back();
            if(metadata.IsEmpty)
                return;
            NavigateToMetadata(metadata.InitialDirectory, metadata.TargetAssemblyFullName, metadata.MetadataPath, false);
        }

        /// <summary>
        /// Enables the back command only while the code view's history has an earlier item.
        /// </summary>
        bool CanNavigateBack() {
            return ActiveHistoryManager.CanMoveBack;
        }

        /// <summary>
        /// Mirrors DoNavigateBack, moving forward in the history and navigating without recording a
        /// new entry.
        /// </summary>
        void DoNavigateForward() {
            PageHistoryItem metadata = ActiveHistoryManager.Forward();
            if(!metadata.IsEmpty)
                NavigateToMetadata(metadata.InitialDirectory, metadata.TargetAssemblyFullName, metadata.MetadataPath, false);            
        }
        
        bool CanNavigateForward() {
            return ActiveHistoryManager.CanMoveForward;
        }
        #endregion

        #region Openning assemblies
        /// <summary>
        /// The handler is attached only while Load runs, so only assemblies opened here trigger
        /// navigation to the first one. The finally detaches it even if Load throws, so later
        /// loads, such as reference loads, do not navigate.
        /// </summary>
        void DoOpenAssemblies() {
            try {
                TrackEventDecompiler("OpenAssemblies");
                AssemblyLoader.LoadAssemblies += AssemblyLoader_LoadAssemblies;
                AssemblyLoader.Load();
            } finally {
                AssemblyLoader.LoadAssemblies -= AssemblyLoader_LoadAssemblies;
            }
        }

        /// <summary>
        /// Both the loader and its provider must exist; reading AssemblyLoader creates the loader
        /// if needed.
        /// </summary>
        bool CanOpenAssemblies() {
            return AssemblyLoader != null
                   && AssemblyLoader.Provider != null;
        }

        /// <summary>
        /// The current history item is captured before ReloadAll so the page shown before the
        /// reload can be reopened afterward; that navigation is recorded in history.
        /// </summary>
        void DoRefresh() {
            var item = ActiveHistoryManager.Current;
            AssemblyLoader.ReloadAll();
            if(!item.IsEmpty)
                NavigateToMetadata(item.InitialDirectory, item.TargetAssemblyFullName, item.MetadataPath);
        }
        /// <summary>
        /// True only when at least one assembly is loaded.
        /// </summary>
        bool CanRefresh() {
            return AssemblyLoader.LoadedAssemblies.Any();
        }
        #endregion

        /// <summary>
        /// Loads references synchronously for the active project; a null project is ignored inside
        /// LoadProjectRefs.
        /// </summary>
        void DoLoadProjectRefs(object param) {
            TrackEventDecompiler("LoadProjectRefs");
            Project project = GetActiveProject();
            LoadProjectRefs(project);
        }

        /// <summary>
        /// Requires running in the IDE process, no solution load in progress, and an active project
        /// reported by the host.
        /// </summary>
        bool CanLoadProjectRefs(object param) {
            return WorkInIDE
                && !loadingSolutionRefs
                && GetActiveProject() != null;
        }

        /// <summary>
        /// Copies the solution's projects into the shared loading operation and runs it
        /// asynchronously; with no active solution, nothing happens.
        /// </summary>
        void DoLoadSolutionRefs(object param) {
            TrackEventDecompiler("LoadSolutionRefs");
            Solution solution = GetActiveSolution();
            if(solution == null)
                return;
            AssemblyLoadingOperation.Projects = solution.Projects.ToList();
            AssemblyLoadingOperation.Execute();
        }

        /// <summary>
        /// Rejects a missing solution, a null project list or an empty one, in that order.
        /// </summary>
        bool CanLoadSolutionRefs(object param) {
            if(!WorkInIDE || loadingSolutionRefs)
                return false;
            Solution solution = GetActiveSolution();
            if(solution == null || solution.Projects == null)
                return false;
            return solution.Projects.Any();
        }

        public event EventHandler<RequestActiveContextEventArgs> RequestActiveContext;
        public event EventHandler<RequestWorkspaceServiceEventArgs> RequestWorkspaceService;
        public event EventHandler<RequestXmlDocumentationServiceEventArgs> RequestXmlDocumentationService;
        /// <summary>
        /// Forwarded to the code view model; subscribing creates it if needed.
        /// </summary>
        public event EventHandler<RequestSyntaxViewOptionServicesEventArgs> RequestSyntaxOptionServices {
            add { CodeViewModel.RequestSyntaxOptionServices += value; }
            remove { CodeViewModel.RequestSyntaxOptionServices -= value; }
        }

        /// <summary>
        /// Each call raises the request event afresh, so the result reflects the host's current
        /// context.
        /// </summary>
        Project GetActiveProject() {
            return RaiseRequestActiveContext().Project;
        }
        Solution GetActiveSolution() {
            return RaiseRequestActiveContext().Solution;
        }
        Workspace GetActiveWorkspace() {
            // With no workspace service supplied, the null-conditional yields a null workspace.
            return RaiseRequestWorksapceService().WorkspaceService?.GetActiveWorkspace();
        }
        IXmlDocumentationService GetXmlDocumentationService() {
            return RaiseRequestXmlDocumentationService().XmlDocumentationService;
        }

        /// <summary>
        /// The host answers by filling the args; with no subscriber, the args come back as
        /// constructed.
        /// </summary>
        RequestActiveContextEventArgs RaiseRequestActiveContext() {
            var args = new RequestActiveContextEventArgs();
            RequestActiveContext?.Invoke(this, args);
            return args;
        }
        RequestWorkspaceServiceEventArgs RaiseRequestWorksapceService() {
            var args = new RequestWorkspaceServiceEventArgs();
            RequestWorkspaceService?.Invoke(this, args);
            return args;
        }
        RequestXmlDocumentationServiceEventArgs RaiseRequestXmlDocumentationService() {
            var args = new RequestXmlDocumentationServiceEventArgs();
            RequestXmlDocumentationService?.Invoke(this, args);
            return args;
        }

        /// <summary>
        /// Loads each metadata reference with the project's output path as context. It is called
        /// both from the UI command and from AsyncAssemblyLoadingOperation.Action.
        /// </summary>
        void LoadProjectRefs(Project project) {
            if(project == null)
                return;
            foreach(var reference in project.MetadataReferences)
                AssemblyLoader.Load(project.OutputFilePath, reference);    
        }

        /// <summary>
        /// Case-insensitive prefix match on the current process name, so "devenv" in any letter
        /// case counts.
        /// </summary>
        bool IsDevEnvProcess() {
            if(Process.GetCurrentProcess().ProcessName.StartsWith("devenv", StringComparison.InvariantCultureIgnoreCase))
                return true;
            return false;
        }

        /// <summary>
        /// A multi-selection takes precedence over the single selected row; if both are null,
        /// nothing runs.
        /// </summary>
        void DoAnalyze(object param) {
            if(AssemblyTreeViewModel.SelectedRows != null)
                AnalyzeViewModel.Analyze.Execute(AssemblyTreeViewModel.SelectedRows);
            else if(AssemblyTreeViewModel.SelectedRow != null)
                AnalyzeViewModel.Analyze.Execute(AssemblyTreeViewModel.SelectedRow);
        }

        /// <summary>
        /// Follows the same precedence as DoAnalyze, so the command is enabled for exactly what
        /// Execute would receive.
        /// </summary>
        bool CanAnalyze(object param) {
            if(AssemblyTreeViewModel.SelectedRows != null)
                return AnalyzeViewModel.Analyze.CanExecute(AssemblyTreeViewModel.SelectedRows);
            return AssemblyTreeViewModel.SelectedRow != null && AnalyzeViewModel.Analyze.CanExecute(AssemblyTreeViewModel.SelectedRow);
        }

        /// <summary>
        /// The parameter must be an IViewBuilder; any other type throws on the cast.
        /// </summary>
        void DoChangeCurentViewBuilder(object param) {
            CurrentViewBuilder = (IViewBuilder) param;
        }

        bool CanChangeCurentViewBuilder(object param) {
            return true;
        }

        /// <summary>
        /// The C# builder is listed first, so ViewBuilders.First() in the constructor selects it.
        /// </summary>
        IEnumerable<IViewBuilder> RegisterViewBuilders() {
            var builders = new List<IViewBuilder> {
                                new CSharpViewBuilder(this),
                                new VisualBasicViewBuilder(this)
            };

          return builders;
        }

        #region code view
        /// <summary>
        /// Hides the resource view and clears its data first. A null row just clears the code text.
        /// Otherwise the shared build operation gets the row plus a workspace and documentation
        /// service fetched from the host now, and it starts; the built result is assigned in
        /// ProcessResult.
        /// </summary>
        void ActivateCodeViewModel(IMetadataTreeListRow row) {
            ResourceViewModel.Active = false;
            ResourceViewModel.Data = null;
            CodeViewModel.Active = true;
            if(row == null) {
                CodeViewModel.Content = null;
                return;
            }
            BuildViewOperation.Row = row;
            BuildViewOperation.Workspace = GetActiveWorkspace();
            BuildViewOperation.XmlDocumentationService = GetXmlDocumentationService();
            BuildViewOperation.Execute();
        }
        /// <summary>
        /// The counterpart of ActivateCodeViewModel: hides and clears the code view, then shows the
        /// item's data.
        /// </summary>
        void ActivateResourceViewModel(IResourceItem item) {
            CodeViewModel.Active = false;
            CodeViewModel.Content = null;
            ResourceViewModel.Active = true;
            ResourceViewModel.Data = item.Data;
        }
        /// <summary>
        /// Rows that are not metadata rows clear the code view. History is recorded before the view
        /// is chosen, so resource items are recorded too. Any exception is shown as its message and
        /// stack trace in the code view instead of reaching the tree's selection change.
        /// </summary>
        void UpdateCodeView(ITreeListRow row, bool saveTohistory = true) {
            try {
                IMetadataTreeListRow mdRow = row as IMetadataTreeListRow;
                if(mdRow == null) {
                    ActivateCodeViewModel(null);
                    return;
                }
                if(saveTohistory)
                    ActiveHistoryManager.AddItem(mdRow);
                IResourceItem item = mdRow as IResourceItem;
                if(item != null)
                    ActivateResourceViewModel(item);
                else
                    ActivateCodeViewModel(mdRow);
                
            } catch(Exception ex) {
                ResourceViewModel.Active = false;
                ResourceViewModel.Data = null;
                CodeViewModel.Active = true;
                CodeViewModel.Content = string.Format("{0}\r\n{1}", ex.Message, ex.StackTrace);
            }
        }
        #endregion
        void RowSelectedEventHandler(ITreeListRow row) {
            UpdateCodeView(row);
        }

        /// <summary>
        /// Rebuilds the selected row in the new language without adding a history entry.
        /// </summary>
        void OnCurrentViewBuilderChanged() {
            UpdateCodeView(AssemblyTreeViewModel.SelectedRow, false);
        }

        /// <summary>
        /// Wraps the loader's args with the selector's saved folders and fills the selector. The
        /// unresolved assembly itself becomes the first candidate when MetadataExt reports it as
        /// referenced, followed by any other candidates. An empty list is stored as null.
        /// </summary>
        void AssemblyLoader_ResolveCandidates(CantResolveEventArgs ea) {
            var cantResolveEventArgs = new CantResolveEventArgs(ea, AssemblySelectorViewModel.SavedFolders);
            AssemblySelectorViewModel.Info = cantResolveEventArgs.Info;
            AssemblySelectorViewModel.SelectedInfo = null;
            List<IAssemblyInfo> candidates = new List<IAssemblyInfo>();
            if(MetadataExt.IsReferencedAssembly(cantResolveEventArgs.Info))
                candidates.Add(cantResolveEventArgs.Info);
            if(cantResolveEventArgs.Candidates != null)
                candidates.AddRange(cantResolveEventArgs.Candidates);
            AssemblySelectorViewModel.Candidates = candidates.Count > 0 ? candidates : null;

            // Unless the selector always picks the first candidate, it is shown when not ignored.
            // If it cannot be shown, a plain Exception is thrown back into the loader.
            if(!AssemblySelectorViewModel.SelectFirstAlways) {
                if(!AssemblySelectorViewModel.Show.CanExecute(null))
                    throw new Exception();
                if(!AssemblySelectorViewModel.IsIgnored())
                    AssemblySelectorViewModel.Show.Execute(null);
            }
            // Only fills in a resolution the loader does not already have. SelectedInfo was reset
            // above, so any value it holds came from this round.
            if(ea.ResolvedInfo == null)
                ea.ResolvedInfo = AssemblySelectorViewModel.SelectedInfo;
        }

        /// <summary>
        /// Links must be IMetaDataLink, or the cast throws. Links without a target assembly name or
        /// a source assembly are ignored; otherwise a navigation path is built from the target name
        /// and metadata name and recorded in history.
        /// </summary>
        void CodeViewModel_LinkExecuted(object sender, IHyperLink link) {
            IMetaDataLink metadataLink = (IMetaDataLink)link;
            if(string.IsNullOrEmpty(metadataLink.TargetAssemblyFullName) || metadataLink.Assembly == null)
                return;
            string metadataPath = NavigationPathBuilder.NavPath(metadataLink.TargetAssemblyFullName, metadataLink.MetadataFullName);
            NavigateToMetadata(metadataLink.Assembly, metadataLink.TargetAssemblyFullName, metadataPath, true);
        }

        void AssemblyTreeViewModel_UnloadAssemblies(IEnumerable<IAssemblyItem> unloadedAssemblies) {
            AssemblyLoader.Unload(unloadedAssemblies);
        }

        /// <summary>
        /// Overridable factory, used once by the AssemblyLoader getter.
        /// </summary>
        protected virtual AssemblyLoader CreateAssemblyLoader() {
            return new AssemblyLoader();
        }

        /// <summary>
        /// Order matters. Setting CurrentViewBuilder registers the builders, and its setter
        /// rebuilds the code view from the tree's selection. An optional external load handler is
        /// attached for the lifetime of the loader, unlike the temporary handler used by the open
        /// command. Subscribing to OptionsChanged creates the options view model. Finally,
        /// remote-argument paths not already loaded are opened.
        /// </summary>
        public DecompilerViewModel(LoadAssembliesEventHandler loadAssemmbliesHandler = null, bool designMode = false) {
            CurrentViewBuilder = ViewBuilders.First();
            if(loadAssemmbliesHandler != null)
                AssemblyLoader.LoadAssemblies += loadAssemmbliesHandler;
            OptionsChanged += DecompilerViewModel_OptionsChanged;
            RemoteArgs.PropertyChanged += RemoteArgs_PropertyChanged;
            AssemblyLoader.Load(AssemblyLoader.FilterNotLoaded(RemoteArgs.Args));
        }

        /// <summary>
        /// Created on first access. Unloading cancels any pending code build. The stream and filter
        /// settings are copied from Options here, and UpdateOptions copies them again after each
        /// options change.
        /// </summary>
        public AssemblyLoader AssemblyLoader {
            get {
                if(assemblyLoader != null)
                    return assemblyLoader;

                assemblyLoader = CreateAssemblyLoader();
                assemblyLoader.ResolveCandidates += AssemblyLoader_ResolveCandidates;
                assemblyLoader.UnloadingAssemblies += (loadedAssemblies) => BuildViewOperation.Cancel();
                assemblyLoader.UseMemoryStreams = Options.DontBlockAssemblies;
                assemblyLoader.FilterOutExportedMetadataReferences = Options.FilterOutExportedProjectReferences;
                return assemblyLoader;
            }
        }

        #region ViewModels

        /// <summary>
        /// The command parameter is ignored by these wrappers; the delegates read state from this
        /// view model.
        /// </summary>
        public ICommand NavigateBack => navigateBack ?? (navigateBack = RelayCommandExt.Command(smth => DoNavigateBack(), smth => CanNavigateBack(), false));

        public ICommand NavigateForward => navigateForward ?? (navigateForward = RelayCommandExt.Command(smth => DoNavigateForward(), smth => CanNavigateForward(), false));

        public ICommand OpenAssemblies => openAssemblies ?? (openAssemblies = RelayCommandExt.Command(smth => DoOpenAssemblies(), smth => CanOpenAssemblies(), false));

        public ICommand Refresh => refresh ?? (refresh = RelayCommandExt.Command(smth => DoRefresh(), smth => CanRefresh(), false));

        /// <summary>
        /// Search and Unload expose the child view models' own commands rather than wrapping them.
        /// </summary>
        public ICommand Search => SymbolSearchModel.Activate;

        public ICommand ChangeCurrentViewBuilder => changeCurentViewBuilder ?? (changeCurentViewBuilder = RelayCommandExt.Command(DoChangeCurentViewBuilder, CanChangeCurentViewBuilder, false));

        public ICommand Unload => AssemblyTreeViewModel.Unload;

        public ICommand LoadProjectReferences => loadProjectReferences ?? (loadProjectReferences = RelayCommandExt.Command(DoLoadProjectRefs, CanLoadProjectRefs, false));

        public ICommand LoadSolutionReferences => loadSolutionReferences ?? (loadSolutionReferences = RelayCommandExt.Command(DoLoadSolutionRefs, CanLoadSolutionRefs, false));

        public ICommand Analyze => analyze ?? (analyze = RelayCommandExt.Command(DoAnalyze, CanAnalyze, false));

        public ICommand RestoreLastLoadedAssemblies => RecentFilesViewModel.RestoreLastLoadedAssemblies;

        public ICommand SaveLastLoadedAssemblies => RecentFilesViewModel.SaveLastLoadedAssemblies;

        /// <summary>
        /// Navigations started from analysis results are redirected to this code view and recorded
        /// in history; the args are assumed to be MetadataNavigationCommandArgs.
        /// </summary>
        public IAnalyzeViewModel AnalyzeViewModel {
            get {
                if(analyzeViewModel != null)
                    return analyzeViewModel;
                analyzeViewModel = new AnalyzeViewModel(this);
                analyzeViewModel.BeforeNavigationRequested += (s, e) => {
                    var args = (MetadataNavigationCommandArgs)e;
                    args.ActiveCodeView = CodeViewModel;
                    args.SaveToHistory = true;
                };
                return analyzeViewModel;
            }
        }
        public IAssemblySelectorViewModel AssemblySelectorViewModel => assemblySelectorViewModel ?? (assemblySelectorViewModel = new AssemblySelectorViewModel(Resolver));

        /// <summary>
        /// A change of SelectedRow is the path by which tree selection reaches UpdateCodeView,
        /// which records history.
        /// </summary>
        public IAssemblyTreeViewModel AssemblyTreeViewModel {
            get {
                if(assemblyTreeViewModel != null)
                    return assemblyTreeViewModel;
                assemblyTreeViewModel = new AssemblyTreeViewModel(this);
                assemblyTreeViewModel.PropertyChanged += (s, e) => {
                    if(e.PropertyName == "SelectedRow")
                        RowSelectedEventHandler(((IAssemblyTreeViewModel) s).SelectedRow);
                };
                return assemblyTreeViewModel;
            }
        }

        public ICodeViewModel CodeViewModel {
            get {
                if(codeViewModel != null)
                    return codeViewModel;
                codeViewModel = new CodeViewModel(this);
                codeViewModel.LinkExecuted += CodeViewModel_LinkExecuted;
                return codeViewModel;
            }
        }

        public INavigationViewModel NavigationViewModel => AssemblyTreeViewModel.NavigationModel;

        public IResourceViewModel ResourceViewModel {
            get {
                if(resourceViewModel != null)
                    return resourceViewModel;
                resourceViewModel = new ResourceViewModel();
                return resourceViewModel;
            }
        }

        /// <summary>
        /// Relays the model's Active change as SymbolSearchActive, redirects its navigations like
        /// the analysis view does, and forwards symbol analysis only when the analyze command
        /// accepts the symbol.
        /// </summary>
        public ISymbolSearchModel SymbolSearchModel {
            get {
                if(symbolSearchModel == null) {
                    symbolSearchModel = new SymbolSearchModel(this);
                    symbolSearchModel.PropertyChanged += (s, e) => {
                        if(e.PropertyName == "Active")
                            RaisePropertyChanged("SymbolSearchActive");
                    };
                    symbolSearchModel.BeforeNavigationRequested += (s, e) => {
                        var args = (MetadataNavigationCommandArgs)e;
                        args.ActiveCodeView = CodeViewModel;
                        args.SaveToHistory = true;
                    };
                    symbolSearchModel.AnalyzeSymbol += (s, e) => {
                        if(AnalyzeViewModel.Analyze.CanExecute(e))
                            AnalyzeViewModel.Analyze.Execute(e);
                    };
                }
                return symbolSearchModel;
            }
        }

        /// <summary>
        /// After an options change, the loader settings are updated, then everything is reloaded if
        /// any assembly is loaded.
        /// </summary>
        public IOptionsViewModel OptionsViewModel {
            get {
                if(optionsViewModel != null)
                    return optionsViewModel;
                optionsViewModel = new OptionsViewModel();
                optionsViewModel.OptionsChanged += (s, e) => {
                    UpdateOptions();
                    if(Refresh.CanExecute(null))
                        Refresh.Execute(null);
                };
                return optionsViewModel;
            }
        }

        public IRecentFilesViewModel RecentFilesViewModel => recentFilesViewModel ?? (recentFilesViewModel = new RecentFilesViewModel(this));

        public IThemesSwitchingViewModel ThemesSwitchingViewModel => themesSwitchingViewModel ?? (themesSwitchingViewModel = new ThemesSwitchingViewModel());
        #endregion

        /// <summary>
        /// Assigning the same instance does nothing; otherwise listeners are notified and the
        /// selected row is rebuilt without a history entry.
        /// </summary>
        public IViewBuilder CurrentViewBuilder {
            get { return currentViewBuilder; }
            set {
                if(currentViewBuilder == value)
                    return;
                currentViewBuilder = value;
                RaisePropertyChanged("CurrentViewBuilder");
                OnCurrentViewBuilderChanged();
            }
        }

        /// <summary>
        /// Built on first read; the options-change handler sets the field to null to force a fresh
        /// list.
        /// </summary>
        public IEnumerable<IViewBuilder> ViewBuilders {
            get { return viewBuilders ?? (viewBuilders = RegisterViewBuilders()); }
        }

        /// <summary>
        /// Linear search by Name; the first match wins, and null means no builder has that name.
        /// </summary>
        public IViewBuilder GetViewBuilder(string name) {
            foreach(IViewBuilder builder in ViewBuilders)
                if(builder.Name == name)
                    return builder;
            return null;
        }

        public bool SymbolSearchActive {
            get { return SymbolSearchModel.Active; }
            set { SymbolSearchModel.Active = value; }
        }

        public bool AnalyzeVisible {
            get { return AnalyzeViewModel.Visible; }
            set { AnalyzeViewModel.Visible = value; }
        }

        /// <summary>
        /// History lives in the code view model, so reading this creates it.
        /// </summary>
        public PageHistoryManager ActiveHistoryManager => CodeViewModel.HistoryManager;
        public bool WorkInIDE {
            // The process check runs once; later reads use the cached value.
            get { return (workInIDE ?? (workInIDE = IsDevEnvProcess())).Value; }
            internal set { workInIDE = value; }
        }

        void UpdateOptions() {
            AssemblyLoader.UseMemoryStreams = Options.DontBlockAssemblies;
            AssemblyLoader.FilterOutExportedMetadataReferences = Options.FilterOutExportedProjectReferences;
        }

        /// <summary>
        /// Discarding the list recreates every builder under the new options. The builder with the
        /// old name is reselected; First throws if none matches. The new instance is never
        /// reference-equal to the old one, so the setter always runs and rebuilds the code view.
        /// </summary>
        void DecompilerViewModel_OptionsChanged(object sender, EventArgs e) {
            var oldBuilderName = CurrentViewBuilder.Name;
            viewBuilders = null;
            CurrentViewBuilder = ViewBuilders.First(v => v.Name == oldBuilderName);
        }
        /// <summary>
        /// Assigning new remote arguments opens the new paths and navigates to the first one
        /// loaded.
        /// </summary>
        void RemoteArgs_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            if(e.PropertyName == "Args")
                OpenAssembliesAndNavigateToFirst(RemoteArgs.Args);
        }
        /// <summary>
        /// Only the first assembly of a batch is navigated to; an empty batch does nothing.
        /// </summary>
        void AssemblyLoader_LoadAssemblies(IEnumerable<IAssemblyItem> loadedAssemblies) {
            IAssemblyItem assembly = loadedAssemblies.FirstOrDefault();
            if(assembly != null)
                NavigateToAssembly(assembly, true);
        }
        /// <summary>
        /// Uses an empty initial directory and a null path, so the target is the assembly node
        /// itself.
        /// </summary>
        void NavigateToAssembly(IAssemblyItem assembly, bool saveTohistory = true) {
            var args = new MetadataNavigationCommandArgs(AssemblyLoader, string.Empty, NavigationViewModel) {
                ActiveCodeView = CodeViewModel,
                SaveToHistory = saveTohistory,
            };
            args.SetTargetAssembly(assembly);
            args.SetPath(null);
            ExecuteNavigateToTreeItem(args);
        }
        /// <summary>
        /// Variant that starts resolution from an already loaded assembly instead of a directory.
        /// </summary>
        void NavigateToMetadata(IAssemblyItem initialAssembly, string targetAssembly, string metadataPath, bool saveTohistory = true) {
            var args = new MetadataNavigationCommandArgs(AssemblyLoader, initialAssembly, NavigationViewModel) {
                ActiveCodeView = CodeViewModel,
                SaveToHistory = saveTohistory,
            };
            args.SetTargetAssembly(targetAssembly);
            args.SetPath(metadataPath);
            ExecuteNavigateToTreeItem(args);
        }
        /// <summary>
        /// Used by back, forward and refresh, which hold only the directory and names stored in
        /// history items.
        /// </summary>
        void NavigateToMetadata(string initialDirectory, string targetAssembly, string metadataPath, bool saveTohistory = true) {
            var args = new MetadataNavigationCommandArgs(AssemblyLoader, initialDirectory, NavigationViewModel) {
                ActiveCodeView = CodeViewModel,
                SaveToHistory = saveTohistory,
            };
            args.SetTargetAssembly(targetAssembly);
            args.SetPath(metadataPath);
            ExecuteNavigateToTreeItem(args);
        }
        /// <summary>
        /// The history manager's Enabled flag follows args.SaveToHistory while the navigation runs,
        /// so entries added by the resulting selection change follow that choice. The old flag is
        /// restored in finally. Exceptions from resolving or navigating are caught and discarded.
        /// </summary>
        void ExecuteNavigateToTreeItem(MetadataNavigationCommandArgs args) {
            var oldEnabledState = ActiveHistoryManager.Enabled;
            try {
                ActiveHistoryManager.Enabled = args.SaveToHistory;
                args.TryResolveExportedTypeIfNeed();
                NavigationViewModel.Navigate.TryExecute(args);
            } catch {
                // ignore 
            } finally {
                ActiveHistoryManager.Enabled = oldEnabledState;
            }
        }

        public Metadata.Resolving.IAssemblyResolver Resolver => AssemblyLoader.Resolver;

        /// <summary>
        /// Options are held by the options view model; reading them creates it.
        /// </summary>
        public IDecompilerOptions Options {
            get { return OptionsViewModel.Options; }
            // The setter passes the given options on to the options view model.
            set { OptionsViewModel.Options = value; }
        }

        /// <summary>
        /// Forwarded to the tree's navigation model; subscribing creates the assembly tree view
        /// model.
        /// </summary>
        public event EventHandler<INavigationCommandArgs> NavigationRequested {
            add { AssemblyTreeViewModel.NavigationModel.NavigationRequested += value; }
            remove { AssemblyTreeViewModel.NavigationModel.NavigationRequested -= value; }
        }

        public event EventHandler<RequestOptionServiceEventArgs> RequestOptionService {
            add { OptionsViewModel.RequestOptionService += value; }
            remove { OptionsViewModel.RequestOptionService -= value; }
        }

        public event EventHandler OptionsChanged {
            add { OptionsViewModel.OptionsChanged += value; }
            remove { OptionsViewModel.OptionsChanged -= value; }
        }

        public event EventHandler Activated;

        public void TriggerRequestOptionService(RequestOptionServiceEventArgs e) {
            OptionsViewModel.TriggerRequestOptionService(e);
        }

        public void TriggerOptionsChanged() {
            OptionsViewModel.TriggerOptionsChanged();
        }

        /// <summary>
        /// Loads saved options, then selects the builder named in them, falling back to the first
        /// builder when the name is missing or unknown.
        /// </summary>
        public void Restore() {
            OptionsViewModel.Restore();
            CurrentViewBuilder = ViewBuilders.FirstOrDefault(x => x.Name == Options.CurrentLanguageBuilder) ?? ViewBuilders.FirstOrDefault();
        }

        /// <summary>
        /// Stores the current builder's name before saving, so Restore can reselect it.
        /// </summary>
        public void Save() {
            OptionsViewModel.Options.CurrentLanguageBuilder = CurrentViewBuilder.Name;
            OptionsViewModel.Save();
        }

        /// <summary>
        /// Attaches the navigation handler only while loading, and only paths not yet loaded are
        /// opened. Activated is raised in finally with null args, even when loading throws or
        /// nothing new is loaded.
        /// </summary>
        public void OpenAssembliesAndNavigateToFirst(IEnumerable<string> paths) {
            try {
                AssemblyLoader.LoadAssemblies += AssemblyLoader_LoadAssemblies;
                AssemblyLoader.Load(AssemblyLoader.FilterNotLoaded(paths));
            } finally {
                AssemblyLoader.LoadAssemblies -= AssemblyLoader_LoadAssemblies;
                Activated?.Invoke(this, null);
            }
        }

        /// <summary>
        /// Public entry point: an empty target assembly is ignored, and navigation is always
        /// recorded in history.
        /// </summary>
        public void NavigateToMetadata(string initialDirectory, string targetAssembly, string metadataPath) {
            if(string.IsNullOrEmpty(targetAssembly))
                return;
            NavigateToMetadata(initialDirectory, targetAssembly, metadataPath, true);
        }

        /// <summary>
        /// Any property change on this view model clears the token's Waiting flag, and the token
        /// receives an action that removes the handler. It first waits on the build operation with
        /// a limit of 1000, then on the token with a limit of 100.
        /// </summary>
        public void WaitForCodeViewUpdated() {
            WaitToken token = new WaitToken();
            PropertyChangedEventHandler handler = (s, a) => token.Waiting = false;
            PropertyChanged += handler;
            token.unsubscribe = () => PropertyChanged -= handler;
            BuildViewOperation.WaitForFinished(1000);
            token.Wait(100);
        }

        /// <summary>
        /// Detaches from the remote arguments before the shared wrapper is cleaned up.
        /// </summary>
        public void Cleanup() {
            RemoteArgs.PropertyChanged -= RemoteArgs_PropertyChanged;
            ArgsRemoteObjectWrapper.Cleanup();
        }
        /// <summary>
        /// Builds code text off the UI thread with the owner's current view builder, passing a
        /// context built from the workspace and session plus the documentation service. Any
        /// exception in the build yields null, and ProcessResult assigns that null as the content,
        /// which clears the view. After a result is shown, progress is set to complete and an
        /// optimized, non-blocking, non-compacting generation 2 collection is requested.
        /// Cancellation does nothing extra.
        /// </summary>
        internal class AsyncBuildViewOperation : AsyncCancellableOperation<DevExpress.CodeRush.Decompiler.Syntax.SyntaxBuilder> {
            public IDecompilerViewModel Owner;
            public ITreeListRow Row;
            public Microsoft.CodeAnalysis.Workspace Workspace;
            public DevExpress.CodeAnalysis.XmlDocumentation.IXmlDocumentationService XmlDocumentationService;

            [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
            protected override DevExpress.CodeRush.Decompiler.Syntax.SyntaxBuilder Action(AsyncSession session) {
                try {
                                   return (DevExpress.CodeRush.Decompiler.Syntax.SyntaxBuilder)Owner.CurrentViewBuilder.Build(Row, new Decompiler.Syntax.Context(Workspace, session) { XmlDocumentationService = XmlDocumentationService });
                } catch {
                    return null;
                }
            }
            protected override void ProcessResult(DevExpress.CodeRush.Decompiler.Syntax.SyntaxBuilder result) {
                base.ProgressInfo = base.ProgressInfo.SetToEnd();
                Owner.CodeViewModel.Content = result;
                GC.Collect(2, GCCollectionMode.Optimized, false, false);
            }
            protected override void Canceled() { }
            }
        /// <summary>
        /// Loads references for a list of projects in the background. Action must run after
        /// BeforeExecute has set the owner's flag, and its finally clears the flag and completes
        /// progress even on error. Progress counts finished projects; for three projects it goes
        /// from 0 of 3 to 3 of 3. The result is always null, and ProcessResult ignores it.
        /// </summary>
        internal class AsyncAssemblyLoadingOperation : AsyncCancellableOperation<IEnumerable<AssemblyItem>> {
            public DecompilerViewModel Owner;
            public IList<Project> Projects;
            protected override bool BeforeExecute() {
                Owner.loadingSolutionRefs = true;
                return base.BeforeExecute();
            }

            /// <summary>
            /// Each exception, including corrupted-state exceptions that the attribute lets the
            /// catch see, ends the loop early; the projects not yet reached are skipped.
            /// </summary>
            [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
            protected override IEnumerable<AssemblyItem> Action(AsyncSession session) {
                try {
                    session.ProgressInfo = new AsyncProgressInfo(0, Projects.Count);
                    foreach(var project in Projects) {
                        Owner.LoadProjectRefs(project);
                        session.ProgressInfo = session.ProgressInfo.Increment(1);
                    }
                    return null;
                } catch {
                    return null;
                } finally {
                    session.ProgressInfo = session.ProgressInfo.SetToEnd();
                    Owner.loadingSolutionRefs = false;
                }
            }
            protected override void ProcessResult(IEnumerable<AssemblyItem> result) { }
        }
        }
}
