/*
 * Keeps the expression trees registered for the current debug scope and activates one in the
 * active text view when the debugger is in break mode and the caret lies within the active
 * statement span. While active, it moves focus over nodes through an ExpressionTreeNavigator,
 * colors the focused lines and expands or collapses nodes. Activation saves the selection, hides
 * the caret, turns off current-line, reference and keyword highlighting, may show a node map, and
 * subscribes to tree-visual and caret events; Deactivate undoes these. Adornment changes go out
 * through AdornmentsChanged, batched by a BeginUpdate/EndUpdate counter so that one event is
 * raised at the outermost EndUpdate. RegisterCurrentContext must run before CanActivate or
 * Activate can succeed.
 */
using DevExpress.CodeAnalysis.Debugger;
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.DebugVisualizer.Core;
using DevExpress.CodeRush.DebugVisualizer.ExpressionTrees;
using DevExpress.CodeRush.DebugVisualizer.Options;
using DevExpress.CodeRush.DebugVisualizer.UI;
using DevExpress.CodeRush.Foundation.Adornments;
using DevExpress.CodeRush.Platform.Debugger;
using DevExpress.CodeRush.Platform.Diagnostics;
using DevExpress.CodeRush.TextEditor;
using DevExpress.CodeRush.TextEditor.Events;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Options;
using Microsoft.CodeAnalysis.Text;
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
namespace DevExpress.CodeRush.DebugVisualizer {
    [Export(typeof(IExpressionVisualizerEngine))]
    class ExpressionVisualizerEngine : IExpressionVisualizerEngine {
        /// <summary>
        /// Set by the constructor, so it holds the most recently constructed instance.
        /// </summary>
        public static ExpressionVisualizerEngine Instance;
        [Import]
        public IOptionsProvider Options { get; set; }
        [Import]
        public ITextClassificationEngine TextClassifications { get; set; }
        [Import]
        IActiveContextServices context;
        [Import]
        IDebuggerServices debugger;
        [Import]
        public IWorkspaceServices WorkspaceService { get; set; }
        [Import]
        IEditorFeatures editorFeatures;
        // Current context
        IDebugScope scope;
        IExpressionEvaluator evaluator;
        TextSpan activeSpan;
        LinePositionSpan activeLineSpan;
        List<ExpressionTree> expressionTrees = new List<ExpressionTree>();
        // Active context
        ITextDocument activeTextDocument;
        ITextView activeTextView;
        ExpressionTree activeExpressionTree;
        ElementVisualInfo activeExpressionTreeVisualInfo;

        ExpressionTreeNavigator navigator;
        /// <summary>
        /// Saved on activation when the selection is not empty; it is restored only by a
        /// deactivation that keeps the scope and moves the caret.
        /// </summary>
        ITextSavedSelection selectionState;
        /// <summary>
        /// These remember the editor option values found at activation so that
        /// EnableVsEditorFeatures turns back on only what was on before.
        /// </summary>
        bool highlightCurrentLine;
        bool highlightReferences;
        bool highlightKeywords;

        /// <summary>
        /// One args object is reused for every notification, and SetValues overwrites it, so a
        /// subscriber that keeps it will see later values.
        /// </summary>
        ExpressionVisualizerEventArgs adornmentsChangedEventArgs = new ExpressionVisualizerEventArgs();
        /// <summary>
        /// suppressNotification is the BeginUpdate nesting depth; changed records that a
        /// notification was suppressed inside a batch.
        /// </summary>
        int suppressNotification;
        bool changed;
        /// <summary>
        /// One node-map adornment is cached per tree so reactivating a tree reuses it; all are
        /// removed when a context is registered or the scope changes.
        /// </summary>
        Dictionary<ExpressionTree, DocumentAdornment> expressionTreeNodeMaps = new Dictionary<ExpressionTree, DocumentAdornment>();
        /// <summary>
        /// When true, any caret move while active deactivates the visualizer.
        /// </summary>
        public bool TrackCaretMovement { get; set; } = true;
        [Import]
        public IVisualInfoFactory VisualInfoFactory { get; set; }

        public ExpressionVisualizerEngine() {
            Instance = this;
        }

