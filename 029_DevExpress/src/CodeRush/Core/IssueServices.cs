/*
 * Runs the enabled code-issue providers over a source file and serves the resulting issues to the
 * editor. Per-file issue lists live in a cache owned by a process engine that is looked up lazily
 * through the loader, and most hint, suppression, navigation and redraw calls are forwarded to a
 * second lazily found smell engine. Each open document's issues are turned into text markers kept
 * in a locked per-document map. Markers are rebuilt by unregistering marker types, unbinding and
 * releasing the old markers, then creating and binding new ones, and they are dropped when the
 * document closes. Query helpers filter cached issues by point, line, visible lines or position,
 * and navigation walks them in range-sorted order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core.CodeIssues;
using DevExpress.CodeRush.Core.CodeIssues.Icons;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.TextMarkers;

namespace DevExpress.CodeRush.Core {

    /// <summary>
    /// Implements both the smell-engine and issue-service interfaces, but its own smell-engine work
    /// is mostly delegation to the static Engine instance, which is a different object filled in
    /// through the Engine setter.
    /// </summary>
    public class IssueServices : Service, ICodeSmellEngine, IIssueService {
        #region Members

        /// <summary>
        /// Service name passed to the loader's DemandService when the process engine is first
        /// needed; the same string must be the name the process-engine service is registered under.
        /// </summary>
        public const string CodeIssuesProcessEngineName = "CodeIssuesProcessEngine";

        const string STR_EditorCodeAnalysis = @"Editor\Code Analysis";
        const string STR_IssueServices = "IssueServices";
        const string ExtensionName = "CodeIssue";
        /// <summary>
        /// Backs CanCheckIssuesInXAML; nothing in this class reads it beyond that property.
        /// </summary>
        bool _CanCheckXAMLFiles;

        /// <summary>
        /// Static, so every IssueServices instance shares one smell engine and one process engine;
        /// both start null and are assigned only through the Engine and CodeIssuesProcessEngine
        /// setters.
        /// </summary>
        static ICodeSmellEngine _Engine;
        static ICodeIssuesProcessEngine _CodeIssuesProcessEngine;
        /// <summary>
        /// Markers created for each open document. Every read or write of this map happens under a
        /// lock on the map itself.
        /// </summary>
        Dictionary<TextDocument, List<ITextMarker>> _TextMarkers = new Dictionary<TextDocument, List<ITextMarker>>();

        #endregion Members

        internal IssueServices() {
        }

        #region Service overrides

        protected internal override void InitializeService(InitializeCause cause) {
            // Registers with the parser services and subscribes to document closing so that a
            // closed document's markers are released; FinalizeService undoes both in the same
            // pairing.
            ParserServices.RegisterIssueService(this);
            EventNexus.DocumentClosing += new DocumentEventHandler(EventNexus_DocumentClosing);
        }

        protected internal override void FinalizeService(FinalizeCause cause) {
            ParserServices.UnregisterIssueService();
            // Removing a freshly constructed delegate works because delegate equality compares
            // target and method, so this detaches the handler added in InitializeService.
            EventNexus.DocumentClosing -= new DocumentEventHandler(EventNexus_DocumentClosing);
        }

        protected internal override string Name {
            get { return ExtensionName; }
        }

        #endregion Service overrides

        #region Internal Properties

        /// <summary>
        /// Lazy lookup: while the field is null, the getter asks the loader to demand the service
        /// by name and logs when the result has the Error flag. It then returns whatever the field
        /// holds, which is still null unless the demand led to the setter being called.
        /// </summary>
        internal static ICodeIssuesProcessEngine CodeIssuesProcessEngine {
            get {
                if (_CodeIssuesProcessEngine == null) {
                    DemandResult dr = CodeRush.LoaderEngine.DemandService(CodeIssuesProcessEngineName);
                    if ((dr & DemandResult.Error) == DemandResult.Error)
                        Log.SendErrorWithStackTrace("Attempt to demand CodeIssuesProcessEngine has failed.");
                }
                return _CodeIssuesProcessEngine;
            }
            set {
                // The setter refuses to replace one non-null engine with another but accepts null,
                // so an engine must be cleared before a new one can be installed.
                if (_CodeIssuesProcessEngine != null && value != null)
                    throw new InvalidOperationException("IssueServices.CodeIssuesProcessEngine is already set.");
                _CodeIssuesProcessEngine = value;
            }
        }

        /// <summary>
        /// Same lazy demand-then-read pattern as CodeIssuesProcessEngine, demanding this service's
        /// own name; callers throughout the class test Engine for null before forwarding.
        /// </summary>
        internal static ICodeSmellEngine Engine {
            get {
                if (_Engine == null) {
                    DemandResult dr = CodeRush.LoaderEngine.DemandService(ExtensionName);
                    if ((dr & DemandResult.Error) == DemandResult.Error)
                        Log.SendErrorWithStackTrace("Attempt to demand IssueServices has failed.");
                }
                return _Engine;
            }
            set {
                if (_Engine != null && value != null)
                    throw new InvalidOperationException("IssueServices.Engine is already set.");
                _Engine = value;
            }
        }

        #endregion Internal Properties

        #region Private methods

        /// <summary>
        /// Returns a new list even when view is null, so callers never get null back; each issue is
        /// kept when any of its lines overlap the view's visible lines.
        /// </summary>
        IEnumerable<CodeIssue> GetIssuesInView(TextView view, IEnumerable<CodeIssue> issues) {
            if (view == null)
                return new List<CodeIssue>();

            List<CodeIssue> itemsInView = new List<CodeIssue>();
            foreach (CodeIssue issue in issues) {
                SourceRange range = issue.Range;
                if (IsRangeInView(view, range))
                    itemsInView.Add(issue);
            }
            return itemsInView;
        }

        /// <summary>
        /// Keeps only issues whose runtime type is CodeSmell, preserving input order; a null input
        /// yields null rather than an empty list.
        /// </summary>
        List<CodeSmell> GetCodeSmells(IEnumerable<CodeIssue> issues) {
            if (issues == null)
                return null;
            List<CodeSmell> codeSmells = new List<CodeSmell>();
            foreach (CodeIssue issue in issues) {
                CodeSmell codeSmell = issue as CodeSmell;
                if (codeSmell != null)
                    codeSmells.Add(codeSmell);
            }
            return codeSmells;
        }

        bool IsRangeInView(TextView view, SourceRange range) {
            int topLine = view.TopLine;
            int bottomLine = view.BottomLine;
            int startRangeLine = range.Start.Line;
            int endRangeLine = range.End.Line;

            // Normalises a range whose start line is after its end line, so reversed ranges are
            // compared the same way as forward ones.
            if (startRangeLine > endRangeLine) {
                int t = endRangeLine;
                endRangeLine = startRangeLine;
                startRangeLine = t;
            }

            if (startRangeLine > bottomLine)
                return false;
            if (endRangeLine < topLine)
                return false;
            return true;
        }


        /// <summary>
        /// Rebuilds markers only for the active text document; InvalidateUI relies on this to
        /// refresh what the user currently sees.
        /// </summary>
        void InvalidateCodeIssueMarkers() {
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            InvalidateCodeIssueMarkers(document);
        }

        /// <summary>
        /// Sorts in place by the numeric value of each issue's Type, using the comparison from
        /// GetCodeIssuePriorityComparison.
        /// </summary>
        void SortCodeIssuesByPriority(List<CodeIssue> codeIssues) {
            if (codeIssues == null)
                return;

            codeIssues.Sort(GetCodeIssuePriorityComparison());
        }
        
        /// <summary>
        /// Builds one marker per issue, in priority order, on a copy of the input so the caller's
        /// sequence is left untouched. Null document or issues give null rather than an empty list,
        /// and a marker the engine fails to create is skipped, so the result can be shorter than
        /// the input.
        /// </summary>
        List<ITextMarker> CreateTextMarkers(TextDocument document, IEnumerable<CodeIssue> issues) {
            if (document == null)
                return null;
            if (issues == null)
                return null;
            var sortedIssues = new List<CodeIssue>(issues);
            SortCodeIssuesByPriority(sortedIssues);
            var markers = new List<ITextMarker>();

            foreach (CodeIssue issue in sortedIssues) {
                SourceRange range = issue.Range;
                TextMarkerType textMarkerType = GetTextMarkerType(issue);

                ITextMarker textMarker = CreateTextMarker(textMarkerType, document, range);
                if (textMarker == null) {
                    continue;
                }
                // The tooltip text is the issue message, and CaretInside later matches against
                // this same text. Built-in tooltip display is switched off.
                textMarker.TooltipText = issue.Message;
                textMarker.PreventToolTipShowing = true;
                markers.Add(textMarker);

                // Binding happens before hiding, so a hidden marker is still linked to its issue.
                // Markers for multi-line issues are hidden unless the issue is dead code, which
                // stays visible over all its lines.
                issue.BindToTextMarker(textMarker);
                if (range.LineCount > 1 && (issue.Type != CodeIssueType.DeadCode)) {
                    textMarker.Hide();
                }
            }
            return markers;
        }

        /// <summary>
        /// Maps issue types to marker types one to one, except CodeSmell, which gets the light
        /// smell marker. Any other type, such as Custom, falls back to the Error marker.
        /// </summary>
        TextMarkerType GetTextMarkerType(CodeIssue issue) {
            switch (issue.Type) {
                case CodeIssueType.Hint:
                    return TextMarkerType.Hint;
                case CodeIssueType.Error:
                    return TextMarkerType.Error;
                case CodeIssueType.Warning:
                    return TextMarkerType.Warning;
                case CodeIssueType.DeadCode:
                    return TextMarkerType.DeadCode;
                case CodeIssueType.CodeSmell:
                    return TextMarkerType.LightCodeSmell;
                case CodeIssueType.DuplicateCode:
                    return TextMarkerType.DuplicateCode;
                default:
                    return TextMarkerType.Error;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void InvalidateTextMarkersCache(TextDocument document) {
            if (document == null)
                return;

            lock (_TextMarkers) {
                IEnumerable<CodeIssue> issues = GetIssuesInDocument(document);
                if (issues != null) {
                    foreach (var issue in issues) {
                        issue.RemoveTextMarkerBinding();
                    }
                }
                if (_TextMarkers.ContainsKey(document)) {
                    List<ITextMarker> markers = _TextMarkers[document];
                    ReleaseTextMarkers(markers);
                    markers.Clear();
                    _TextMarkers.Remove(document);
                }
            }
        }

        /// <summary>
        /// Release is called on every marker in the list; null entries are not expected here.
        /// </summary>
        void ReleaseTextMarkers(List<ITextMarker> markers) {
            if (markers == null)
                return;
            foreach (var marker in markers) {
                marker.Release();
            }
        }

        /// <summary>
        /// Replaces any previous entry for the document. A null list can be stored when
        /// CreateTextMarkers returns null, and the readers of the map allow for that.
        /// </summary>
        void CacheTextMarkers(TextDocument document, List<ITextMarker> markers) {
            lock (_TextMarkers) {
                _TextMarkers[document] = markers;
            }
        }

        enum NavigationDirection {
            Backward,
            Forward
        }

        /// <summary>
        /// Moves i one step in the given direction and returns true while the item there starts at
        /// the same point as issue. The do-while loop in GetNextIssue uses it to step past every
        /// issue sharing that start point.
        /// </summary>
        bool SkipSimilarRangeIssue(List<CodeIssue> issuesList, CodeIssue issue, ref int i, NavigationDirection direction) {
            if (direction == NavigationDirection.Forward) {
                ++i;
                return (i < issuesList.Count) && (issuesList[i].Range.Start == issue.Range.Start);
            }
            else if (direction == NavigationDirection.Backward) {
                --i;
                return (i >= 0) && (issuesList[i].Range.Start == issue.Range.Start);
            }
            return false;
        }

        /// <summary>
        /// Used when the current issue is not in the filtered list. Forward returns the first issue
        /// starting at or after its start, and backward returns the last issue starting at or
        /// before it, so an issue with the very same start can be returned.
        /// </summary>
        CodeIssue FindClosestIssue(List<CodeIssue> issuesList, CodeIssue issue, NavigationDirection direction) {
            if (issuesList == null)
                return null;

            if (issue == null)
                return null;

            Predicate<CodeIssue> predicate = null;
            if (direction == NavigationDirection.Forward) {
                predicate = (test) => test != null && test.Range.Start >= issue.Range.Start;
                return issuesList.Find(predicate);
            }
            if (direction == NavigationDirection.Backward) {
                predicate = (test) => test != null && test.Range.Start <= issue.Range.Start;
                return issuesList.FindLast(predicate);
            }
            return null;
        }


        /// <summary>
        /// Works on the active source file's cached issues, copied and sorted by range, then
        /// narrowed by the predicate. It finds the current issue by reference and steps past all
        /// neighbours with the same start. Example, forward over [A@10, B@10, C@20] from A: i
        /// becomes 1 (B, same start), then 2 (C, different start), so C is returned. Backward from
        /// B: i becomes 0 (A, same start), then -1, so null is returned.
        /// </summary>
        CodeIssue GetNextIssue(CodeIssue issue, NavigationDirection direction, Predicate<CodeIssue> predicate) {
            SourceFile fileNode = CodeRush.Source.ActiveSourceFile;
            if (fileNode == null)
                return null;
            IEnumerable<CodeIssue> issues = GetCachedCodeIssues(fileNode);
            if (issues == null)
                return null;
            // The list is built straight from the cached sequence.
            List<CodeIssue> issuesList = new List<CodeIssue>(issues);
            issuesList.Sort(new CodeIssueRangeSorter());
            if (predicate != null)
                issuesList = issuesList.FindAll(predicate);

            // When the current issue itself fails the predicate it cannot be found in the filtered
            // list, so the nearest issue by start point is returned instead.
            if (predicate != null && !predicate(issue))
                return FindClosestIssue(issuesList, issue, direction);
            
            int count = issuesList.Count;
            for (int i = 0; i < count; i++) {
                CodeIssue currentItem = issuesList[i];
                if (currentItem == issue) {
                    do {
                    } while (SkipSimilarRangeIssue(issuesList, issue, ref i, direction));
                    // Stepping off either end of the list means there is no next or previous
                    // issue, and the loop exits to return null.
                    if ((i >= count) || (i < 0))
                        break;
                    return issuesList[i];
                }
            }
            return null;
        }
        #endregion Private methods
        #region Public methods
        /// <summary>
        /// Creates a new icon object on each call; a type not listed, such as None, gets a plain
        /// IssueIcon.
        /// </summary>
        DevExpress.CodeRush.Core.CodeIssues.Icons.IssueIcon GetIssueIconFromType(CodeIssueType issueType) {
            switch (issueType) {
                case CodeIssueType.CodeSmell:
                    return new CodeIssues.Icons.CodeSmell();
                case CodeIssueType.Custom:
                    return new CodeIssues.Icons.Custom();
                case CodeIssueType.DeadCode:
                    return new CodeIssues.Icons.DeadCode();
                case CodeIssueType.Error:
                    return new CodeIssues.Icons.Error();
                case CodeIssueType.Hint:
                    return new CodeIssues.Icons.Hint();
                case CodeIssueType.Warning:
                    return new CodeIssues.Icons.Warning();
                case CodeIssueType.DuplicateCode:
                    return new CodeIssues.Icons.DuplicateCode();
                default:
                    break;
            }
            return new IssueIcon();
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public IEnumerable<CodeIssue> GetCachedCodeIssues(SourceFile fileNode) {
            if (IssuesCache != null)
                return IssuesCache.GetCachedCodeIssues(fileNode);
            return null;
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool HasCachedCodeIssues(SourceFile fileNode) {
            return IssuesCache != null && IssuesCache.HasCachedCodeIssues(fileNode);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void CacheCodeIssues(SourceFile fileNode, IEnumerable<CodeIssue> codeIssues) {
            if (IssuesCache != null)
                IssuesCache.CacheCodeIssues(fileNode, codeIssues);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void InvalidateCache(TextDocument textDocument) {
            if (textDocument == null)
                return;
            // A document whose file node is not a SourceFile passes null on to the cache's
            // InvalidateCache.
            SourceFile fileNode = textDocument.FileNode as SourceFile;
            InvalidateCache(fileNode);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void InvalidateCache(SourceFile fileNode) {
            if (IssuesCache != null) {
                IssuesCache.InvalidateCache(fileNode);
            }
        }

        /// <summary>
        /// Both Contains and IntersectsWith are tested, so full containment counts even if
        /// IntersectsWith alone would not report it.
        /// </summary>
        bool IssueRangeIntersectsWithDeletion(SourceRange deletionRange, SourceRange issueRange) {
            return deletionRange.Contains(issueRange) || deletionRange.IntersectsWith(issueRange);
        }

        /// <summary>
        /// Picks issues that have lost their live marker but still hold a RemovedMarker, meaning
        /// their marker was taken away, as by deleting the text it covered.
        /// </summary>
        List<CodeIssue> GetIssuesAffectedByDeletionRange(TextDocument document) {
            IEnumerable<CodeIssue> issues = GetIssuesInDocument(document);
            List<CodeIssue> issuesAffectedByDeletionRange = new List<CodeIssue>();
            if (issues != null) {
                foreach (CodeIssue issue in issues)
                    if (issue.Marker == null && issue.RemovedMarker != null)
                        issuesAffectedByDeletionRange.Add(issue);
            }
            return issuesAffectedByDeletionRange;
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void InvalidateCodeIssuesForRange(TextDocument textDocument) {
            if (textDocument == null)
                return;

            lock (_TextMarkers) {
                List<CodeIssue> affectedIssues = GetIssuesAffectedByDeletionRange(textDocument);
                List<ITextMarker> markersToBeRemoved = new List<ITextMarker>();

                foreach (CodeIssue issue in affectedIssues) {
                    if (issue == null) continue;
                    markersToBeRemoved.Add(issue.RemovedMarker);
                    RemoveCodeIssueFromCache(issue);
                    issue.RemoveTextMarkerBinding();
                }

                // When the document has no entry in the map, the method returns here from inside
                // the lock, so neither the release below nor the redraw runs.
                if (!_TextMarkers.ContainsKey(textDocument)) return;

                List<ITextMarker> markers = _TextMarkers[textDocument];
                foreach (ITextMarker marker in markersToBeRemoved)
                    if (markers.Contains(marker))
                        markers.Remove(marker);

                ReleaseTextMarkers(markersToBeRemoved);
                markersToBeRemoved.Clear();
            }

            InvalidateUIWithoutMarkers();
        }

        /// <summary>
        /// Keeps the markers whose range overlaps range; an empty range, or a null list, returns
        /// the input list itself instead of a filtered copy.
        /// </summary>
        List<ITextMarker> FilterMarkersByRange(List<ITextMarker> markers, SourceRange range) {
            if (range.IsEmpty || markers == null) {
                return markers;
            }

            List<ITextMarker> filteredMarkers = new List<ITextMarker>();
            for (int i = 0; i < markers.Count; i++) {
                ITextMarker marker = markers[i];
                if (marker == null)
                    continue;
                if (IssueRangeIntersectsWithDeletion(range, marker.Range))
                    filteredMarkers.Add(marker);
            }
            return filteredMarkers;
        }

        /// <summary>
        /// Removes the issue from the cache entry of the active file, found without forcing a
        /// parse, rather than from a file derived from the issue. Any exception is logged and
        /// swallowed, so callers go on even if removal failed.
        /// </summary>
        internal void RemoveCodeIssueFromCache(CodeIssue issue) {
            if (IssuesCache == null)
                return;

            try {
                SourceFile file = CodeRush.Source.ActiveFileNodeWithoutParse as SourceFile;
                if (file == null)
                    return;

                IssuesCache.RemoveCachedCodeIssue(file, issue);
            }
            catch (Exception e) {
                Log.SendException(e);
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void RemoveCodeIssue(CodeIssue issue) {
            try {
                RemoveCodeIssueFromCache(issue);
                InvalidateUI();
            }
            catch (Exception e) {
                Log.SendException(e);
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void AddCodeIssue(SourceFile fileNode, CodeIssue issue) {
            if (IssuesCache == null)
                return;

            IssuesCache.AddCodeIssue(fileNode, issue);
            InvalidateUI();
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void InvalidateCodeIssueMarkers(TextDocument document) {
            if (document == null) return;

            InvalidateCodeIssueMarkerTypes(document);
            InvalidateTextMarkersCache(document);

            IEnumerable<CodeIssue> issues = GetIssuesInDocument(document);
            if (issues == null)
                return;
            List<ITextMarker> markers = CreateTextMarkers(document, issues);
            CacheTextMarkers(document, markers);
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public void InvalidateCodeIssueMarkerTypes(TextDocument document) {
            if (document == null) return;

            lock (_TextMarkers) {
                if (!_TextMarkers.ContainsKey(document))
                    return;

                List<ITextMarker> markers = _TextMarkers[document];
                if (markers == null)
                    return;

                if (markers.Count == 0)
                    return;

                Dictionary<TextMarkerType, ITextMarker> uniqueMarkers = new Dictionary<TextMarkerType, ITextMarker>();
                foreach (var marker in markers) {
                    if (!uniqueMarkers.ContainsKey(marker.TextMarkerType))
                        uniqueMarkers[marker.TextMarkerType] = marker;
                }

                foreach (var uniqueMarker in uniqueMarkers.Values) {
                    uniqueMarker.UnregisterMarkerType();
                }
            }
        }

        /// <summary>
        /// Only the first non-released marker whose range contains the caret decides the answer:
        /// the result is whether its tooltip, set from the issue message, equals issueMsg. Later
        /// overlapping markers are not examined.
        /// </summary>
        public bool CaretInside(string issueMsg) {
            if (CodeRush.StrUtil.IsNullOrEmpty(issueMsg)) return false;

            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (document == null) return false;

            SourcePoint point = CodeRush.Caret.SourcePoint;

            // Reads the marker map under its lock.
            lock (_TextMarkers) {
                if (_TextMarkers.ContainsKey(document)) {
                    var markers = _TextMarkers[document];

                    foreach (ITextMarker marker in markers) {
                        if (marker.IsReleased) continue;
                        if (marker.Range.Contains(point))
                            return marker.TooltipText == issueMsg;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Searches the cached issues of the active document, which may differ from the file behind
        /// a given point if another document has focus.
        /// </summary>
        public IEnumerable<CodeIssue> GetIssuesAtPoint(SourcePoint point) {
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (document == null)
                return null;
            IEnumerable<CodeIssue> issues = GetIssuesInDocument(document);
            return GetIssuesAtPoint(issues, point);
        }
        /// <summary>
        /// Includes every issue whose start and end lines bracket the given line, so a multi-line
        /// issue is reported on each of its lines. The result is sorted by type priority.
        /// </summary>
        public IEnumerable<CodeIssue> GetIssuesOnLine(int line) {
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (document == null)
                return null;
            IEnumerable<CodeIssue> issues = GetIssuesInDocument(document);
            if (issues == null)
                return null;
            List<CodeIssue> issuesOnLine = new List<CodeIssue>();

            foreach (CodeIssue issue in issues) {
                SourceRange range = issue.Range;
                if (line >= range.Start.Line && line <= range.End.Line)
                    issuesOnLine.Add(issue);
            }
            SortCodeIssuesByPriority(issuesOnLine);

            return issuesOnLine;
        }

        /// <summary>
        /// Non-null issues are ordered by the integer value of Type, ascending. When either side is
        /// null the default object comparer decides, which orders null before any issue and treats
        /// two nulls as equal.
        /// </summary>
        public Comparison<CodeIssue> GetCodeIssuePriorityComparison() {
            Comparison<CodeIssue> result = (first, second) => {
                if (first == null || second == null)
                    return Comparer<Object>.Default.Compare(first, second);

                return Comparer<int>.Default.Compare((int)first.Type, (int)second.Type);
            };
            return result;
        }

        public IEnumerable<CodeIssue> GetIssuesAtPoint(SourceFile fileNode, SourcePoint point) {
            if (fileNode == null)
                return null;
            IEnumerable<CodeIssue> issues = GetCachedCodeIssues(fileNode);
            return GetIssuesAtPoint(issues, point);
        }

        /// <summary>
        /// A null sequence gives null, while a sequence with no match gives an empty list; callers
        /// such as GetFirstIssueAtCaret test only for null.
        /// </summary>
        public IEnumerable<CodeIssue> GetIssuesAtPoint(IEnumerable<CodeIssue> issues, SourcePoint point) {
            if (issues == null)
                return null;
            List<CodeIssue> itemsAtPoint = new List<CodeIssue>();

            foreach (CodeIssue issue in issues) {
                if (issue.Range.Contains(point))
                    itemsAtPoint.Add(issue);
            }
            return itemsAtPoint;
        }

        public CodeIssue GetIssueBefore(SourcePoint point) {
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (document == null)
                return null;
            IEnumerable<CodeIssue> issues = GetIssuesInDocument(document);
            return GetIssueBefore(issues, point);
        }

        public CodeIssue GetIssueBefore(SourceFile fileNode, SourcePoint point) {
            if (fileNode == null)
                return null;
            IEnumerable<CodeIssue> issues = GetCachedCodeIssues(fileNode);
            return GetIssueBefore(issues, point);
        }

        /// <summary>
        /// Walks issues in the order CodeIssueRangeSorter gives and remembers the last one visited
        /// before the first issue whose end lies past point. An issue ending exactly at point still
        /// counts as before it.
        /// </summary>
        public CodeIssue GetIssueBefore(IEnumerable<CodeIssue> issues, SourcePoint point) {
            if (issues == null)
                return null;

            CodeIssue result = null;
            CodeIssue[] list = SortByRange(issues);
            foreach (CodeIssue issue in list) {
                if (issue.Range.End > point)
                    break;
                result = issue;
            }
            return result;
        }

        public CodeIssue GetIssueStartedBefore(SourcePoint point, Predicate<CodeIssue> predicate) {
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (document == null)
                return null;
            IEnumerable<CodeIssue> issues = GetIssuesInDocument(document);
            return GetIssueStartedBefore(issues, point, predicate);
        }

        /// <summary>
        /// Only issues that pass the predicate take part. The scan stops at the first matching
        /// issue that starts at or after point, so the result is the last matching issue, in sorted
        /// order, starting strictly before point.
        /// </summary>
        public CodeIssue GetIssueStartedBefore(IEnumerable<CodeIssue> issues, SourcePoint point, Predicate<CodeIssue> predicate) {
            if (issues == null)
                return null;

            CodeIssue result = null;
            var list = new List<CodeIssue>(issues);
            list.Sort(new CodeIssueRangeSorter());
            foreach (CodeIssue issue in list) {
                if (predicate == null || predicate(issue)) {
                    if (issue.Range.Start >= point)
                        break;
                    result = issue;
                }
            }
            return result;
        }

        public CodeIssue GetIssueAfter(SourcePoint point) {
            return GetIssueAfter(point, null);
        }

        public CodeIssue GetIssueAfter(SourcePoint point, Predicate<CodeIssue> predicate) {
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (document == null)
                return null;
            IEnumerable<CodeIssue> issues = GetIssuesInDocument(document);
            return GetIssueAfter(issues, point, predicate);
        }

        public CodeIssue GetIssueAfter(SourceFile fileNode, SourcePoint point) {
            return GetIssueAfter(fileNode, point, null);
        }

        public CodeIssue GetIssueAfter(SourceFile fileNode, SourcePoint point, Predicate<CodeIssue> predicate) {
            if (fileNode == null)
                return null;
            IEnumerable<CodeIssue> issues = GetCachedCodeIssues(fileNode);
            return GetIssueAfter(issues, point, predicate);
        }

        public CodeIssue GetIssueAfter(IEnumerable<CodeIssue> issues, SourcePoint point) {
            return GetIssueAfter(issues, point, null);
        }

        /// <summary>
        /// Returns the first issue, in range-sorted order, that passes the predicate and starts
        /// strictly after point; an issue starting exactly at point is skipped.
        /// </summary>
        public CodeIssue GetIssueAfter(IEnumerable<CodeIssue> issues, SourcePoint point, Predicate<CodeIssue> predicate) {
            if (issues == null)
                return null;
            CodeIssue[] list = SortByRange(issues);
            foreach (CodeIssue issue in list) {
                if (predicate == null || predicate(issue))
                    if (issue.Range.Start > point)
                        return issue;
            }
            return null;
        }

        public CodeIssue GetFirstIssueAtCaret() {
            return GetFirstIssueAtCaret(null);
        }

        /// <summary>
        /// Takes the caret position from the active text view and returns the first issue there, in
        /// cache order, that passes the predicate. GetLastIssueAtCaret scans the same list from the
        /// end.
        /// </summary>
        public CodeIssue GetFirstIssueAtCaret(Predicate<CodeIssue> predicate) {
            TextView textView = CodeRush.TextViews.Active;
            if (textView == null)
                return null;
            SourcePoint caretPoint = textView.Caret.SourcePoint;
            IEnumerable<CodeIssue> issueList = GetIssuesAtPoint(caretPoint);
            if (issueList == null)
                return null;

            List<CodeIssue> issues = new List<CodeIssue>(issueList);
            for (int i = 0; i < issues.Count; i++) {
                CodeIssue issue = issues[i];
                if (predicate == null || predicate(issue))
                    return issue;
            }
            return null;
        }

        public CodeIssue GetLastIssueAtCaret() {
            return GetLastIssueAtCaret(null);
        }

        public CodeIssue GetLastIssueAtCaret(Predicate<CodeIssue> predicate) {
            TextView textView = CodeRush.TextViews.Active;
            if (textView == null)
                return null;
            SourcePoint caretPoint = textView.Caret.SourcePoint;
            IEnumerable<CodeIssue> issueList = GetIssuesAtPoint(caretPoint);
            if (issueList == null)
                return null;

            List<CodeIssue> issues = new List<CodeIssue>(issueList);
            for (int i = issues.Count - 1; i >= 0; i--) {
                CodeIssue issue = issues[i];
                if (predicate == null || predicate(issue))
                    return issue;
            }
            return null;
        }

        /// <summary>
        /// Returns an empty array for null input, unlike the other query helpers, so callers can
        /// iterate it directly.
        /// </summary>
        public static CodeIssue[] SortByRange(IEnumerable<CodeIssue> issues) {
            if (issues == null)
                return new CodeIssue[] { };

            List<CodeIssue> list = new List<CodeIssue>(issues);
            list.Sort(new CodeIssueRangeSorter());
            return list.ToArray();
        }

        public IEnumerable<CodeIssue> CheckCodeIssues(SourceFile fileNode) {
            return CheckCodeIssues(null, fileNode);
        }

        /// <summary>
        /// The shared event args carry the current provider only for the length of this call; the
        /// finally block clears it again. The provider runs only when the file extension maps to a
        /// language extension, the provider supports that language and the file's suppression scope
        /// does not suppress it.
        /// </summary>
        IEnumerable<CodeIssue> CheckCodeIssue(CheckCodeIssuesEventArgs ea, ScopeResolveResult resolvedScope, SourceFile fileNode, ISuppressionScope suppressionScope, CodeIssueProvider provider) {
            ea.Provider = provider;

            if (fileNode == null)
                return null;

            try {
                string path = ((PathElement)fileNode).FilePath;
                string extension = Path.GetExtension(path);
                LanguageExtensionBase languageExtension = CodeRush.Language.GetLanguageExtensionFromFileExt(extension);
                if (languageExtension == null)
                    return null;

                string languageID = languageExtension.LanguageID;
                if (!provider.IsLanguageSupported(languageID))
                    return null;

                if (IsSuppressed(provider, suppressionScope))
                    return null;

                return provider.GetCodeIssues(ea);
            }
            catch (Exception e) {
                // A thread abort ends the provider call without being logged; any other exception
                // is logged, and the provider then counts as having reported no issues.
                if (e is System.Threading.ThreadAbortException)
                    return null;
                Log.SendException(e);
                return null;
            }
            finally {
                ea.Provider = null;
            }
        }

        /// <summary>
        /// An issue counts as empty only when both its range and its highlight range are empty; one
        /// non-empty range is enough to keep it.
        /// </summary>
        bool HasEmptyRanges(CodeIssue issue) {
            if (issue == null)
                return false;
            if (!issue.Range.IsEmpty)
                return false;
            return issue.HighlightRange.IsEmpty;
        }

        public IEnumerable<CodeIssue> CheckCodeIssues(ScopeResolveResult resolvedScope, SourceFile fileNode) {
            return CheckCodeIssues(resolvedScope, fileNode, null);
        }

        /// <summary>
        /// With no scope the whole file is checked. One event args object and one suppression scope
        /// are built per call and shared by every enabled provider in turn. The combined results
        /// come in provider order, with issues that have no usable range dropped.
        /// </summary>
        public IEnumerable<CodeIssue> CheckCodeIssues(ScopeResolveResult resolvedScope, SourceFile fileNode, IElement scope) {
            if (fileNode == null)
                return null;

            CodeIssueProvider[] providers = EnabledProviders;
            if (providers == null)
                return null;
            List<CodeIssue> codeIssues = new List<CodeIssue>();

            if (scope == null)
                scope = fileNode;
            CheckCodeIssuesEventArgs ea = new CheckCodeIssuesEventArgs(null, scope);
            ea.SetResolvedScope(resolvedScope);

            ISuppressionScope suppressionScope = GetSuppressionScope(fileNode);
            foreach (CodeIssueProvider provider in providers) {
                IEnumerable<CodeIssue> issues = CheckCodeIssue(ea, resolvedScope, fileNode, suppressionScope, provider);
                if (issues != null)
                    foreach (CodeIssue issue in issues) {
                        if (HasEmptyRanges(issue))
                            continue;
                        codeIssues.Add(issue);
                    }
            }
            return codeIssues;
        }
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public IEnumerable<CodeSmell> GetCodeSmellsInView(TextView textView) {
            if (textView == null)
                return new List<CodeSmell>();
            TextDocument document = textView.TextDocument;
            if (document == null)
                return new List<CodeSmell>();
            IEnumerable<CodeIssue> issues = GetIssuesInDocument(document);
            if (issues == null)
                return new List<CodeSmell>();
            IEnumerable<CodeIssue> itemsInView = GetIssuesInView(textView, issues);
            if (itemsInView == null)
                return new List<CodeSmell>();
            return GetCodeSmells(itemsInView);
        }
        public CodeIssueType GetWorst(TextDocument textDocument) {
            if (textDocument == null)
                return CodeIssueType.None;
            IEnumerable<CodeIssue> issues = GetIssuesInDocument(textDocument);
            return GetWorst(issues);
        }
        public CodeIssueType GetWorst(TextDocument textDocument, params CodeIssueType[] skipTypes) {
            if (textDocument == null)
                return CodeIssueType.None;
            IEnumerable<CodeIssue> issues = GetIssuesInDocument(textDocument);
            return GetWorst(issues, skipTypes);
        }

        public CodeIssueType GetWorst(SourceFile fileNode) {
            if (fileNode == null)
                return CodeIssueType.None;
            IEnumerable<CodeIssue> issues = GetCachedCodeIssues(fileNode);
            return GetWorst(issues);
        }

        public CodeIssueType GetWorst(SourceFile fileNode, params CodeIssueType[] skipTypes) {
            if (fileNode == null)
                return CodeIssueType.None;
            IEnumerable<CodeIssue> issues = GetCachedCodeIssues(fileNode);
            return GetWorst(issues, skipTypes);
        }

        public CodeIssueType GetWorst(IEnumerable<CodeIssue> issues) {
            return GetWorst(issues, null);
        }

        /// <summary>
        /// Returns Error at once when an unskipped Error is found. Otherwise it keeps the highest
        /// Type by numeric value, with DeadCode counted as Custom, so a file whose only issue is
        /// dead code reports Custom. No issues, or all of them skipped, give None.
        /// </summary>
        public CodeIssueType GetWorst(IEnumerable<CodeIssue> issues, params CodeIssueType[] skipTypes) {
            if (issues == null)
                return CodeIssueType.None;

            CodeIssueType result = CodeIssueType.None;
            foreach (CodeIssue issue in issues) {
                if (skipTypes == null || (Array.IndexOf(skipTypes, issue.Type) < 0)) {
                    CodeIssueType issueType = issue.Type;
                    if (issueType == CodeIssueType.Error)
                        return issueType;
                    if (issueType == CodeIssueType.DeadCode)
                        issueType = CodeIssueType.Custom;
                    if (issueType > result)
                        result = issueType;
                }
            }
            return result;
        }

        /// <summary>
        /// Finds the document's SourceFile by full name in its own project, or in the active
        /// solution when the document has no project. With no match, null is passed to the cache
        /// lookup.
        /// </summary>
        public IEnumerable<CodeIssue> GetIssuesInDocument(TextDocument document) {
            SourceFile fileNode = null;
            if (document != null) {
                ProjectElement project = document.ProjectElement;
                if (project != null) {
                    fileNode = project.FindSourceFile(document.FullName);
                }
                else {
                    SolutionElement solution = CodeRush.Source.ActiveSolution;
                    if (solution != null) // No project
                        fileNode = solution.FindSourceFile(document.FullName);
                }
            }
            return GetCachedCodeIssues(fileNode);
        }

        /// <summary>
        /// Always returns a list, empty when nothing is cached, sorted in place by issue type.
        /// </summary>
        public IEnumerable<CodeIssue> GetIssuesInDocumentByPriority(TextDocument document) {
            var issuesList = new List<CodeIssue>();
            IEnumerable<CodeIssue> issues = GetIssuesInDocument(document);
            if (issues != null)
                issuesList.AddRange(issues);
            SortCodeIssuesByPriority(issuesList);
            return issuesList;
        }

        /// <summary>
        /// Filters the document's cached issues to those overlapping the visible lines, through the
        /// private overload.
        /// </summary>
        public IEnumerable<CodeIssue> GetIssuesInView(TextView view) {
            TextDocument document = view.TextDocument;
            if (document == null)
                return new List<CodeIssue>();
            IEnumerable<CodeIssue> issues = GetIssuesInDocument(document);
            if (issues == null)
                return new List<CodeIssue>();
            return GetIssuesInView(view, issues);
        }

        public IEnumerable<CodeIssue> GetIssuesInViewByPriority(TextView view) {
            var issuesList = new List<CodeIssue>();
            IEnumerable<CodeIssue> issues = GetIssuesInView(view);
            if (issues != null)
                issuesList.AddRange(issues);
            SortCodeIssuesByPriority(issuesList);
            return issuesList;
        }


        /// <summary>
        /// Public navigation entry points: all four route to the private GetNextIssue with a
        /// direction and an optional predicate, and all work on the active source file.
        /// </summary>
        public CodeIssue GetNextIssue(CodeIssue issue) {
            return GetNextIssue(issue, NavigationDirection.Forward, null);
        }

        public CodeIssue GetNextIssue(CodeIssue issue, Predicate<CodeIssue> predicate) {
            return GetNextIssue(issue, NavigationDirection.Forward, predicate);
        }
        public CodeIssue GetPreviousIssue(CodeIssue issue) {
            return GetNextIssue(issue, NavigationDirection.Backward, null);
        }

        public CodeIssue GetPreviousIssue(CodeIssue issue, Predicate<CodeIssue> predicate) {
            return GetNextIssue(issue, NavigationDirection.Backward, predicate);
        }

        /// <summary>
        /// Builds a fresh icon for the type and draws it into the given rectangle.
        /// </summary>
        public void DrawIcon(Graphics graphics, Rectangle rectangle, CodeIssueType issueType) {
            IssueIcon iconObject = GetIssueIconFromType(issueType);
            iconObject.Draw(graphics, rectangle);
        }

        /// <summary>
        /// Asks the smell engine to redraw without touching markers. InvalidateUI does the same and
        /// then rebuilds the active document's markers.
        /// </summary>
        void InvalidateUIWithoutMarkers() {
            if (Engine != null)
                _Engine.InvalidateUI();
        }

        public void InvalidateUI() {
            InvalidateUIWithoutMarkers();
            InvalidateCodeIssueMarkers();
        }

        public void InvalidateSolutionUI() {
            if (Engine != null)
                _Engine.InvalidateSolutionUI();
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool CanCheckIssuesInXAML {
            get { return _CanCheckXAMLFiles; }
            set { _CanCheckXAMLFiles = value; }
        }

        /// <summary>
        /// A document whose file node is not an ISourceFile passes null through to the process
        /// engine.
        /// </summary>
        public bool CanCheckCodeIssues(TextDocument document) {
            if (document == null)
                return false;

            ISourceFile file = document.FileNode as ISourceFile;
            return CanCheckCodeIssues(file);
        }

        public bool CanCheckCodeIssues(ISourceFile file) {
            // Reads the static field directly rather than the property, so this gives false until
            // the process engine has been set and never triggers the loader demand.
            if (_CodeIssuesProcessEngine == null)
                return false;

            return _CodeIssuesProcessEngine.CanCheckCodeIssues(file);
        }

        public ITextMarker CreateTextMarker(TextMarkerType markerType, TextDocument document, SourceRange range) {
            if (Engine == null)
                return null;

            return Engine.CreateTextMarker(markerType, document, range);
        }

        /// <summary>
        /// Issue settings are stored under the code-analysis options page, keyed by this service's
        /// storage name.
        /// </summary>
        public DecoupledStorage GetIssuesStorage() {
            return CodeRush.Options.GetStorage(STR_EditorCodeAnalysis, STR_IssueServices);
        }

        /// <summary>
        /// Both suppression checks give false for a null provider or a null target, and otherwise
        /// defer to the smell engine.
        /// </summary>
        public bool IsSuppressed(CodeIssueProvider provider, IElement element) {
            if (provider == null || element == null)
                return false;
            return Engine.IsSuppressed(provider, element);
        }

        public bool IsSuppressed(CodeIssueProvider provider, ISuppressionScope scope) {
            if (provider == null || scope == null)
                return false;
            return Engine.IsSuppressed(provider, scope);
        }

        public ISuppressionScope GetSuppressionScope(IElement element) {
            if (element == null)
                return null;
            return Engine.GetSuppressionScope(element);
        }

        public IEnumerable<IElement> GetEnumerable(IElement element) {
            return GetEnumerable(element, null);
        }

        public IEnumerable<IElement> GetEnumerable(IElement element, IElementFilter filter) {
            return SourceModelUtils.GetElementEnumerator(element, filter);
        }

        /// <summary>
        /// Like RunSolutionAnalysis, this is skipped when the process engine field has not been
        /// set, and no demand is made.
        /// </summary>
        public void RefreshActiveDocumentIssues() {
            if (_CodeIssuesProcessEngine != null)
                _CodeIssuesProcessEngine.RefreshActiveDocumentIssues();
        }

        public CodeIssueProvider Get(string name) {
            return CodeIssueProviderList.Get(name);
        }

        public void RunSolutionAnalysis() {
            if (_CodeIssuesProcessEngine != null)
                _CodeIssuesProcessEngine.RunSolutionAnalysis();
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        public bool IsLanguageSupported(string languageID) {
            if (string.IsNullOrEmpty(languageID))
                return false;

            return languageID == "CSharp"
                || languageID == "Basic"
                || languageID == "JavaScript"
                || languageID == "HTML"
                || languageID == "XAML";
        }


        #region Event Handlers
        /// <summary>
        /// Releases and unbinds the markers of a closing text document so that the map holds no
        /// entries for closed documents; non-text documents are ignored.
        /// </summary>
        void EventNexus_DocumentClosing(DocumentEventArgs ea) {
            TextDocument document = ea.Document as TextDocument;
            if (document == null)
                return;
            InvalidateTextMarkersCache(document);
        }
        #endregion Event Handlers
        #endregion Public Methods
        #region Properties
        /// <summary>
        /// Goes through the demanding property; without an engine it reports an empty caption and
        /// zero.
        /// </summary>
        public WideAnalysisProgressInfo GetWideAnalysisProgressInfo() {
            if (CodeIssuesProcessEngine == null)
                return new WideAnalysisProgressInfo(string.Empty, 0);
            return CodeIssuesProcessEngine.GetWideAnalysisProgressInfo();
        }
        public bool CalculationIsActive {
            get { return CodeIssuesProcessEngine != null && CodeIssuesProcessEngine.CalculationIsActive; }
        }

        public CodeIssueProvider[] Providers {
            get { return CodeIssueProviderList.Providers; }
        }

        /// <summary>
        /// Builds a new array on every read, keeping providers in list order whose names are
        /// enabled in the options.
        /// </summary>
        CodeIssueProvider[] EnabledProviders {
            get {
                List<CodeIssueProvider> enabledProviders = new List<CodeIssueProvider>();
                foreach (CodeIssueProvider provider in Providers) {
                    if (ProvidersListOptions.IsCodeIssueEnabled(provider.ProviderName))
                        enabledProviders.Add(provider);
                }
                return enabledProviders.ToArray();
            }
        }

        /// <summary>
        /// Reading this property can demand the process engine; null means no engine, and every
        /// cache helper above then falls back to null, false or no action.
        /// </summary>
        public CodeIssuesCache IssuesCache {
            get {
                if (CodeIssuesProcessEngine == null)
                    return null;
                return CodeIssuesProcessEngine.IssuesCache;
            }
        }

        public bool CodeFixHintIsActive {
            get {
                if (Engine == null)
                    return false;
                return Engine.CodeFixHintIsActive;
            }
        }

        /// <summary>
        /// The hint getters fall back to neutral values, such as Point.Empty, Size.Empty, false or
        /// null, when no smell engine is available.
        /// </summary>
        public Point CodeFixHintLocation {
            get {
                if (Engine == null)
                    return Point.Empty;
                return Engine.CodeFixHintLocation;
            }
        }

        public Size CodeFixHintSize {
            get {
                if (Engine == null)
                    return Size.Empty;
                return Engine.CodeFixHintSize;
            }
        }

        public ICodeFixHint CodeFixHint {
            get {
                if (Engine == null)
                    return null;
                return Engine.CodeFixHint;
            }
        }

        public void CloseCodeFixHint() {
            if (Engine != null)
                Engine.CloseCodeFixHint();
        }

        /// <summary>
        /// Each NavigateToIssue overload forwards its arguments unchanged to the smell engine and
        /// does nothing when there is none.
        /// </summary>
        public void NavigateToIssue(CodeIssue nextIssue) {
            if (Engine == null)
                return;
            Engine.NavigateToIssue(nextIssue);
        }

        public void NavigateToIssue(string targetFilePath, SourcePoint targetPoint, bool setMouseCursorPos, bool moveHintAboveTheCode) {
            if (Engine == null)
                return;
            Engine.NavigateToIssue(targetFilePath, targetPoint, setMouseCursorPos, moveHintAboveTheCode);
        }

        public void NavigateToIssue(string targetFilePath, SourcePoint targetPoint, CodeIssue issue, bool setMouseCursorPos, bool moveHintAboveTheCode) {
            if (Engine == null)
                return;
            Engine.NavigateToIssue(targetFilePath, targetPoint, issue, setMouseCursorPos, moveHintAboveTheCode);
        }

        public void NavigateToIssue(string targetFilePath, SourcePoint targetPoint, CodeIssue issue, bool moveHintAboveTheCode, TargetButtonMouseCursorPosition mouseCursorPosition) {
            if (Engine == null)
                return;
            Engine.NavigateToIssue(targetFilePath, targetPoint, issue, moveHintAboveTheCode, mouseCursorPosition);
        }

        public bool ZoomWindowHintIsActive {
            get {
                if (Engine == null)
                    return false;
                return Engine.ZoomWindowHintIsActive;
            }
        }

        /// <summary>
        /// IsEnabled and IsSolutionWide report false whenever the smell engine cannot be obtained.
        /// </summary>
        public bool IsEnabled {
            get {
                if (Engine == null)
                    return false;
                return Engine.IsEnabled;
            }
        }

        public bool IsSolutionWide {
            get {
                if (Engine == null)
                    return false;
                return Engine.IsSolutionWide;
            }
        }
        #endregion Properties
    }
}
