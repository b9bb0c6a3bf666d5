/*
 * Flags a partial method that has out parameters and marks the name of each such parameter, so one
 * method can yield several ranges.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class PartialMethodCannotHaveOutParametersSearcher : BasePartialMethodsCodeIssueSearcher {
		List<TextRange> _IssueRanges;
		protected override bool MethodHasIssue(IMethodElement method) {
			if(method.Parameters.Count == 0)
				return false;
			// Each method gets a fresh list, so ranges from an earlier method never mix with this
			// one.
			_IssueRanges = new List<TextRange>();
			foreach(IParameterElement parameter in method.Parameters) {
				if(parameter.Direction == ArgumentDirection.Out)
					_IssueRanges.Add(parameter.FirstNameRange);
			}
			return _IssueRanges.Count > 0;
		}
		/// <summary>
		/// Yields the ranges gathered by the last MethodHasIssue call; because of yield, the field
		/// is read only when enumeration runs, so the list must still be set then.
		/// </summary>
		protected override IEnumerable<TextRange> GetIssueRanges(IElement element) {
			foreach(TextRange range in _IssueRanges) {
				yield return range;
			}
		}
		protected override string IssueMessage {
			get { return "Partial method cannot have out parameters"; }
		}
		protected override void CleanUp() {
			_IssueRanges = null;
		}
	}
}