        public event EventHandler<ExpressionVisualizerEventArgs> AdornmentsChanged;
        public ITextDocument TextDocument {
            get { return activeTextDocument; }
        }
        public ITextView TextView {
            get { return activeTextView; }
        }
        public bool IsActive {
            get { return activeExpressionTree != null; }
        }
        public bool IsActiveInCurrentView {
            get { return activeExpressionTree != null && activeTextView.IsActive; }
        }
        public ExpressionTree ExpressionTree {
            get { return activeExpressionTree; }
        }
        public ExpressionTreeNode FocusedExpression {
            // Valid only while active: navigator is null otherwise and this would throw.
            get { return navigator.FocusedNode; }
        }

        /// <summary>
        /// Replaces any previous trees and removes their node maps; a null sequence leaves the list
        /// empty, so CanActivate then fails.
        /// </summary>
        public void RegisterCurrentContext(IDebugScope scope, IExpressionEvaluator evaluator, TextSpan activeSpan, LinePositionSpan activeLineSpan, IEnumerable<ExpressionTree> expressionTrees) {
            this.scope = scope;
            this.evaluator = evaluator;
            this.activeSpan = activeSpan;
            this.activeLineSpan = activeLineSpan;
            this.expressionTrees.Clear();
            ClearExpressionNodeMaps();
            if(expressionTrees == null)
                return;
            this.expressionTrees.AddRange(expressionTrees);
        }

        public bool CanActivate() {
            if(scope == null)
                return false;
            if(!debugger.InBreakMode)
                return false;
            ITextDocument textDocument = context.GetActiveTextDocument();
            if(textDocument == null)
                return false;
            if(scope.TextDocument != textDocument)
                return false;
            var textView = context.GetActiveTextView();
            if(textView == null)
                return false;
            if(!activeSpan.Contains(textView.Caret.CaretPosition))
                return false;
            // Succeeds only if some tree inside the active span is worth navigating, i.e. not a
            // single already-evaluated node.
            return FindExpressionTreeUnderCaret(textView, activeSpan) != null;
        }
        public void Activate(ITextView view) {
            // The batch collapses notifications from MoveDown and adornment updates into one event
            // at EndUpdate; if no tree is found, ActivateCore returns without activating.
            BeginUpdate();
            try {
                var expressionTree = FindExpressionTreeUnderCaret(view, activeSpan);
                ActivateCore(view, expressionTree, true, true);
            } finally {
                EndUpdate(true);
            }
        }

