/*
 * Keeps a cache of code issues per source file for the active solution and reports changes through
 * CalculationStateChanged. Start fills the cache if it is missing, raises Loaded and subscribes to
 * solution and analysis events; Stop empties it and unsubscribes. Opening or closing a solution
 * drops the cache and raises Unloaded. The next analysis start, analysis end or file check
 * rebuilds it and raises Loaded. A file check also refreshes that file's entry and raises
 * ItemChecked with the file and its issues.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace CR_CodeIssuesWindow
{
    /// <summary>
    /// State is always set; File and Issues stay null with the one-argument constructor, which is
    /// how Loaded and Unloaded are reported here.
    /// </summary>
    public class IssueCalculationArgs : EventArgs
    {
        private IssueCalculationState _State;
        private SourceFile _File;
        private List<CodeIssue> _Issues;

        public IssueCalculationArgs(IssueCalculationState state) : this(state, null, null)
        {
        }
        public IssueCalculationArgs(IssueCalculationState state, SourceFile file, List<CodeIssue> issues)
        {
            _State = state;
            _File = file;
            _Issues = issues;
        }

        public IssueCalculationState State
        {
            get
            {
                return _State;
            }
        }
        public SourceFile File
        {
            get
            {
                return _File;
            }
        }
        public List<CodeIssue> Issues
        {
            get
            {
                return _Issues;
            }
        }
    }

    public class IssueCalculationManager
    {
        /// <summary>
        /// Set by Start and cleared by Stop, and only reported through IsActive; the event handlers
        /// do not consult it.
        /// </summary>
        private bool _IsActive;
        /// <summary>
        /// Keys are source file proxies from SourceModelUtils.GetSourceFileProxy. Null means not
        /// built, which is the signal UpdateCodeIssuesIfNeeded uses to rebuild.
        /// </summary>
        private Dictionary<SourceFile, List<CodeIssue>> _Issues;

        public IssueCalculationManager() { }

        /// <summary>
        /// Adds a file only when CodeRush holds cached issues for it. For an opened file the
        /// document's issues replace the cached sequence. A null result adds nothing. A file
        /// already present keeps its existing list, and the stored list is a new List copied from
        /// the sequence.
        /// </summary>
        private void AddIssuesForFile(Dictionary<SourceFile, List<CodeIssue>> list, SourceFile fileNode)
        {
            if (!CodeRush.Issues.HasCachedCodeIssues(fileNode))
                return;

            IEnumerable<CodeIssue> issues = CodeRush.Issues.GetCachedCodeIssues(fileNode);
            if (fileNode.IsOpened)
                issues = CodeRush.Issues.GetIssuesInDocument(fileNode.Document as TextDocument);

            if (issues == null)
                return;
            List<CodeIssue> l = new List<CodeIssue>(issues);

            // Without this check Dictionary.Add would throw when two files map to the same proxy
            // key.
            if (!list.ContainsKey(fileNode))
                list.Add(fileNode, l);
        }
        /// <summary>
        /// With no active solution this returns an empty dictionary rather than null, so the cache
        /// counts as built and is not rebuilt until a solution event or Stop drops it.
        /// </summary>
        private Dictionary<SourceFile, List<CodeIssue>> GetIssues()
        {
            Dictionary<SourceFile, List<CodeIssue>> l = new Dictionary<SourceFile, List<CodeIssue>>();

            SolutionElement s = CodeRush.Source.ActiveSolution;
            if (s == null)
                return l;

            foreach (SourceFile fileNode in s.AllFiles)
            {
                // Each file is turned into its proxy first so the keys match the lookups made in
                // EventNexus_FileChecked.
                SourceFile node = SourceModelUtils.GetSourceFileProxy(fileNode);
                AddIssuesForFile(l, node);
            }
            return l;
        }
        /// <summary>
        /// Builds the cache only when it is null and then returns true, so each rebuild raises
        /// Loaded once; later calls return false and leave the cache alone.
        /// </summary>
        private bool UpdateCodeIssuesIfNeeded()
        {
            if (_Issues != null)
                return false;
            _Issues = GetIssues();
            return true;
        }
        /// <summary>
        /// Removing the entry first is what lets AddIssuesForFile store the new list, since that
        /// method keeps an existing entry. Nothing happens for a null file or before the cache is
        /// built. A file that no longer has cached issues ends up absent.
        /// </summary>
        private void UpdateCodeIssuesIfNeeded(SourceFile sourceFile)
        {
            if (sourceFile == null || _Issues == null)
                return;

            SourceFile node = SourceModelUtils.GetSourceFileProxy(sourceFile);
            if (_Issues != null)
                _Issues.Remove(node);

            AddIssuesForFile(_Issues, node);
        }

        protected virtual void OnCalculationStateChanged(IssueCalculationState state)
        {
            OnCalculationStateChanged(state, null, null);
        }
        /// <summary>
        /// Builds a new args object for each raise and does nothing when no handler is attached.
        /// </summary>
        protected virtual void OnCalculationStateChanged(IssueCalculationState state, SourceFile file, List<CodeIssue> issues)
        {
            if (CalculationStateChanged != null)
                CalculationStateChanged(this, new IssueCalculationArgs(state, file, issues));
        }
        /// <summary>
        /// Loaded is raised before the CodeRush events are hooked, so a listener attached before
        /// Start gets the initial state. Calling Start twice would hook each handler twice.
        /// </summary>
        public void Start()
        {
            _IsActive = true;
            if (UpdateCodeIssuesIfNeeded())
                OnCalculationStateChanged(IssueCalculationState.Loaded);

            EventNexus.SolutionWideAnalysisStarted += new EventHandler(EventNexus_SolutionWideAnalysisStarted);
            EventNexus.AfterSolutionClosing += new DefaultHandler(EventNexus_AfterSolutionClosing);
            EventNexus.SolutionOpened += new DefaultHandler(EventNexus_SolutionOpened);
            EventNexus.SolutionWideAnalysisDone += new EventHandler(EventNexus_SolutionWideAnalysisDone);
            EventNexus.FileChecked += new EventHandler<CodeIssuesCheckedEventArgs>(EventNexus_FileChecked);
        }
        /// <summary>
        /// Removing with new delegate instances works because delegate removal matches on target
        /// and method. The cache is set to null, so a later Start rebuilds it.
        /// </summary>
        public void Stop()
        {
            _IsActive = false;
            if (_Issues != null)
            {
                _Issues.Clear();
                _Issues = null;
            }

            EventNexus.SolutionWideAnalysisStarted -= new EventHandler(EventNexus_SolutionWideAnalysisStarted);
            EventNexus.AfterSolutionClosing -= new DefaultHandler(EventNexus_AfterSolutionClosing);
            EventNexus.SolutionOpened -= new DefaultHandler(EventNexus_SolutionOpened);
            EventNexus.SolutionWideAnalysisDone -= new EventHandler(EventNexus_SolutionWideAnalysisDone);
            EventNexus.FileChecked -= new EventHandler<CodeIssuesCheckedEventArgs>(EventNexus_FileChecked);
        }
        /// <summary>
        /// Opening a solution only drops the cache and reports Unloaded; the rebuild waits for the
        /// next analysis or file check event.
        /// </summary>
        private void EventNexus_SolutionOpened()
        {
            if (_Issues != null)
            {
                _Issues.Clear();
                _Issues = null;
            }
            OnCalculationStateChanged(IssueCalculationState.Unloaded);
        }
        private void EventNexus_AfterSolutionClosing()
        {
            if (_Issues != null)
            {
                _Issues.Clear();
                _Issues = null;
            }
            OnCalculationStateChanged(IssueCalculationState.Unloaded);
        }
        private void EventNexus_SolutionWideAnalysisDone(object sender, EventArgs e)
        {
            if (UpdateCodeIssuesIfNeeded())
                OnCalculationStateChanged(IssueCalculationState.Loaded);
        }
        /// <summary>
        /// Steps run in order: build the cache if it is missing and raise Loaded, then refresh this
        /// file's entry, then raise ItemChecked. Right after a full build, the refresh replaces the
        /// entry that build just made.
        /// </summary>
        private void EventNexus_FileChecked(object sender, CodeIssuesCheckedEventArgs e)
        {
            if (UpdateCodeIssuesIfNeeded())
                OnCalculationStateChanged(IssueCalculationState.Loaded);

            // Looked up through the proxy of e.FileNode, since the cache stores proxies as
            // keys.
            UpdateCodeIssuesIfNeeded(e.FileNode);
            List<CodeIssue> issues = null;
            if (_Issues != null)
                _Issues.TryGetValue(SourceModelUtils.GetSourceFileProxy(e.FileNode), out issues);
            // Raised even when issues is null, which happens when the file has no entry, so
            // listeners must allow a file without a list.
            OnCalculationStateChanged(IssueCalculationState.ItemChecked, e.FileNode, issues);
        }
        private void EventNexus_SolutionWideAnalysisStarted(object sender, EventArgs e)
        {
            if (UpdateCodeIssuesIfNeeded())
                OnCalculationStateChanged(IssueCalculationState.Loaded);
        }

        public bool IsActive
        {
            get
            {
                return _IsActive;
            }
        }
        /// <summary>
        /// Returns the live dictionary, not a copy; it is null before Start, after Stop, and after
        /// a solution opens or closes until the next rebuild.
        /// </summary>
        public Dictionary<SourceFile, List<CodeIssue>> Issues
        {
            get
            {
                return _Issues;
            }
        }
        /// <summary>
        /// Asked of CodeRush on every read, never stored here.
        /// </summary>
        public WideAnalysisProgressInfo ProgressInfo
        {
            get
            {
                return CodeRush.Issues.GetWideAnalysisProgressInfo();
            }
        }

        public event EventHandler<IssueCalculationArgs> CalculationStateChanged;
    }
}
