/*
 * Reports the result of checking code issues for one changed item: the issues before and after the
 * check, and whether the check was aborted.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Core {
	public class CodeIssuesCheckedEventArgs : EventArgs {
		private IEnumerable<CodeIssue> _OldCodeIssues;
		private IEnumerable<CodeIssue> _NewCodeIssues;
		private ChangeDescriptorItem _ChangeItem;
		private bool _WasAborted;

		/// <summary>
		/// Treats the check as completed by passing false for wasAborted.
		/// </summary>
		public CodeIssuesCheckedEventArgs(ChangeDescriptorItem changeItem, IEnumerable<CodeIssue> oldCodeIssues, IEnumerable<CodeIssue> newCodeIssues)
			: this(changeItem, oldCodeIssues, newCodeIssues, false) {
		}
		public CodeIssuesCheckedEventArgs(ChangeDescriptorItem changeItem, IEnumerable<CodeIssue> oldCodeIssues, IEnumerable<CodeIssue> newCodeIssues, bool wasAborted) {
			_ChangeItem = changeItem;
			_OldCodeIssues = oldCodeIssues;
			_NewCodeIssues = newCodeIssues;
			_WasAborted = wasAborted;
		}
		public ChangeDescriptorItem ChangeItem { get { return _ChangeItem; } }
		public DevExpress.CodeRush.StructuralParser.SourceFile FileNode {
			// Returns null instead of throwing when no change item was given, so handlers can test
			// FileNode directly.
			get {
				if(_ChangeItem != null)
					return _ChangeItem.FileNode;
				return null;
			}
		}
		public bool WasAborted { get { return _WasAborted; } }
		public IEnumerable<CodeIssue> OldCodeIssues { get { return _OldCodeIssues; } }
		public IEnumerable<CodeIssue> NewCodeIssues { get { return _NewCodeIssues; } }
	}
}
