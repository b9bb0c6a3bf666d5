/*
 * Flags an operator that has a params parameter, and points the issue at that parameter's name
 * rather than at the whole operator.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class OperatorCannotHaveParamsParameterSearcher : BaseOperatorsCodeIssueSearcher {
		/// <summary>
		/// MethodHasIssue sets this and GetIssueRange reads it, so it holds the range of the last
		/// method tested; CleanUp resets it.
		/// </summary>
		TextRange _IssueRange;
		protected override bool MethodHasIssue(IMethodElement method) {
			_IssueRange = TextRange.Empty;
			foreach(IParameterElement parameter in method.Parameters) {
				if(parameter.IsParamArray) {
					_IssueRange = parameter.FirstNameRange;
					// Only the first params parameter is recorded.
					break;
				}
			}
			return !_IssueRange.IsEmpty;
		}
		protected override TextRange GetIssueRange(IElement element) {
			return _IssueRange;
		}
		protected override string IssueMessage {
			get { return "Operator cannot have 'params' parameter"; }
		}
		protected override void CleanUp() {
			_IssueRange = TextRange.Empty;
		}
	}
}