        /// <summary>
        /// Delegates with the tree's top node as the node to focus.
        /// </summary>
        void ActivateCore(ITextView view, ExpressionTree expressionTree, bool expandFirstLevel, bool updateTreeAdornments) {
            if(view == null || expressionTree == null)
                return;
            ActivateCore(view, expressionTree, expressionTree.TopNode, expandFirstLevel, updateTreeAdornments);
        }
        /// <summary>
        /// Resolves the location to the first registered tree that owns a node for it, then to that
        /// node.
        /// </summary>
        void ActivateCore(ITextView view, IElementLocation locationToFocus, bool expandFirstLevel, bool updateTreeAdornments) {
            if(view == null || locationToFocus == null)
                return;
            var expressionTree = FindTree(locationToFocus);
            if(expressionTree == null)
                return;
            var nodeToFocus = expressionTree.GetNodeFor(locationToFocus);
            ActivateCore(view, expressionTree, nodeToFocus, expandFirstLevel, updateTreeAdornments);
        }
        void ActivateCore(ITextView view, ExpressionTree tree, ExpressionTreeNode nodeToFocus, bool expandFirstLevel, bool updateTreeAdornments) {
            if(view == null || tree == null)
                return;
            // A tree that is one already-evaluated node has nothing to navigate, so it is not
            // activated.
            if(tree.TopNode.IsEvaluated && tree.HasSingleNode)
                return;
            nodeToFocus = nodeToFocus ?? tree.TopNode;
            activeTextView = view;
            activeTextDocument = view.TextDocument;
            activeExpressionTree = tree;
            SaveSelection(view);
            // A fresh navigator is created per activation, and focus is set before MoveDown
            // because MoveDown expands the focused node.
            navigator = new ExpressionTreeNavigator(tree);
            navigator.SetFocused(nodeToFocus);

            ExpressionTreeNode expandedNode = null;
            // Only when focusing the whole tree (the node span equals the tree span) with its top
            // still collapsed does MoveDown expand the top and move focus down, coloring the new
            // focus; otherwise the focused node is colored directly.
            if(expandFirstLevel && nodeToFocus.Span == tree.Span && !tree.TopNode.IsExpanded) {
                expandedNode = nodeToFocus;
                MoveDown();
            } else
                UpdateCodeColor(FocusedExpression);
            // A focused node without a syntax node passes a null language.
            DisableVsEditorFeatures(FocusedExpression.Expression.Node?.Language);
            if(!activeExpressionTree.HasSingleNode)
                TryShowNodeMap();
            // Without tree adornment updates, no expression visuals are sent, only the background
            // visual.
            if(updateTreeAdornments)
                UpdateAdornments(expandedNode, tree, tree.ExpressionVisuals);
            else
                UpdateAdornments(null, tree, null);
            // Both handlers are unsubscribed in Deactivate; the caret stays hidden while nodes are
            // navigated.
            activeExpressionTree.VisualInfoChanged += ExpressionTree_VisualInfoChanged;
            activeTextView.Caret.CaretPositionChanged += Caret_CaretPositionChanged;
            view.Caret.Hide();
        }
        /// <summary>
        /// A scope change clears the registered context even when nothing is active; the rest runs
        /// only while a tree is active.
        /// </summary>
        public void Deactivate(bool scopeChanged, bool updateVisualInfo, bool updateCaret) {
            if(scopeChanged) {
                ClearExpressionNodeMaps();
                expressionTrees.Clear();
                scope = null;
                evaluator = null;
                activeSpan = new TextSpan();
                activeLineSpan = new LinePositionSpan();
            }
            if(!IsActive)
                return;
            BeginUpdate();
            try {
                activeTextView.Caret.CaretPositionChanged -= Caret_CaretPositionChanged;
                // The caret is later restored to the focused node's start, falling back to the
                // active span's start.
                int expressionStart = activeSpan.Start;
                if(navigator != null) {
                    if(FocusedExpression != null) {
                        expressionStart = navigator.FocusedNode.Span.Start;
                        ClearCodeColor(FocusedExpression);
                    }
                    navigator.SetFocused(null);
                }
                // A non-empty background visual forces the batched notification so that
                // subscribers remove it.
                if(activeExpressionTreeVisualInfo?.IsEmpty == false)
                    updateVisualInfo = true;

                // CreateBackgroundVisual(null) reads activeExpressionTree, so this has to run
                // before the tree is cleared below.
                PrepareAdornmentsChanged(null, null, activeExpressionTree.ExpressionVisuals);
                DocumentAdornment map;
                if(expressionTreeNodeMaps.TryGetValue(activeExpressionTree, out map))
                    map.Hide();
                // The language is read now because the tree is cleared before the editor options
                // are restored.
                string language = activeExpressionTree.TopNode.Expression.Node.Language;
                navigator = null;
                activeExpressionTree.VisualInfoChanged -= ExpressionTree_VisualInfoChanged;
                activeExpressionTree = null;
                activeExpressionTreeVisualInfo = null;
                // The caret is moved and the selection restored only when the scope is kept and
                // updateCaret is set; after a caret-driven deactivation the user's caret stays
                // put.
                if(!scopeChanged & updateCaret) {
                    activeTextView.Caret.MoveTo(expressionStart);
                    RestoreSelection();
                }
                EnableVsEditorFeatures(language);
                activeTextView.Caret.Show();
                activeTextView = null;
                activeTextDocument = null;
                // Inside the batch this only marks changed; EndUpdate(updateVisualInfo) decides
                // whether the event is actually raised.
                OnAdornmentsChanged(adornmentsChangedEventArgs);
            } finally {
                EndUpdate(updateVisualInfo);
            }
        }
        /// <summary>
        /// Current-line highlighting is saved and turned off on the view; reference and keyword
        /// highlighting are changed in the workspace options only if they were on, and their prior
        /// state is kept for EnableVsEditorFeatures.
        /// </summary>
        void DisableVsEditorFeatures(string language) {
            highlightCurrentLine = activeTextView.Options.HighlightCurrentLine;
            activeTextView.Options.HighlightCurrentLine = false;
            var workspace = WorkspaceService.GetActiveWorkspace();
            if(workspace == null)
                return;
            highlightReferences = workspace.Options.GetOption(editorFeatures.ReferenceHighlighting, language);
            highlightKeywords = workspace.Options.GetOption(editorFeatures.KeywordHighlighting, language);
            if(highlightReferences || highlightKeywords) {
                var options = workspace.Options;
                if(highlightReferences)
                    options = options.WithChangedOption(editorFeatures.ReferenceHighlighting, language, false);
                if(highlightKeywords)
                    options = options.WithChangedOption(editorFeatures.KeywordHighlighting, language, false);
                workspace.Options = options;
            }
        }
        /// <summary>
        /// Restores current-line highlighting, then turns back on only the workspace highlights
        /// that DisableVsEditorFeatures turned off.
        /// </summary>
        void EnableVsEditorFeatures(string language) {
            activeTextView.Options.HighlightCurrentLine = highlightCurrentLine;
            var workspace = WorkspaceService.GetActiveWorkspace();
            if(workspace == null)
                return;
            if(highlightReferences || highlightKeywords) {
                var options = workspace.Options;
                if(highlightReferences)
                    options = options.WithChangedOption(editorFeatures.ReferenceHighlighting, language, true);
                if(highlightKeywords)
                    options = options.WithChangedOption(editorFeatures.KeywordHighlighting, language, true);
                workspace.Options = options;
            }
        }
        /// <summary>
        /// Keeps the scope, forces a visual update and leaves the caret where the user moved it;
        /// exceptions are logged rather than escaping the event handler.
        /// </summary>
        void Caret_CaretPositionChanged(object sender, CaretEventArgs e) {
            try {
                if(TrackCaretMovement)
                    Deactivate(false, true, false);
            } catch(Exception ex) {
                Log.SendException(ex);
            }
        }
        void ClearExpressionNodeMaps() {
            foreach(DocumentAdornment nodeMap in expressionTreeNodeMaps.Values)
                nodeMap.Remove();
            expressionTreeNodeMaps.Clear();
        }
        /// <summary>
        /// Locations outside the active statement span are ignored.
        /// </summary>
        public void Focus(IElementLocation location) {
            if(location == null || !activeSpan.Contains(location.Span))
                return;
            BeginUpdate();
            try {
                FocusCore(location, true);
            } finally {
                EndUpdate(true);
            }
        }
        /// <summary>
        /// FindNextExpressionTree wraps around, and FocusCore ignores the result when it is the
        /// already active tree.
        /// </summary>
        public void FocusNextExpression() {
            BeginUpdate();
            try {
                var tree = FindNextExpressionTree();
                FocusCore(tree, true);
            } finally {
                EndUpdate(true);
            }
        }
        public void FocusPreviousExpression() {
            BeginUpdate();
            try {
                var tree = FindPreviousExpressionTree();
                FocusCore(tree, true);
            } finally {
                EndUpdate(true);
            }
        }
        /// <summary>
        /// When a tree is active and the location belongs to another tree, this switches trees;
        /// otherwise it reveals the node and moves focus and code color to it. When nothing is
        /// active, it activates the tree that owns the location.
        /// </summary>
        void FocusCore(IElementLocation location, bool updateTreeAdornments) {
            if(activeExpressionTree != null) {
                var tree = FindTree(location);
                if(tree != activeExpressionTree) {
                    FocusCore(tree, updateTreeAdornments);
                    return;
                }
                var node = tree.GetNodeFor(location);
                // Each pass expands the nearest visible ancestor, revealing one more level, until
                // the target node is visible.
                while(!node.IsVisible) {
                    var parent = node.Parent;
                    while(parent != null && !parent.IsVisible)
                        parent = parent.Parent;
                    parent.Expand(VisualInfoFactory, Options);
                }
                ClearCodeColor(FocusedExpression);
                navigator.SetFocused(node);
                UpdateCodeColor(FocusedExpression);
            } else {
                ITextView view = context.GetActiveTextView();
                ActivateCore(view, location, false, updateTreeAdornments);
            }
        }
        /// <summary>
        /// Switching trees deactivates without moving the caret, then reactivates in the same view
        /// on the new tree's remembered focused node, or its top node.
        /// </summary>
        void FocusCore(ExpressionTree expressionTree, bool updateTreeAdornments) {
            if(expressionTree == null || expressionTree == activeExpressionTree)
                return;
            var view = activeTextView;
            Deactivate(false, updateTreeAdornments, false);
            ActivateCore(view, expressionTree, expressionTree.FocusedNode ?? expressionTree.TopNode, false, updateTreeAdornments);
        }
        public void Toggle(IElementLocation location) {
            if(location == null || activeExpressionTree == null)
                return;
            BeginUpdate();
            try {
                var node = activeExpressionTree.GetNodeFor(location);
                activeExpressionTree.Toggle(node, VisualInfoFactory, Options);
            } finally {
                EndUpdate(true);
            }
        }
        public void Toggle() {
            if(activeExpressionTree == null)
                return;
            BeginUpdate();
            try {
                activeExpressionTree.Toggle(navigator.FocusedNode, VisualInfoFactory, Options);
            } finally {
                EndUpdate(true);
            }
        }
        public void MoveTop() {
            if(navigator == null)
                return;
            BeginUpdate();
            try {
                ClearCodeColor(FocusedExpression);
                navigator.MoveTop();
                UpdateCodeColor(FocusedExpression);
            } finally {
                EndUpdate(true);
            }
        }
        public void MoveUp() {
            if(navigator == null)
                return;
            BeginUpdate();
            try {
                ClearCodeColor(FocusedExpression);
                navigator.MoveUp();
                UpdateCodeColor(FocusedExpression);
            } finally {
                EndUpdate(true);
            }
        }
        /// <summary>
        /// The focused node is expanded first so that the navigator has children to move into.
        /// </summary>
        public void MoveDown() {
            if(activeExpressionTree == null || navigator == null)
                return;
            BeginUpdate();
            try {
                if(!navigator.FocusedNode.IsExpanded)
                    activeExpressionTree.Expand(navigator.FocusedNode, VisualInfoFactory, Options);
                ClearCodeColor(FocusedExpression);
                navigator.MoveDown();
                UpdateCodeColor(FocusedExpression);
            } finally {
                EndUpdate(true);
            }
        }
        public void MoveLeft() {
            if(navigator == null)
                return;
            BeginUpdate();
            try {
                ClearCodeColor(FocusedExpression);
                navigator.MoveLeft();
                UpdateCodeColor(FocusedExpression);
            } finally {
                EndUpdate(true);
            }
        }
        public void MoveRight() {
            if(navigator == null)
                return;
            BeginUpdate();
            try {
                ClearCodeColor(FocusedExpression);
                navigator.MoveRight();
                UpdateCodeColor(FocusedExpression);
            } finally {
                EndUpdate(true);
            }
        }
        /// <summary>
        /// Returns the first tree, in registration order, that has a node for the location.
        /// </summary>
        ExpressionTree FindTree(IElementLocation location) {
            if(location == null)
                return null;
            return expressionTrees.FirstOrDefault(t => {
                return t.GetNodeFor(location) != null;
            });
        }
        /// <summary>
        /// Among navigable trees inside the statement span, returns the one containing the caret,
        /// else the first such tree in registration order. Example: with trees at [0,5) and [6,10)
        /// and the caret at 7, it returns the second; with the caret at 11, it returns the first.
        /// </summary>
        ExpressionTree FindExpressionTreeUnderCaret(ITextView textView, TextSpan currentStatementSpan) {
            int caret = textView.Caret.CaretPosition;
            ExpressionTree firstTree = null;
            foreach(ExpressionTree tree in expressionTrees) {
                if(currentStatementSpan.Contains(tree.Span))
                    if(!tree.TopNode.IsEvaluated || !tree.HasSingleNode) {
                        if(tree.Span.Contains(caret))
                            return tree;
                        if(firstTree == null)
                            firstTree = tree;
                    }
            }
            return firstTree;
        }
        /// <summary>
        /// result is the earliest navigable tree starting at or after the active tree's end;
        /// loopBackResult is the earliest navigable tree overall and is used to wrap. Example:
        /// trees A[0,5), B[6,10), C[12,20); from B it gives C, and from C it wraps to A.
        /// </summary>
        ExpressionTree FindNextExpressionTree() {
            if(activeExpressionTree == null || expressionTrees == null)
                return null;
            ExpressionTree result = null;
            ExpressionTree loopBackResult = null;
            foreach(ExpressionTree tree in expressionTrees) {
                if(!tree.TopNode.IsEvaluated || !tree.HasSingleNode) {
                    if(tree.Span.Start >= activeExpressionTree.Span.End)
                        if(result == null || result.Span.Start >= tree.Span.End)
                            result = tree;
                    if(loopBackResult == null || loopBackResult.Span.Start >= tree.Span.End)
                        loopBackResult = tree;
                }
            }
            return result ?? loopBackResult;
        }
        /// <summary>
        /// This mirrors FindNextExpressionTree: result is the latest navigable tree ending at or
        /// before the active tree's start, and loopBackResult is the latest overall. Example: from
        /// A in [0,5), [6,10), [12,20), it wraps to C.
        /// </summary>
        ExpressionTree FindPreviousExpressionTree() {
            if(activeExpressionTree == null || expressionTrees == null)
                return null;
            ExpressionTree result = null;
            ExpressionTree loopBackResult = null;
            foreach(ExpressionTree tree in expressionTrees) {
                if(!tree.TopNode.IsEvaluated || !tree.HasSingleNode) {
                    if(tree.Span.End <= activeExpressionTree.Span.Start)
                        if(result == null || result.Span.End <= tree.Span.Start)
                            result = tree;
                    if(loopBackResult == null || loopBackResult.Span.End <= tree.Span.Start)
                        loopBackResult = tree;
                }
            }
            return result ?? loopBackResult;
        }
        void BeginUpdate() {
            suppressNotification++;
        }
        void EndUpdate(bool updateVisualInfo) {
            // Only the outermost EndUpdate can raise the pending event; with updateVisualInfo
            // false the pending change is dropped because changed is reset anyway.
            if(--suppressNotification == 0 && changed) {
                changed = false;
                if(updateVisualInfo)
                    OnAdornmentsChanged(adornmentsChangedEventArgs);
            }
        }
        void SaveSelection(ITextView textView) {
            ITextSelection activeSelection = textView.Selection;
            // An empty selection stores null, so RestoreSelection does nothing.
            if(!activeSelection.IsEmpty)
                selectionState = activeSelection.Save();
            else
                selectionState = null;
        }
        void RestoreSelection() {
            if(selectionState != null) {
                selectionState.Restore();
                selectionState = null;
            }
        }
        /// <summary>
        /// Shows, creates or hides the active tree's node map according to the ShowNodeMap option;
        /// OnlyForWrappedExpressions shows it only when the top node spans several lines.
        /// </summary>
        void TryShowNodeMap() {
            if(activeExpressionTree == null || activeExpressionTree.HasSingleNode)
                return;
            DocumentAdornment nodeMap;
            expressionTreeNodeMaps.TryGetValue(activeExpressionTree, out nodeMap);
            switch(Options.GeneralOptions.ShowNodeMap) {
                case ShowNodeMap.Always:
                    ShowNodeMapCore(nodeMap);
                    break;
                case ShowNodeMap.OnlyForWrappedExpressions:
                    if(activeExpressionTree.TopNode.IsMultiline)
                        ShowNodeMapCore(nodeMap);
                    else
                        nodeMap?.Hide();
                    break;
                case ShowNodeMap.Never:
                    nodeMap?.Hide();
                    break;
            }
        }
        /// <summary>
        /// The adornment is created once per tree over the tree's span with edge-inclusive
        /// tracking, then cached; later calls just show it again.
        /// </summary>
        void ShowNodeMapCore(DocumentAdornment nodeMap) {
            if(nodeMap == null) {
                var model = new ExpressionTreeNodeMapModel(activeExpressionTree, Options);
                nodeMap = activeTextDocument.AddForegroundAdornment(model, activeExpressionTree.Span.Start, activeExpressionTree.Span.End, TextSpanTrackingMode.EdgeInclusive);
                expressionTreeNodeMaps.Add(activeExpressionTree, nodeMap);
            } else
               nodeMap.Show();
        }
        /// <summary>
        /// A null tree (deactivation), another tree, or a single evaluated node gets a plain
        /// location visual. Otherwise the visualizer background visual is created once and cached
        /// until deactivation clears it.
        /// </summary>
        ElementVisualInfo CreateBackgroundVisual(ExpressionTree tree) {
            if(tree == null)
                activeExpressionTreeVisualInfo = new ElementVisualInfo(activeExpressionTree.Location);
            else if(tree != activeExpressionTree || (tree.TopNode.IsEvaluated && tree.HasSingleNode))
                activeExpressionTreeVisualInfo = new ElementVisualInfo(tree.Location);
            else if(activeExpressionTreeVisualInfo == null)
                activeExpressionTreeVisualInfo = VisualInfoFactory.CreateExpressionVisualizerVisualInfo(activeTextDocument, tree.Location, tree.TopNode.Location);
            return activeExpressionTreeVisualInfo;
        }
        void ClearCodeColor(ExpressionTreeNode node) {
            if(node == null)
                return;
            // Lines are reclassified only under the dark theme; ClearCodeColor and UpdateCodeColor
            // check the same theme so that additions and removals stay paired.
            if(!Wpf.UIThemeHolder.Instance.IsDarkTheme)
                return;
            foreach(ITrackingSpan line in node.LineSpans)
                TextClassifications.Remove("CR Debug Visualizer - Expression", line);
        }

