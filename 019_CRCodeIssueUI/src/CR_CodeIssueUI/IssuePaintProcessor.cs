/*
 * Decides the order in which issues reach a painter's DrawIssue. Later draws paint over earlier
 * ones, so the order sets which issue stays visible. The base DrawIssues makes six passes over the
 * sequence: other types, then smells, then errors, each split into single-line then multi-line
 * issues. IssueBackgroundPaintProcessor makes three passes by type only. The sequence is
 * enumerated once per pass, so it must support repeated enumeration. Every predicate returns false
 * for null, so null issues are skipped.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;

namespace CR_CodeIssueUI
{
    public class IssuePaintProcessor
    {
        /// <summary>
        /// Walks the whole sequence and calls DrawIssue on each issue the condition accepts.
        /// </summary>
        protected void DrawIssuesWithCondition(IssuePainterBase painter, IEnumerable<CodeIssue> issues, IssuePaintCheck condition)
        {
            foreach (var issue in issues)
            {
                if (condition(issue))
                    painter.DrawIssue(issue);
            }
        }
        protected bool IsError(CodeIssue issue)
        {
            return issue != null && (issue.Type == CodeIssueType.Error);
        }
        protected bool IsSmell(CodeIssue issue)
        {
            return issue != null && (issue.Type == CodeIssueType.CodeSmell);
        }
        /// <summary>
        /// True for every type other than Error and CodeSmell, such as Warning, Hint and
        /// DuplicateCode.
        /// </summary>
        protected bool IsNotErrorAndSmell(CodeIssue issue)
        {
            return (issue != null) && (issue.Type != CodeIssueType.Error && issue.Type != CodeIssueType.CodeSmell);
        }
        protected bool IsSingleLine(CodeIssue issue)
        {
            // A LineCount of zero also counts as single-line here.
            return (issue != null) && (issue.Range.LineCount <= 1);
        }
        protected bool IsNotSingleLine(CodeIssue issue)
        {
            return (issue != null) && (issue.Range.LineCount > 1);
        }
        protected bool IsNotErrorAndSmellIsSingleLine(CodeIssue issue)
        {
            return IsNotErrorAndSmell(issue) && IsSingleLine(issue);
        }
        protected bool IsNotErrorAndSmellIsNotSingleLine(CodeIssue issue)
        {
            return IsNotErrorAndSmell(issue) && IsNotSingleLine(issue);
        }
        protected bool IsSmellIsSingleLine(CodeIssue issue)
        {
            return IsSmell(issue) && IsSingleLine(issue);
        }
        protected bool IsSmellIsNotSingleLine(CodeIssue issue)
        {
            return IsSmell(issue) && IsNotSingleLine(issue);
        }
        protected bool IsErrorIsSingleLine(CodeIssue issue)
        {
            return IsError(issue) && IsSingleLine(issue);
        }
        protected bool IsErrorIsNotSingleLine(CodeIssue issue)
        {
            return IsError(issue) && IsNotSingleLine(issue);
        }
        /// <summary>
        /// With no null issues, each issue matches exactly one of the six combined predicates, so
        /// it is drawn once.
        /// </summary>
        public virtual void DrawIssues(IssuePainterBase painter, IEnumerable<CodeIssue> issues)
        {
            if (issues == null)
                return;
            // draw issue classes
            DrawIssuesWithCondition(painter, issues, IsNotErrorAndSmellIsSingleLine);
            DrawIssuesWithCondition(painter, issues, IsNotErrorAndSmellIsNotSingleLine);

            DrawIssuesWithCondition(painter, issues, IsSmellIsSingleLine);
            DrawIssuesWithCondition(painter, issues, IsSmellIsNotSingleLine);

            DrawIssuesWithCondition(painter, issues, IsErrorIsSingleLine);
            DrawIssuesWithCondition(painter, issues, IsErrorIsNotSingleLine);
        }
    }
    /// <summary>
    /// Orders background bands by type only, without splitting on line count.
    /// </summary>
    public class IssueBackgroundPaintProcessor : IssuePaintProcessor
    {
        public override void DrawIssues(IssuePainterBase painter, IEnumerable<CodeIssue> issues)
        {
            if (issues == null)
                return;
            // Each non-null issue matches exactly one of these three predicates, so each band is
            // drawn once, with errors painted last.
            DrawIssuesWithCondition(painter, issues, IsNotErrorAndSmell);
            DrawIssuesWithCondition(painter, issues, IsSmell);
            DrawIssuesWithCondition(painter, issues, IsError);
        }
    }
}
