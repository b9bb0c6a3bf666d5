/*
 * Resolves reference locations into location infos and shows them as sessions in the References
 * tool window. SearchReferences gathers the active solution, document, view and identifier, then
 * searches on a background task, sorts the hits and converts them through ToReferenceInfos before
 * reporting through a callback. The ShowReferencesWindow and ShowLocationsInReferencesWindow entry
 * points convert locations first and then add a session on the dispatcher, and GetCodeLocation
 * picks source, assembly or XAML infos. Start and Stop subscribe to solution and text document
 * events, and opening or closing a solution starts or stops the window control.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using DevExpress.CodeAnalysis;
using DevExpress.CodeAnalysis.Metadata;
using DevExpress.CodeAnalysis.Navigation;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeAnalysis.Xaml;
using DevExpress.CodeAnalysis.Xaml.Markup;
using DevExpress.CodeRush.References.UI;
using DevExpress.CodeRush.Foundation.References;
using DevExpress.CodeRush.Foundation.References.Extensions;
using DevExpress.CodeRush.Foundation.References.ViewModels;
using DevExpress.CodeRush.Foundation.Navigation;
using Microsoft.CodeAnalysis.Text;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.TextEditor.Events;
using System.Threading.Tasks;
using System.Threading;
using DevExpress.CodeRush.Platform.Diagnostics;
using Microsoft.CodeAnalysis;


namespace DevExpress.CodeRush.References
{
    /// <summary>
    /// The class is exported under three contracts, and the constructor records the most recently
    /// created instance in the static Instance property.
    /// </summary>
    [Export(typeof(IReferencesWindowEngine))]
    [Export(typeof(IDocumentManager))]
    [Export(typeof(IStartable))]
    public class ReferencesWindowEngine : IReferencesWindowEngine, IDocumentManager, IStartable, ISymbolDocumentGenerator
    {
        /// <summary>
        /// These imports are set by MEF after the constructor runs, so none of them can be used
        /// inside the constructor.
        /// </summary>
        [Import] public IReferencesServices References { get; set; }
        [Import] public IXamlLanguageServices XamlLanguageService { get; set; }
        [Import] public CodeRush.TextEditor.ITextDocumentServices TextDocuments { get; set; }
        [Import] public IActiveContextServices ActiveContext { get; set; }
        [Import] public IMetadataServices Metadata { get; set; }
        [Import] public ISolutionServices Solutions { get; set; }
        [Import] public Platform.Options.IOptionsStorageService OptionsStorage { get; set; }
        [Import] public Wpf.IFontAndColorServices FontAndColorServices { get; set; }
        [Import] public CodeAnalysis.Workspaces.Formatting.IFormattingOptionsService FormattingOptionsService { get; set; }
        [Import] public VisualStudio.ToolWindows.IPackageToolWindowService ToolWindows { get; set; }
        [Import] public IDecompileServices Decompiler { get; set; }
        [Import] public Foundation.Actions.IActionServices ActionServices { get; set; }
        [Import] public Foundation.References.ILocationNavigationService LocationNavigationService { get; set; }
        [Import] public IDispatcherService DispatcherService { get; set; }
        [Import] public Options.ReferencesControlOptionsProvider OptionsProvider { get; set; }

        public static ReferencesWindowEngine Instance { get; private set; }

        public ReferencesWindowEngine()
        {
            Instance = this;
        }
        /// <summary>
        /// Passes the current ReferencesToolWindow.Instance to the package tool window service,
        /// which may be null if the window has not been created yet.
        /// </summary>
        void CreateAndShowToolWindowIfNeeded()
        {
            ToolWindows.ShowToolWindow<ReferencesToolWindow>(ReferencesToolWindow.Instance);
        }
        /// <summary>
        /// Converts Roslyn locations into location infos that each carry a UsageType property.
        /// Semantic models are cached per syntax tree, so each document's model is requested once
        /// even when many references fall in the same file. XAML files produce XamlLocationInfo and
        /// other files produce SourceLocationInfo. Null infos are dropped, so the result can be
        /// shorter than the input, and a null input yields an empty array.
        /// </summary>
        async Task<ISourceLocationInfo[]> ToReferenceInfos(IEnumerable<Microsoft.CodeAnalysis.Location> locations, Solution solution, CancellationToken cancellationToken)
        {
            List<ISourceLocationInfo> infos = new List<ISourceLocationInfo>();
            if (locations == null)
                return infos.ToArray();
            Dictionary<SyntaxTree, SemanticModel> models = new Dictionary<SyntaxTree,SemanticModel>();
            foreach (Microsoft.CodeAnalysis.Location location in locations)
            {
                // Generated files are skipped, but designer files are kept even though they are
                // also generated.
                if (location.IsInGeneratedFile() && !location.IsInDesignerFile())
                    continue;
                SemanticModel model = null;
                // When the tree has no document in the solution, model stays null and is not
                // cached, so the lookup repeats for the next location in that tree and the
                // classifier receives a null model.
                if (!models.TryGetValue(location.SourceTree, out model))
                {
                    Document document = solution.GetDocument(location.SourceTree);
                    if (document != null)
                    {
                        model = await document.GetSemanticModelAsync(cancellationToken).ConfigureAwait(false);
                        models.Add(location.SourceTree, model);
                    }
                }
                UsageType usageType = UsageType.Unknown;
                // The usage type is classified through the token language's
                // ReferenceLocationClassifier for every location, before the XAML and non-XAML
                // paths split.
                SyntaxToken token = await location.ToToken(cancellationToken).ConfigureAwait(false);
                var classifier = token.Language.GetFeature<ReferenceLocationClassifier>();
                usageType = classifier.GetUsageType(model, token);
                if (KnownLanguageNames.GetLanguageFromFileNameOrExtension(location.SourceTree?.FilePath) == "XAML")
                {
                    string fileName = location.SourceTree.FilePath;
                    Project project = FindProject(fileName, solution);
                    SyntaxNode syntaxNode = location.SourceTree.GetRoot();
                    // The XAML object model is looked up by file and owning project name. When an
                    // element is found for the reported span, the span is replaced by that
                    // element's first name span.
                    MarkupElement element = this.XamlLanguageService.GetXamlDocument(fileName, project?.Name)?.ObjectModel.FindElement(location.SourceSpan);
                    TextSpan span = location.SourceSpan;
                    if (element != null)
                        span = element.NameSpans[0];
                    XamlLocationInfo info = XamlLocationInfo.CreateFromLocation(
                        syntaxNode,
                        project,
                        span,
                        fileName);
                    if (info != null)
                    {
                        // The usage type is stored in the info's property bag under the key
                        // "UsageType", and consumers read it back by that key.
                        info.Properties.AddProperty("UsageType", usageType);
                        infos.Add(info);
                    }
                }
                else
                {
                    SourceLocationInfo sourceLocationInfo = (await SourceLocationInfo.CreateFromLocationAsync(solution, location, cancellationToken).ConfigureAwait(false));
                    if(sourceLocationInfo != null)
                    {
                        sourceLocationInfo.Properties.AddProperty("UsageType", usageType);
                        infos.Add(sourceLocationInfo);
                    }
                    model = null;
                }
            }
            return infos.ToArray();
        }
        /// <summary>
        /// Collects the whole context synchronously on the calling thread, then searches on a
        /// separate task and reports only through callback. A null callback returns at once with no
        /// work done. Each missing piece of context (no active context, solution, document or view)
        /// reports an empty result instead of throwing.
        /// </summary>
        void IDocumentManager.SearchReferences(CancellationToken token, Action<FindReferencesResult> callback)
        {
            if (callback == null)
                return;
            if (ActiveContext == null)
            {
                callback.Invoke(FindReferencesResult.CreateEmpty());
                return;
            }
            Solution solution = ActiveContext.GetActiveProject()?.Solution;
            if (solution == null)
            {
                callback.Invoke(FindReferencesResult.CreateEmpty());
                return;
            }
            TextEditor.ITextDocument textDocument = ActiveContext.GetActiveTextDocument();
            if (textDocument == null)
            {
                callback.Invoke(FindReferencesResult.CreateEmpty());
                return;
            }
            TextEditor.ITextView activeView = textDocument.GetActiveTextView();
            if (activeView == null)
            {
                callback.Invoke(FindReferencesResult.CreateEmpty());
                return;
            }
            // This blocks the calling thread until the active node is found. The identifier is
            // captured here, before the task starts, so the result refers to the identifier at the
            // time of the call.
            SyntaxNode node = ActiveContext.GetActiveNode(textDocument, activeView, token).WaitForResult(token);
            SyntaxToken activeIdentifier = new SyntaxToken();
            // facts?. covers the case where no SyntaxNodeFacts feature is found, and
            // activeIdentifier then stays a default token.
            var facts = (node?.Language).GetFeature<SyntaxNodeFacts>();
            facts?.HasIdentifier(node, out activeIdentifier);
            // StartNew with an async lambda returns a Task<Task> that nothing awaits. The method
            // returns before the search finishes, and results arrive only through callback.
            Task.Factory.StartNew(async () => 
            {
                IEnumerable<Microsoft.CodeAnalysis.Location> locations = null;
                try
                {
                    // A failure in the search is logged and treated like no results, so the
                    // callback still receives an empty result.
                    locations = await this.References.GetReferencesAtCaret(textDocument, activeView, true, token).ConfigureAwait(false);
                }
                catch (Exception ex)
                {
                    Log.SendException(ex);
                }
                if (locations == null)
                {                   
                    callback.Invoke(FindReferencesResult.CreateEmpty());
                    return;
                }
                try
                {
                    // Locations are sorted against the solution before conversion, and
                    // ToReferenceInfos appends infos in input order, so the sort order is kept.
                    locations = locations.Sort(solution);
                    ISourceLocationInfo[] infos = (await this.ToReferenceInfos(locations, solution, token).ConfigureAwait(false));
                    callback.Invoke(new FindReferencesResult(activeIdentifier, infos));
                }
                catch (Exception ex)
                {
                    // Failures in sorting, conversion or the callback itself land here. If the
                    // callback threw, it is invoked a second time with an empty result.
                    Log.SendException(ex);
                    callback.Invoke(FindReferencesResult.CreateEmpty());
                }
            }, token);
        }
        Document IDocumentManager.GenerateDocument(ISymbol symbol, bool withBody, out TextSpan span)
        {
            span = TextSpan.FromBounds(0, 0);
            if (string.IsNullOrEmpty(this.ActiveContext.GetActiveRoslynLanguage()))
                return null;
            SyntaxTree tree = Decompiler.Decompile(symbol, symbol.Language, withBody ? DecompileOptions.All : DecompileOptions.None, out span, null);
            Document document = this.Solutions.ActiveSolution.GetAllDocuments().FirstOrDefault();
            if (document == null)
                return null;
            // WithSyntaxRoot returns a new Document, and the solution's existing document is left
            // unchanged.
            return document.WithSyntaxRoot(tree.GetRoot());
        }
        Solution IDocumentManager.ActiveSolution => this.Solutions.ActiveSolution;
        /// <summary>
        /// span is set first because the ?. call might not run, and an out parameter must be
        /// assigned on every path. The cast always succeeds because this class implements
        /// IDocumentManager.
        /// </summary>
        Document ISymbolDocumentGenerator.GenerateDocument(ISymbol symbol, bool withBody, out TextSpan span)
        {
            span = TextSpan.FromBounds(0, 0);
            return (this as IDocumentManager)?.GenerateDocument(symbol, withBody, out span);
        }
        /// <summary>
        /// Every window helper goes through the static tool window instance and does nothing when
        /// the window or its control does not exist.
        /// </summary>
        ReferencesUserControl GetReferenceControl()
        {
            return ReferencesToolWindow.Instance?.Control;
        }

        void StartWindowControl()
        {
            GetReferenceControl()?.Start(this);
        }
        void StopWindowControl()
        {
            GetReferenceControl()?.Stop();
        }
        void ClearWindowControl()
        {
            GetReferenceControl()?.Clear();
        }

        /// <summary>
        /// Picks an info in priority order. An in-source Roslyn location becomes a
        /// SourceLocationInfo. Otherwise, a symbol info becomes an AssemblyLocationInfo built from
        /// the symbol with this engine passed along. Anything else is treated as a XAML text
        /// location.
        /// </summary>
        async Task<ILocationInfo> GetCodeLocation(Solution solution, ILocationWithInfo location, CancellationToken cancelToken)
        {
            ISymbolLocationInfo info = location.Info as ISymbolLocationInfo;
            IHasLocation locationWithLocation = location as IHasLocation;
            if (locationWithLocation != null && locationWithLocation.Location != null
                && locationWithLocation.Location.IsInSource)
                return await SourceLocationInfo.CreateFromLocationAsync(solution, locationWithLocation.Location, cancelToken).ConfigureAwait(false);
            if (info != null)
            {
                return AssemblyLocationInfo.CreateFromSymbol(info.IconKind, info.Symbol, this);
            }
            else
                return GetTextLocation(solution, location);
        }
        /// <summary>
        /// Finds the owning project and gets that file's XAML syntax root, which is null when no
        /// XAML document is found, then builds a XamlLocationInfo from the location's span and
        /// path.
        /// </summary>
        ILocationInfo GetTextLocation(Solution solution, ILocationWithInfo location)
        {
            Project project = FindProject(location.FilePath, solution);
            string projectName = project?.Name;
            return XamlLocationInfo.CreateFromLocation(this.XamlLanguageService.GetXamlDocument(location.FilePath, projectName)?.GetSyntaxRoot(),
                project, location.SourceSpan, location.FilePath);
        }
        /// <summary>
        /// Returns the first project whose XAML project contains filePath, or null if none does.
        /// Each project's XAML project is fetched by blocking on an async call, so there is one
        /// synchronous wait per project until a match is found.
        /// </summary>
        Project FindProject(string filePath, Solution solution)
        {
            foreach (Project project in solution.Projects)
            {
                XamlProject xamlProject = this.XamlLanguageService.GetXamlProjectAsync(project.Name).WaitForResult();
                if (xamlProject != null && xamlProject.GetDocument(filePath) != null)
                    return project;
            }
            return null;
        }

        /// <summary>
        /// Registering a document attaches the change handler, and unregistering detaches it, so
        /// each buffer holds at most the handlers added through registration.
        /// </summary>
        void ehTextDocumentRegistered(object sender, TextEditor.Events.TextDocumentEventArgs e)
        {
            e.TextDocument.TextBuffer.Changed += ehTextBufferChanged;
        }
        void ehTextDocumentUnregistered(object sender, TextEditor.Events.TextDocumentEventArgs e)
        {
            e.TextDocument.TextBuffer.Changed -= ehTextBufferChanged;
        }
        void ehTextBufferChanged(object sender, TextEditor.TextBufferChangedEventArgs e)
        {

        }
        /// <summary>
        /// Closing a solution stops the window control, and opening a solution starts it again with
        /// this engine.
        /// </summary>
        void ehSolutionClosed(object sender, DevExpress.CodeAnalysis.Workspaces.SolutionEventArgs e)
        {
            this.StopWindowControl();
        }

        void ehSolutionOpened(object sender, DevExpress.CodeAnalysis.Workspaces.SolutionEventArgs e)
        {
            this.StartWindowControl();
        }

        #region IReferencesWindowEngine implementation
        public void ShowReferencesWindow()
        {
            CreateAndShowToolWindowIfNeeded();
        }
        public void ShowReferencesWindow(string sessionName, IEnumerable<ILocationInfo> locations)
        {
            this.ShowReferencesWindow(sessionName, locations, null);
        }
        /// <summary>
        /// The window is shown first. If the instance is still null afterwards, the session is
        /// dropped. A null scopeFilter is passed to AddSession as it is.
        /// </summary>
        public void ShowReferencesWindow(string sessionName, IEnumerable<ILocationInfo> locations, ScopeFilter scopeFilter)
        {
            this.ShowReferencesWindow();        
            ReferencesToolWindow window = ReferencesToolWindow.Instance;
            if (window == null)
                return;
            window.Control?.AddSession(sessionName, locations, scopeFilter);
        }
        /// <summary>
        /// Converts each location against the active solution and skips those that give no info,
        /// then adds the session through the dispatcher service. If that service is null, nothing
        /// is shown.
        /// </summary>
        public async Task ShowReferencesWindow(string sessionName, IEnumerable<Microsoft.CodeAnalysis.Location> locations, CancellationToken cancellationToken)
        {
            List<ILocationInfo> infos = new List<ILocationInfo>();
            foreach (var location in locations)
            {
                ILocationInfo info = await SourceLocationInfo.CreateFromLocationAsync(this.Solutions.ActiveSolution, location, cancellationToken).ConfigureAwait(false);
                if (info != null)
                    infos.Add(info);
            }
            this.DispatcherService?.BeginInvoke(() =>
            {
                this.ShowReferencesWindow(sessionName, infos);
            });
        }
        /// <summary>
        /// With UseScopeFilterForOutSource set, a null filter is passed, and otherwise an empty
        /// ScopeFilter is used. The option is read on the calling thread before the work moves to
        /// Task.Run. Exceptions in that work are logged, so they do not fault the returned task.
        /// </summary>
        public Task ShowLocationsInReferencesWindow(string sessionName, IEnumerable<ILocationWithInfo> locations, CancellationToken cancellationToken)
        {
            ScopeFilter scopeFilter = this.OptionsProvider.Options.UseScopeFilterForOutSource ? null : ScopeFilter.CreateEmpty();
            return Task.Run(() =>
            {
                try
                {
                    ShowReferencesWindowIternal(sessionName, locations, scopeFilter, cancellationToken);
                }
                catch (Exception ex)
                {
                    Log.SendException(ex);
                }
            });
        }
        /// <summary>
        /// Locations are resolved off the UI thread and the window is updated through the
        /// dispatcher. Exceptions while resolving locations reach the try block in the caller.
        /// </summary>
        void ShowReferencesWindowIternal(string sessionName, IEnumerable<ILocationWithInfo> locations, ScopeFilter scopeFilter, CancellationToken cancellationToken)
        {
            Solution solution = this.Solutions.ActiveSolution;
            List<ILocationInfo> codeLocations = new List<ILocationInfo>();
            foreach (var location in locations)
            {
                // GetAwaiter().GetResult() rethrows the original exception rather than an
                // AggregateException, so the caller's log receives it directly.
                ILocationInfo info = GetCodeLocation(solution, location, cancellationToken).GetAwaiter().GetResult();
                if (info != null)
                    codeLocations.Add(info);
            }
            // codeLocations is complete before it is handed to the dispatcher, and this thread
            // does not touch it afterwards.
            this.DispatcherService?.BeginInvoke(() =>
            {
                this.ShowReferencesWindow(sessionName, codeLocations, scopeFilter);
            });
        }
        public void NavigateToNextReference()
        {
            GetReferenceControl()?.NavigateToNextReference();
        }
        public void NavigateToPreviousReference()
        {
            GetReferenceControl()?.NavigateToPreviousReference();
        }
        /// <summary>
        /// Navigation is reported as unavailable when the control is missing or hidden, without
        /// asking the control.
        /// </summary>
        public bool CanNavigateToNextReference()
        {
            var control  =  GetReferenceControl();
            if (control == null || !control.IsVisible)
                return false;
            return control.CanNavigateToNextReference();
        }
        public bool CanNavigateToPreviousReference()
        {
            var control = GetReferenceControl();
            if (control == null || !control.IsVisible)
                return false;
            return control.CanNavigateToPreviousReference();
        }
        #endregion

        /// <summary>
        /// Exposes the static tool window instance, which is null until the window exists.
        /// </summary>
        public IReferencesToolWindow ReferencesWindowInstance => ReferencesToolWindow.Instance;        
        public void GenerateDocument(ISymbol symbol)
        {      
        }
        #region IStartable implementation
        /// <summary>
        /// Subscribes to solution and document events. If a solution is already open when Start
        /// runs, the window control is started at once.
        /// </summary>
        public void Start()
        {
            this.Solutions.SolutionOpened += ehSolutionOpened;
            this.Solutions.SolutionClosed += ehSolutionClosed;
            TextDocuments.TextDocumentRegistered += ehTextDocumentRegistered;
            TextDocuments.TextDocumentUnregistered += ehTextDocumentUnregistered;
            if (this.Solutions.ActiveSolution != null)
                this.StartWindowControl();
        }
        /// <summary>
        /// Removes every subscription made in Start, then clears the window control instead of
        /// stopping it.
        /// </summary>
        public void Stop()
        {
            this.Solutions.SolutionOpened -= ehSolutionOpened;
            this.Solutions.SolutionClosed -= ehSolutionClosed;
            TextDocuments.TextDocumentRegistered -= ehTextDocumentRegistered;
            TextDocuments.TextDocumentUnregistered -= ehTextDocumentUnregistered;
            this.ClearWindowControl();
        }
        /// <summary>
        /// The callback given to the navigation service focuses the list only when activateWindow
        /// is true. Any exception from navigation is caught and ignored.
        /// </summary>
        public void NavigateToLocation(ILocationViewModel location, bool activateWindow)
        {
            try
            {
                LocationNavigationService?.NavigateToLocation(location, () =>
                {
                    if (activateWindow)
                        ReferencesToolWindow.Instance?.Control?.FocusListIfNeeded();
                });
            }
            catch
            {
            }
        }
        public int Order => 200;
        #endregion IStartable implementation
    }
}