        void UpdateCodeColor(ExpressionTreeNode node) {
            if(node == null)
                return;
            if(!Wpf.UIThemeHolder.Instance.IsDarkTheme)
                return;
            foreach(ITrackingSpan line in node.LineSpans)
                TextClassifications.Add("CR Debug Visualizer - Expression", line);
        }
        /// <summary>
        /// Fills the shared event args with the current scope, line span and document plus the
        /// given visuals, without raising the event.
        /// </summary>
        void PrepareAdornmentsChanged(ExpressionTreeNode expandedOrCollapsedNode, ExpressionTree tree, IEnumerable<ElementVisualInfo> expressionVisuals) {
            var backgroundVisuals = CreateBackgroundVisual(tree);
            adornmentsChangedEventArgs.SetValues(scope, activeLineSpan, activeTextDocument, expandedOrCollapsedNode, expressionVisuals, backgroundVisuals);
        }
        void UpdateAdornments(ExpressionTreeNode expandedOrCollapsedNode, ExpressionTree tree, IEnumerable<ElementVisualInfo> expressionVisuals) {
            PrepareAdornmentsChanged(expandedOrCollapsedNode, tree, expressionVisuals);
            OnAdornmentsChanged(adornmentsChangedEventArgs);
        }
        void ExpressionTree_VisualInfoChanged(object sender, TreeVisualInfoEventArgs e) {
            try {
                // The sender is always the active tree, because only that tree is subscribed;
                // exceptions are logged, not rethrown.
                UpdateAdornments(e.ExpandedOrCollapsedNode, (ExpressionTree)sender, e.Visuals);
            } catch(Exception ex) {
                Log.SendException(ex);
            }
        }
        protected virtual void OnAdornmentsChanged(ExpressionVisualizerEventArgs e) {
            // Outside a batch, the event is raised at once and changed is cleared; inside a batch,
            // it is deferred to EndUpdate.
            if(suppressNotification == 0) {
                changed = false;
                AdornmentsChanged?.Invoke(this, e);
            } else
                changed = true;
        }
    }
}
