/*
 * Decorates the code issues and code smells that fall within the visible lines of a document's
 * text views. CalculateAdornments and DecorateView both go through GetVisibleAdornmentsInDocument,
 * which walks each enabled view whose layout is in sync and asks the CodeRush adornment service to
 * decorate each visible issue. A dictionary records the issues already decorated, so later passes
 * add only new ones; UpdateAdornments and Invalidate clear it so everything can be decorated
 * again. Collapsing or expanding regions in the active document triggers a full rebuild.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.ZenmeRix.Adornments
{
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;
    public class CodeIssueAdornmentDecorator : AdornmentDecorator
    {
        private delegate void SimpleAction();

        #region Fields
        /// <summary>
        /// Maps each issue to its adornments. While an issue is a key here, later decoration passes
        /// skip it until the map is cleared.
        /// </summary>
        private Dictionary<CodeIssue, AdornmentSet> _DecoratedElements;

        /// <summary>
        /// Reentrancy guard: while it is set, GetVisibleAdornmentsInDocument returns an empty set
        /// at once.
        /// </summary>
        private bool _CalculatingDocument;
        #endregion Fields

        #region Constructor
        public CodeIssueAdornmentDecorator(DocumentAdornmentsHost host) : base(host)
        {
            _DecoratedElements = new Dictionary<CodeIssue, AdornmentSet>();
        }
        #endregion Constructor

        #region Routines
        private bool IsDecorated(CodeIssue issue)
        {
            return _DecoratedElements.ContainsKey(issue);
        }
        private bool IsVisibleRange(TextView view, SourceRange range)
        {
            if (view == null || range.IsEmpty)
                return false;

            int issueStartLine = range.Start.Line;
            int issueStopLine = range.End.Line;

            int viewStartLine = view.TopLine;
            int viewStopLine = view.BottomLine;

            if (issueStartLine < viewStartLine && issueStopLine < viewStartLine)
                return false; // issue is completely above view
            if (issueStartLine > viewStopLine && issueStopLine > viewStopLine)
                return false; // issue is completely below view

            return true;
        }

        /// <summary>
        /// Items that are not CodeIssue instances are skipped. An issue whose decoration returns
        /// null is not recorded, so it is tried again on the next pass.
        /// </summary>
        private void DecorateIssuesInView(TextView view, IEnumerable issues, AdornmentSet result)
        {
            if (issues == null)
                return;

            foreach (object item in issues)
            {
                CodeIssue issue = item as CodeIssue;
                if (issue != null)
                {
                    SourceRange range = issue.Range;
                    if (IsVisibleRange(view, range))
                    {
                        // Checking the map first keeps Dictionary.Add from throwing when the same
                        // issue is visible in more than one view.
                        if (!IsDecorated(issue))
                        {
                            AdornmentSet adornments = DecorateIssue(issue, view.TextDocument);
                            if (adornments != null)
                            {
                                _DecoratedElements.Add(issue, adornments);
                                SetOwner(adornments);
                                result.CombineWith(adornments);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Prioritized issues are processed before code smells, and both go through the same
        /// visibility and duplicate checks.
        /// </summary>
        private void DecorateIssuesInView(TextView view, AdornmentSet result)
        {
            IEnumerable<CodeIssue> issues = CodeRush.Issues.GetIssuesInViewByPriority(view);
            IEnumerable<CodeSmell> codeSmells = CodeRush.Issues.GetCodeSmellsInView(view);

            DecorateIssuesInView(view, issues, result);
            DecorateIssuesInView(view, codeSmells, result);
        }
        private AdornmentSet DecorateIssue(CodeIssue issue, TextDocument document)
        {
            return CodeRush.Adornments.DecorateCodeIssue(document, issue);
        }
        private AdornmentSet GetVisibleAdornmentsInDocument(TextDocument document)
        {
            AdornmentSet result = new AdornmentSet();

            if ((document == null) || _CalculatingDocument)
                return result;

            //If any jobs are currenly calling CalculateAdornments(), abort this attempt to recalculate
            _CalculatingDocument = true;
            try
            {
                TextView[] textViews = null;
                try
                {
                    // Disabled views are excluded. If fetching the views throws, the method falls
                    // back to an empty array and returns an empty set.
                    textViews = document.GetTextViews(/*IncludeDisabled:*/false);
                }
                catch
                {
                    textViews = new TextView[0];
                }

                if ((textViews == null) || (textViews.Length == 0))
                    return result;

                foreach (TextView view in textViews)
                {
                    // Views whose layout is not in sync are skipped, because their TopLine and
                    // BottomLine feed the visibility test.
                    if ((view == null) || !view.IsLayoutInSync)
                        continue;
                    DecorateIssuesInView(view, result);
                }
                return result;
            }
            finally
            {
                // The guard is reset in finally so that an exception during decoration does not
                // leave it stuck and block every later calculation.
                _CalculatingDocument = false;
            }
        }
        #endregion Routines

        #region overridden methods
        /// <summary>
        /// Discards the record of decorated issues and removes this decorator's adornments from the
        /// host before Update, so nothing from the previous pass is kept. The IsUpdating check
        /// stops nested calls.
        /// </summary>
        public override void UpdateAdornments()
        {
            if (IsUpdating)
                return;
            BeginUpdate();
            try
            {
                _DecoratedElements.Clear();
                Host.RemoveAdornments(this);
                Update();
            }
            finally
            {
                EndUpdate();
            }
        }
        /// <summary>
        /// Clearing the map after base.Invalidate lets every issue be decorated afresh on the next
        /// pass.
        /// </summary>
        public override void Invalidate()
        {
            if (IsUpdating)
                return;
            BeginUpdate();
            try
            {
                base.Invalidate();
                _DecoratedElements.Clear();
            }
            finally
            {
                EndUpdate();
            }
        }
        protected override void SetUp()
        {
            EventNexus.RegionsCollapsed +=new RegionsCollapsedEventHandler(EventNexus_RegionsCollapsed);
            EventNexus.RegionsExpanded += new RegionsExpandedEventHandler(EventNexus_RegionsExpanded);
        }

        protected override void TearDown()
        {
            EventNexus.RegionsCollapsed -=new RegionsCollapsedEventHandler(EventNexus_RegionsCollapsed);
            EventNexus.RegionsExpanded -= new RegionsExpandedEventHandler(EventNexus_RegionsExpanded);
        }

        protected override AdornmentSet CalculateAdornments()
        {
            if (Host == null || Host.Document == null)
                return new AdornmentSet();
            return GetVisibleAdornmentsInDocument(Host.Document);
        }

        /// <summary>
        /// Only adornments for issues not yet in the map are added, so repeated calls for the same
        /// document do not duplicate them. A return inside the try still runs EndUpdate.
        /// </summary>
        public override void DecorateView(TextView view)
        {
            if (IsUpdating)
                return;

            BeginUpdate();
            try
            {
                if (this.Host == null || Host.Document == null)
                    return;

                TextDocument thisDocument = Host.Document;
                if (view.TextDocument != thisDocument)
                    return;

                AdornmentSet newAdornments = GetVisibleAdornmentsInDocument(thisDocument);
                if (newAdornments != null)
                    Host.AddAdornments(newAdornments);
            }
            finally
            {
                EndUpdate();
            }
        }

        /// <summary>
        /// Expanding or collapsing regions changes which lines the views show, so the whole set is
        /// rebuilt, but only when the host's document is the active one.
        /// </summary>
        private void EventNexus_RegionsExpanded(RegionsExpandedEventArgs ea)
        {
            TextDocument activeDocument = CodeRush.Documents.ActiveTextDocument;
            if ((activeDocument == null) || (activeDocument != Host.Document))
                return;
            UpdateAdornments();
        }

        private void EventNexus_RegionsCollapsed(RegionsCollapsedEventArgs ea)
        {
            TextDocument activeDocument = CodeRush.Documents.ActiveTextDocument;
            if ((activeDocument == null) || (activeDocument != Host.Document))
                return;
            UpdateAdornments();
        }

        #endregion overridden methods
    }
}
