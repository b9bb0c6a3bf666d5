/*
 * Carries a CodeIssueSuppressionChanges in an EventArgs and declares that class's two settable,
 * possibly null lists: top-level scope changes and per-provider suppression changes.
 */
namespace DevExpress.CodeRush.Core {
	using System;
	using System.Collections.Generic;

	public class CodeIssueSuppressionChangedEventArgs : EventArgs {
		CodeIssueSuppressionChanges _Changes;
	public CodeIssueSuppressionChangedEventArgs(CodeIssueSuppressionChanges changes) {
			_Changes = changes;
		}
		public CodeIssueSuppressionChanges Changes { get { return _Changes; } }
	}
	public partial class CodeIssueSuppressionChanges {
        public List<ProviderSuppressionScopeChange> ScopeChanges { get; set; }
        public List<ProviderSuppressionChange> SuppressionChanges { get; set; }
    }
}
