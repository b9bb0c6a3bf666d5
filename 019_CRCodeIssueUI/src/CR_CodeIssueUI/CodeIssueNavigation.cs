/*
 * Finds the next or previous code issue relative to a given issue or to the caret, and moves the
 * caret to an issue. With no start issue, the search first looks for an issue after, or started
 * before, the caret and returns it if found. Otherwise it passes the null start to the
 * corresponding CodeRush.Issues next or previous call.
 */
using DevExpress.CodeRush.Core;

namespace CR_CodeIssueUI {
	public class CodeIssueNavigation {
		public CodeIssueNavigation() { }
		
		public CodeIssue GetNextIssue()
		{
			return GetNextIssue(CodeIssuePredicates.AllIssues);
		}

		public CodeIssue GetNextIssue(System.Predicate<CodeIssue> predicate)
		{
			return GetNextIssue(null, predicate);
		}

		public CodeIssue GetNextIssue(CodeIssue start, System.Predicate<CodeIssue> predicate)
		{
			if (start == null)
			{
				start = CodeRush.Issues.GetIssueAfter(CodeRush.Caret.SourcePoint, predicate);
				if (start != null)
					return start;
			}

			return CodeRush.Issues.GetNextIssue(start, predicate);
		}

		public CodeIssue GetPreviousIssue()
		{
			return GetPreviousIssue(CodeIssuePredicates.AllIssues);
		}

		public CodeIssue GetPreviousIssue(System.Predicate<CodeIssue> predicate)
		{
			return GetPreviousIssue(null, predicate);
		}

		public CodeIssue GetPreviousIssue(CodeIssue start, System.Predicate<CodeIssue> predicate)
		{
			if (start == null)
			{
				start = CodeRush.Issues.GetIssueStartedBefore(CodeRush.Caret.SourcePoint, predicate);
				if (start != null)
					return start;
			}

			return CodeRush.Issues.GetPreviousIssue(start, predicate);
		}

		/// <summary>
		/// Returns silently for a null issue or when no view is active. The hint is shown last,
		/// after the caret has been moved to the issue start and scrolled into view.
		/// </summary>
		public static void NavigateToIssue(CodeIssue issue)
		{
			if (issue == null)
				return;

			TextView activeTextView = CodeRush.TextViews.Active;
			if (activeTextView == null)
				return;

			var pt = issue.Range.Start;
			activeTextView.Caret.MoveTo(pt);
			activeTextView.MakeVisible(pt);
			
			CodeFixShowPlugin.ShowCodeFixHintAtCaret(issue);
		}

	}
}
